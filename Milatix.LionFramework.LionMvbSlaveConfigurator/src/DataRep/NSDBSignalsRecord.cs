/*
 * Holds a table of 32-byte signal descriptors and a block of zero-terminated names that the
 * descriptors point to. AddNames splits a names block into entries, with offsets counted from the
 * start of the block. CheckReferences then fills each descriptor's SignalName and GroupName by
 * matching its stored offsets, which count from the start of the descriptor table. The
 * Add...NameReference methods work the other way: they append a name and store its offset in a
 * descriptor.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator.DataRep
{
  public class NSDBSignalsRecord
  {
    public List<NSDBSignalDescrRec> SigDescrList;
    List<SigNameDescr> SigNamesList;

    /// <summary>
    /// Size of the descriptor table, for example 96 bytes for 3 descriptors; the name offsets held
    /// in descriptors include this size.
    /// </summary>
    public int SigDescrListBytelength
    {
      get
      {
        return NSDBSignalDescrRec.StaticByteLength * SigDescrList.Count;
      }
    }

    /// <summary>
    /// Each name is followed by a zero char, so the length of this line is the offset the next
    /// added name will get.
    /// </summary>
    public string SignalNamesLine
    {
      get
      {
        string sBuffer = "";
        for (int i = 0; i < SigNamesList.Count; i++)
          sBuffer += SigNamesList[i].Name + (char)0;
        return sBuffer;
      }
    }
    
    public NSDBSignalsRecord()
    {
      SigDescrList = new List<NSDBSignalDescrRec>();
      SigNamesList = new List<SigNameDescr>();
    }

    /// <summary>
    /// The last byte is dropped before decoding, one char per byte; an empty array gives an empty
    /// line.
    /// </summary>
    public bool AddNames(byte[] NameBytes)
    {
      string sLine ="";
      if(NameBytes.Length != 0)
        sLine = NSDBFileWriter.StringEncoding.GetString(NameBytes,0,NameBytes.Length-1);
      return AddNames(sLine);
    }

    /// <summary>
    /// Replaces all names: "A\0BC" gives "A" at offset 0 and "BC" at offset 2.
    /// </summary>
    public bool AddNames(string NameLine)
    {
      SigNamesList = new List<SigNameDescr>();
      string[] SigNames = NameLine.Split(new char[] { (char)0 });
      UInt32 off = 0;
      for (UInt32 i = 0; i < SigNames.Length; i++)
      {
        SigNamesList.Add(new SigNameDescr(off, SigNames[i]));
        off += (UInt32)SigNames[i].Length + 1;
      }
      return CheckReferences();
    }

    /// <summary>
    /// Returns false if the index is out of range or the descriptor already has a group name
    /// offset; each call appends a new entry, even for a name that is already present.
    /// </summary>
    public bool AddGroupNameReference(int nSigIdx, string sName)
    {
      NSDBSignalDescrRec s = null;
      try
      {
        s = SigDescrList[nSigIdx];
        if (s.OffsetGroupName == UInt32.MaxValue)
        {
          SigNameDescr n = new SigNameDescr((UInt32)SignalNamesLine.Length, sName);
          SigNamesList.Add(n);
          s.OffsetGroupName = (UInt16)n.Offset;
          return true;
        }
      }
      catch(Exception e)
      {
        ;
      }
      return false;
    }

    public bool AddSignalNameReference(int nSigIdx, string sName)
    {
      NSDBSignalDescrRec s = null;
      try
      {
        s = SigDescrList[nSigIdx];
        if (s.OffsetSignalName == UInt32.MaxValue)
        {
          SigNameDescr n = new SigNameDescr((UInt32)SignalNamesLine.Length, sName);
          SigNamesList.Add(n);
          s.OffsetSignalName = (UInt16)n.Offset;
          return true;
        }
      }
      catch (Exception e)
      {
        ;
      }
      return false;
    }


    private SigNameDescr LookupNameRef(UInt32 offset)
    {
      foreach (SigNameDescr r in SigNamesList)
      {
        // Example: with 3 descriptors, a name at block offset 2 matches a stored offset of 98.
        if (offset == r.Offset + SigDescrListBytelength)
          return r;
      }
      return null;
    }

    /// <summary>
    /// Stops with false at the first descriptor whose signal or group offset matches no name, and
    /// the descriptors before it stay filled; an empty table gives true.
    /// </summary>
    public bool CheckReferences()
    {
      foreach (NSDBSignalDescrRec r in SigDescrList)
      {
        SigNameDescr n = LookupNameRef(r.OffsetSignalName);
        if (n == null)
          return false;
        r.SignalName = n.Name;
        
        n = LookupNameRef(r.OffsetGroupName);
        if (n == null)
          return false;
        r.GroupName = n.Name;
      }
      return true;
    }

    public class NSDBSignalDescrRec
    {
      public static readonly int StaticByteLength = 0x20;
      public UInt16 TSNbr_Word10;
      public UInt16 PortAddr;
      public UInt16 SignalGroupLen;
      public UInt16 SignalGroupOffset;
      public UInt16 SinktimeTack;
      public UInt16 TSNbr_Word13;
      public UInt16 PortAddr_Word13;
      public UInt16 SigLen;
      public UInt16 SigOffset;
      public UInt16 SigType;
      public UInt16 CVOffset;
      public UInt32 OffsetGroupName = UInt32.MaxValue;
      public UInt32 DiscardTime;
      public UInt32 OffsetSignalName = UInt32.MaxValue;
      public Byte Direction;
      public Byte Version;
      public UInt16 CycleTime;
      public string GroupName;
      public string SignalName;
    }

    private class SigNameDescr
    { 
      public UInt32 Offset;
      public string Name;
      public SigNameDescr(UInt32 off, string name)
      {
        Offset = off;
        Name = name;
      }
    }
  }
}
