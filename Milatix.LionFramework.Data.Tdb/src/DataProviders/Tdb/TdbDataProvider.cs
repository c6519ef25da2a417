namespace Milatix.LionFramework.DataProviders.Tdb
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;
  using System.Text;
  using Milatix.LionFramework.Data.Tdb;

  /// <summary>The Tdb data provider reads and writes Tdb binary files.</summary>
  public class TdbDataProvider : ITdbDataProvider
  {
    /// <summary>Reads the binary data and converts them to a TdbContent object.</summary>
    /// <param name="path">The path where to find the binary data.</param>
    /// <returns>The method returns a TdbContent object.</returns>
    public TdbContent Read(string path)
    {
      if (string.IsNullOrEmpty(path))
      {
        throw new System.ArgumentException("path cannot be null or empty");
      }

      // The reader owns the file stream and closes it on exit, so the content must be fully read
      // inside this block.
      using (var br = new System.IO.BinaryReader(File.OpenRead(path)))
      {
        return this.Read(br);
      }
    }

    /// <summary>Reads the binary data and converts them to a TdbContent object.</summary>
    /// <param name="binaryReader">The binary reader to used.</param>
    /// <returns>The method returns a TdbContent object.</returns>
    public TdbContent Read(BinaryReader binaryReader)
    {
      if(binaryReader == null)
      {
        throw new ArgumentNullException("binaryReader");
      }

      if(binaryReader != null)
      {
        byte[] b;
        using (var memoryStream = new MemoryStream())
        {
          // Copies from the stream's current position to its end, so a caller's reader already
          // advanced past the start yields only the remaining bytes.
          binaryReader.BaseStream.CopyTo(memoryStream);
          // The whole stream is buffered in memory before parsing, so memory use grows with file
          // size.
          b = memoryStream.ToArray();
        }

        if(b != null)
        {
          TdbContent content = new TdbContent();
          content.ReadBytes(b);
          return content;
        }
      }

      return null;
    }

    /// <summary>Writes the TdbBinaryData to a corresponding path.</summary>
    /// <param name="content">The data to write.</param>
    /// <param name="path">The path where to write the data.</param>
    public void Write(TdbContent content, string path)
    {
      if(content == null)
      {
        throw new System.ArgumentNullException("content cannot be null");
      }

      if (string.IsNullOrEmpty(path))
      {
        throw new System.ArgumentException("path cannot be null or empty");
      }

      // FileMode.Create truncates an existing file; sharing Read and Delete lets other processes
      // read or delete it while it is being written.
      using (BinaryWriter bw = new BinaryWriter(File.Open(path, FileMode.Create, FileAccess.Write, FileShare.Read | FileShare.Delete)))
      {
        this.Write(content, bw);
      }
    }

    /// <summary>Writes the TdbBinaryData to a corresponding path.</summary>
    /// <param name="content">The data to write.</param>
    /// <param name="binaryWriter">The binary writer to used.</param>
    public void Write(TdbContent content, BinaryWriter binaryWriter)
    {
      if (content == null)
      {
        throw new System.ArgumentNullException("content cannot be null");
      }

      if (binaryWriter == null)
      {
        throw new System.ArgumentNullException("binary writer cannot be null");
      }

      if (binaryWriter != null)
      {
        // Writes the raw byte array with no length prefix, so the file holds exactly the bytes
        // from GetBytes, and Read can pass the whole file to ReadBytes.
        binaryWriter.Write(content.GetBytes());
      }
    }
 }
}
