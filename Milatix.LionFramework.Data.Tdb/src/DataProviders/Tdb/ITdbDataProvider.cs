namespace Milatix.LionFramework.DataProviders.Tdb
{
  using System.IO;
  using Milatix.LionFramework.Data.Tdb;

  /// <summary>Definition of the Binary Data Provider interface.</summary>
  public interface ITdbDataProvider
  {
    /// <summary>Reads the binary data and converts them to a TdbBinaryData object.</summary>
    /// <param name="path">The path where to find the binary data.</param>
    /// <returns>The method returns a TdbBinaryData object.</returns>
    TdbContent Read(string path);

    /// <summary>Reads the binary data and converts them to a TdbBinaryData object.</summary>
    /// <param name="binaryReader">The binary reader to used.</param>
    /// <returns>The method returns a TdbBinaryData object.</returns>
    TdbContent Read(BinaryReader binaryReader);

    /// <summary>Writes the TdbBinaryData to a corresponding path.</summary>
    /// <param name="content">The data to write.</param>
    /// <param name="path">The path where to write the data.</param>
    void Write(TdbContent content, string path);

    /// <summary>Writes the TdbBinaryData to a corresponding path.</summary>
    /// <param name="content">The data to write.</param>
    /// <param name="binaryWriter">The binary writer to used.</param>
    void Write(TdbContent content, BinaryWriter binaryWriter);
  }
}
