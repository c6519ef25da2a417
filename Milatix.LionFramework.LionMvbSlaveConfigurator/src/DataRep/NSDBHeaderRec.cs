using System;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator.DataRep
{
  /// <summary>
  /// Header record; bytes 0..13 carry the fields below, the two 16-byte strings make up the
  /// extended length.
  /// </summary>
  public class NSDBHeaderRec
  {
    /// <summary>Länge dieses Headers in Responsedatei</summary>
    public readonly static int OldStaticByteLength = 16;
    /// <summary>
    /// 16 plus 32 gives 48 bytes.
    /// </summary>
    public readonly static int StaticByteLength = OldStaticByteLength + 32;

    public int LenNSDB;                 // # // Byte[00..03]
    public UInt16 AppID;                // V // Byte[04..05]
    public UInt16 VehicleAppID;         // V // Byte[06..07]
    public Byte nVersionHigh;           // a // Byte[08]
    public Byte nVersionLow;            // A // Byte[09]
    public DateTime Datum;              //   // Byte[10..13]
    public string Vehicle;              // m32
    public string IOStationNumber;      // m32

    public NSDBHeaderRec()
    {
      Vehicle           = "VehicleIdent";
      IOStationNumber   = "IOStationNumber";
      Datum             = DateTime.Now;
      LenNSDB           = 0;
    }

    /// <summary>
    /// "2.5" or "2,5" gives High 2, Low 5; missing or unparsable parts, or values above 255, stay
    /// 0.
    /// </summary>
    public void SetVersionString(string sVersion)
    {
      nVersionHigh = 0;
      nVersionLow  = 0;
      string[] s = sVersion.Split(new char[] { '.', ',' });
      if (0 != s.Length)
        Byte.TryParse(s[0], out nVersionHigh);
      if (1 < s.Length)
        Byte.TryParse(s[1], out nVersionLow);
      return;
    }
  }
}
