/*
 * Describes a sink-time supervision record: a 14-byte fixed part followed by one 2-byte tack value
 * per port, with PortTack converting between a stored value and its inverted form.
 */
using System;
using System.Collections.Generic;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator.DataRep
{
  public class NSDBSinktimeSupervisionRecord
  {
    public readonly static int StaticByteLength = 14;

    public UInt16 TrafficStoreID;             // 02    TrafficstoreID
    public UInt16 BasicPeriod_ms;             // 02
    public UInt16 HWType;                     // 02    HWType
    public UInt16 MaxDockIdx;                 // 02
    public List<PortTack> PortTackList;

    public NSDBSinktimeSupervisionRecord()
    {
      PortTackList = new List<PortTack>();
    }

    /// <summary>
    /// Uses the list count, not MaxDockIdx; three tacks give 14 + 3 * 2 = 20 bytes.
    /// </summary>
    public int DynamicByteLength
    {
      get
      {
        return NSDBSinktimeSupervisionRecord.StaticByteLength +
          (PortTackList.Count * PortTack.StaticByteLength);
      }
    }

    public class PortTack
    {
      public readonly static int StaticByteLength    = 2;
      private UInt16 _TackValue;

      public PortTack(UInt16 tackValue, bool bInvert)
      {
        if (bInvert)
          TackValueInverted = tackValue;
        else
          _TackValue = tackValue;
      }

      public UInt16 TackValue
      {
        get{ return _TackValue;}
        set{ _TackValue = value;}
      }

      /// <summary>
      /// Inversion is 65535 minus the value in both directions, and 0 stays 0; a tack of 100 reads
      /// back inverted as 65435.
      /// </summary>
      public UInt16 TackValueInverted
      {
        get
        {
          if (_TackValue == 0x00)
            return 0x00;
          return (UInt16)(65535 - _TackValue);
        }
        set
        {
          if (value == 0x00)
          {
            _TackValue = 0x00;
            return;
          }
          _TackValue = (UInt16)(65535 - value);
        }
      }
    }
  }
}
