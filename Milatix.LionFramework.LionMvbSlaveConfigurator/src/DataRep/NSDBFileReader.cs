/*
 * Reads a file front to back as big-endian unsigned integers, raw byte blocks and fixed-length
 * strings, all through one private Read that keeps a running byte sum and a CRC-32 over every byte
 * it actually reads. Open returns the reader, or null if the file cannot be opened, and Close
 * releases the stream. Reads past the end do not throw: they return zeros and add to
 * ReadErrorCount. To check a region, reset ByteSum or SafetyChecksum before reading it and read
 * the property afterwards.
 */
using System;
using System.IO;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator.DataRep
{
  public class NSDBFileReader
  {
#region PrivateMember

    BinaryReader br;
    /// <summary>
    /// Counts bytes requested beyond the end of the file, which are never read.
    /// </summary>
    long uiReadByteErrorCounter = 0;
    uint uiByteSum = 0;
    uint uiCRC = UInt32.MaxValue;

#endregion
#region Con-/Destructor

    private NSDBFileReader(BinaryReader br)
    {
      this.br = br;
    }
    #endregion
#region PublicProperties

    public long Length
    {
      get
      {
        return br.BaseStream.Length;
      }
    }
    
    public long Position
    {
      get
      {
        return br.BaseStream.Position;
      }
    }

    public long LengthLeft
    {
      get
      {
        return br.BaseStream.Length - br.BaseStream.Position;
      }
    }

    public long ReadErrorCount
    {
      get
      {
        return uiReadByteErrorCounter;
      }
    }
    #endregion
#region PublicFunctions

    static public NSDBFileReader Open(string sFName)
    {
      BinaryReader br;
      try
      {
        FileStream fs = File.Open(sFName, FileMode.Open, FileAccess.Read);
        br = new BinaryReader(fs);
      }
      catch (Exception e)
      {
        return null;
      }
      return new NSDBFileReader(br);
    }

    public void Close()
    {
      if (br != null)
        br.Close();
      br = null;
    }

#endregion
#region Read

    /// <summary>
    /// A short read does not advance the position or touch the checksums: with Length 10 and
    /// Position 8, Read(4) returns four zero bytes and adds 4 to the error count.
    /// </summary>
    private byte[] Read(int cnt2read)
    {
      byte[] buffer = null;
      if (br.BaseStream.Position + cnt2read <= br.BaseStream.Length)
      {
        buffer = br.ReadBytes(cnt2read);
        for (int idx = 0; idx < cnt2read; idx++)
        {
          uiByteSum += buffer[idx];
          // MSB-first CRC-32 with polynomial 0x04C11DB7 and no final inversion, the same
          // computation as NSDBFileWriter.SafetyChecksum, so checksums of written and read ranges
          // can be compared.
          uiCRC ^= (uint)buffer[idx] << 24;
          for (int bit = 0; bit < 8; bit++)
            uiCRC = (uiCRC << 1) ^ ((uiCRC & 0x80000000) != 0 ? 0x04c11db7u : 0u);
        }
      }
      else
      {
        buffer = new byte[cnt2read];
        uiReadByteErrorCounter += (uint)cnt2read;
      }
      return buffer;
    }

    #endregion

    #region CheckSum

    public void ByteSumReset()
    {
      uiByteSum = 0;
    }

    public ushort ByteSum
    {
      get
      {
        // The sum is kept in 32 bits and cut to its low 16 bits here, so it is the byte total
        // modulo 65536.
        return (ushort)uiByteSum;
      }
    }

    public UInt32 SafetyChecksum
    {
      get
      {
        return uiCRC;
      }
    }

    public void SafetyChecksumReset()
    {
      uiCRC = UInt32.MaxValue;
    }

    public bool Skip(int nByteNumber)
    {
      // Skipped bytes go through Read in chunks of at most 1024 so they still enter the checksums;
      // Skip(2500) reads 1024, 1024 and 452.
      while (nByteNumber > 0)
      {
        int cnt = (nByteNumber > 1024) ? 1024 : nByteNumber;
        Read(cnt);
        nByteNumber -= cnt;
      }
      return true;
    }

    #endregion
    #region Next

    public byte[] NextBytes(int nByteNumber)
    {
      return Read(nByteNumber);
    }

    public byte NextUI8()
    {
      byte[] buffer = Read(1);
      if (buffer == null)
        return 0;
      return buffer[0];
    }

    public UInt16 NextUI16()
    {
      byte[] buffer = Read(2);
      if (buffer == null)
        return 0;
      // Big-endian: bytes 0x12, 0x34 give 0x1234.
      return (UInt16)((buffer[0] << 8) | buffer[1]);
    }

    public UInt32 NextUI32()
    {
      byte[] buffer = Read(4);
      if (buffer == null)
        return 0;
      return (UInt32)((buffer[0] << 24) + (buffer[1] << 16) + (buffer[2] << 8) + buffer[3]);
    }

    public string NextString(int len)
    {
      byte[] buffer = Read(len);
      string s = ""; 
      // All len bytes are consumed; the text ends at the first byte below 0x20, such as zero
      // padding, each byte becomes the char with the same code, and surrounding spaces are
      // trimmed.
      for (int i = 0; i < len; i++)
      {
      	if (buffer[i] < 0x20) // Control-Codes seen in an ASCII-Table
      	  break;
        s += ((char)buffer[i]).ToString();
      }
      return s.Trim();
    }
    #endregion
  }
}
