/*
 * Holds a version record's numeric ID and file name, in a fixed 20-byte record.
 */
using System;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator.DataRep
{
  public class NSDBVersionRec
  {
    public readonly static int StaticByteLength = 20;

    public UInt16 ID;
    public string Filename       = "";

    public NSDBVersionRec()
    {
      ;
    }

  }
}
