using System;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator.DataRep
{
  /// <summary>
  /// Bus controller record of 44 bytes: the 4-byte record type and length, 18 bytes of named
  /// fields and 22 reserved bytes.
  /// </summary>
  public class NSDBMVBCRecord
  {
    public readonly static int StaticByteLength     = 44;

    public UInt16 TrafficStoreID;                // 02    TrafficstoreID
    public UInt32 StartAdress;                   // 04
    public UInt16 MemConf;                       // 02
    public UInt16 MessageOffset;                 // 02
    public UInt16 MasterframeOffset;             // 02
    public UInt16 LineConf;                      // 02
    public UInt16 TreplyConf;                    // 02
    public UInt16 DeviceAddress;                 // 02
    public byte[] Reserved = new byte[22];       // 22

    public NSDBMVBCRecord()
    {
    }
  }
}
