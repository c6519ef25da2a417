/*
 * Builds a file image in memory as big-endian integers and byte strings, then copies the whole
 * image to disk in SaveToFile. Every write goes through the private Write, which adds each byte to
 * a running 16-bit byte sum. Seek lets callers move back and overwrite bytes already written.
 * SafetyChecksum recomputes, over any stored range, the CRC-32 that NSDBFileReader keeps while
 * reading.
 */
using System;
using System.Text;
using System.IO;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator.DataRep
{
  public class NSDBFileWriter : IDisposable
  {
  	#region Constructor
  	
    BinaryWriter bw;

    uint uiByteSum = 0;
    
  	/// <summary>
  	/// Disposing the BinaryWriter also closes its memory stream, so after this the image can no
  	/// longer be written or saved.
  	/// </summary>
  	protected virtual void Dispose(bool cleanAll)
    {
      bw.Dispose();
    }
    //Implement IDisposable.
    public void Dispose()
    {
      Dispose(true);
    }
    #endregion

    public NSDBFileWriter()
    {
      bw = new BinaryWriter(new MemoryStream());
    }


    public long Length
    {
      get
      {
        return bw.BaseStream.Length;
      }
    }
    
    public long Position
    {
      get
      {
        return bw.BaseStream.Position;
      }
    }

    public void ByteSumReset()
    {
      uiByteSum = 0;
    }

    public UInt16 ByteSum
    {
      get
      {
        return (UInt16)uiByteSum;
      }
    }

    /// <summary>
    /// MemoryStream.WriteTo copies the full buffer whatever the current Position is; any failure to
    /// create or write the file yields false.
    /// </summary>
    public bool SaveToFile(string sFName)
    {
      try
      {
        FileStream fs = new FileStream(sFName, FileMode.Create, FileAccess.Write);
        ((MemoryStream)bw.BaseStream).WriteTo(fs);
        fs.Close();
        return true;
      }
      catch (Exception e)
      {
      }
      return false;
    }

    #region Write

    /// <summary>
    /// Every byte passed here enters the sum, including bytes that overwrite earlier ones after a
    /// Seek.
    /// </summary>
    private void Write(byte[] buffer)
    {
      for (int i = 0; i < buffer.Length; i++)
        uiByteSum += buffer[i];
      bw.Write(buffer);
    }

    public long Seek(long offset, SeekOrigin origin)
    {
      return bw.BaseStream.Seek(offset, origin);
    }
    #endregion
    #region WriteBytes

    public void WriteBytes(byte[] bytes)
    {
      Write(bytes);
    }

    public void WriteUI8(byte b)
    {
      Write(new byte[] { b });
    }

    public void WriteUI16(UInt16 val)
    {
      byte[] buffer = new byte[2];
      buffer[0] = (byte)(val >> 8);
      buffer[1] = (byte)(val & 0xFF);
      Write(buffer);
    }

    public void WriteUI32(UInt32 val)
    {
      byte[] buffer = new byte[4];
      buffer[0] = (byte)((val >> 24) & 0xFF);
      buffer[1] = (byte)((val >> 16) & 0xFF);
      buffer[2] = (byte)((val >> 8) & 0xFF);
      buffer[3] = (byte)(val & 0xFF);
      Write(buffer);
    }

    /// <summary>
    /// Strings are written one byte per char (ISO-8859-1), the way the reader maps bytes to chars,
    /// so byte and char lengths agree.
    /// </summary>
    public static readonly Encoding StringEncoding = Encoding.GetEncoding(28591);

    public void WriteString(string line)
    {
      byte[] buffer = StringEncoding.GetBytes(line);
      Write(buffer);
    }

    /// <summary>
    /// Writes a fixed-width field: longer text is cut and shorter text is padded with zero bytes,
    /// so "AB" with length 4 writes 41 42 00 00.
    /// </summary>
    public void WriteString(string line, int length)
    {
      byte[] buffer = StringEncoding.GetBytes(line);
      byte[] buffer2 = new byte[length];
      for (int i = 0; i < length; i++)
      {
          buffer2[i] = (i < buffer.Length) ? buffer[i] : (byte)0;
      }

      Write(buffer2);
    }

    #endregion

    #region CRC
    public UInt32 SafetyChecksum(long offset, long length)
    {
      UInt32 crc = UInt32.MaxValue;

      // A range that runs past the end returns 0 instead of a CRC.
      if (offset + length > this.Length)
        return 0;

      long pos_curr;

      MemoryStream ms = (MemoryStream)bw.BaseStream;
      pos_curr = ms.Position;
      // The current position is saved and restored so that computing the checksum does not move
      // the write point.
      ms.Seek(offset, SeekOrigin.Begin);
      for (UInt32 i = 0; i < length; i++)
      {
        int c = ms.ReadByte();
        crc ^= (uint)c << 24;
        for (int j = 0; j < 8; ++j)
        {
          crc = (crc << 1) ^ ((crc & 0x80000000) != 0 ? 0x04c11db7u : 0u);
        }
      }
      ms.Seek(pos_curr, SeekOrigin.Begin);
      return crc;
    }
    #endregion
  }
}
