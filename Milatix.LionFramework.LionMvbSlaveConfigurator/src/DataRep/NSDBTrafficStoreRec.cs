/*
 * Describes a traffic store record: a 40-byte fixed part plus a list of 24-byte port descriptors,
 * each holding a port address, an index, a length, an SDTv2 block and a port type.
 */
using System;
using System.Collections.Generic;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator.DataRep
{
  public class NSDBTrafficStoreRec
  {
    public readonly static int StaticByteLength       = 40;
    
    public UInt16                   TrafficStoreID;       // 02    TrafficstoreID
    //  Byte[02..03]    Option2

    public UInt16                   HWType;               // 02    HWType
    //  Byte[04..05]    Option2

    public byte[]                   MVBBuskontrollerRegister;
    //  Byte[06..25]    Option2, constente

    public UInt16                   MaxPortIdx;           // 02    Anzahl der vorhandenen PortDeskriptorRecords

    public List<PortDeskriptorRec>  PortDeskrList;

    public NSDBTrafficStoreRec()
    {
      PortDeskrList = new List<PortDeskriptorRec>();
    }

    #region DynamicState-Checks/Return
    /// <summary>
    /// Counts the list entries, not MaxPortIdx; two ports give 40 + 2 * 24 = 88 bytes.
    /// </summary>
    public int DynamicByteLength
    {
      get
      {
        return NSDBTrafficStoreRec.StaticByteLength +
          (PortDeskrList.Count * PortDeskriptorRec.StaticByteLength);
      }
    }

    #endregion

    public class PortDeskriptorRec
    {
      public readonly static int StaticByteLength     = 24;

      public UInt16   PortAddr;       // 02    Portadresse 10..0
      public UInt16   PortIdx;        // 02    Index in den Portdatenspeicher
      public UInt16   PortByteLen;    // 02
      public SDTv2    SDT;            // 16
      /// <summary>
      /// New descriptors are source ports unless set otherwise.
      /// </summary>
      public PortType TypeOfPort      = PortType.Source;

      public PortDeskriptorRec()
      {
      }
    }
  }
}
