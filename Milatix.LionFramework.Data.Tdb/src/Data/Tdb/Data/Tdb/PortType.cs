namespace Milatix.LionFramework.Data.Tdb.Data.Tdb
{
/// <summary>Enumeration for types of ports.</summary>
  public enum PortType
  {
    /// <summary>None Port.</summary>
    None = 0,

    /// <summary>Port is a Sink Port.</summary>
    Sink = 1,

    /// <summary>Port is a Source Port.</summary>
    Source = 2,

    /// <summary>Port is a Source and Sink Port.</summary>
    SourceSink = 3
  }
}
