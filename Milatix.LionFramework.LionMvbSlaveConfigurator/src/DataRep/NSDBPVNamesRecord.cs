using System;
using System.Collections.Generic;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator.DataRep
{
  /// <summary>Dieser Record fasst die EaModule zusammen.</summary>
  public class NSDBPVNamesRecord
  {
    /// <summary>
    /// Fixed byte size of this record.
    /// </summary>
    public readonly static int StaticByteLength = 1160;

    /// <summary>
    /// Record identifiers for the device section, the source names and the sink names.
    /// </summary>
    public readonly static ushort   DeviceID     = 0x1101;
    public readonly static int      SubStationNumberMax = 64;

    public readonly static ushort   SourceID     = 0x1102;
    public readonly static ushort   SinkID       = 0x1103;

    public List<SubStationRec>      SubStationList;     // konfigurierte Eingangswerte der Slave Ausgänge

    public List<PVNameDescrRec>     SourcePVNameList;
    public List<PVNameDescrRec>     SinkPVNameList;

    public NSDBPVNamesRecord()
    {
      SubStationList      = new List<SubStationRec>();
      SourcePVNameList    = new List<PVNameDescrRec>();
      SinkPVNameList      = new List<PVNameDescrRec>();
    }

    #region Inner Classes

    /// <summary>
    /// Substation entry: ID plus 16 bytes of configuration data, which the constructor always
    /// allocates zeroed.
    /// </summary>
    public class SubStationRec
    {
      public readonly static int StaticByteLength     = 16;

      public static int KonfigDataBytelen = 16;

      public UInt16 SubStationID;
      public byte[] KonfigData;

      public SubStationRec(ushort subid)
      {
        SubStationID = subid;
        KonfigData = new byte[16];
      }
    }

    /// <summary>
    /// Ten fields, which the file packs into five 16-bit words, the 10 bytes of StaticByteLength.
    /// </summary>
    public class PVNameDescrRec
    {
      public readonly static int StaticByteLength = 10;

      public UInt16             loctyp;       // 02    // Source und SINK Flag wird mit MVB_P_SOURCE_FIELD,MVB_P_SINK_FIELD ausgewertet
      public UInt16             def;          // 02    // positiver Offset des Default Strings in NSDBPVNames ::= 2xBYTE
      public UInt16             ts;           // 02
      public UInt16             portadr;      // 02
      public UInt16             pvlen;        // 02
      public UInt16             pvoff;        // 02
      public UInt16             pvtyp;        // 02    // PV-Type
      public UInt16             cvoff;        // 02    // CV-Offset NRM
      public UInt16             eamod_nr;     // 02
      public UInt16             eamod_offset; // 02
    }

    #endregion
  }
}
