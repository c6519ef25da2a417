namespace Milatix.LionFramework.Data.Tdb.DataProvider
{
  using System;
  using System.IO;
  using System.Xml.Serialization;
  using Milatix.LionFramework.Data.Tdb.Data.Tdb;

  /// <summary>The data provider class to serialize and deserialize pv mapping names.</summary>
  public class PVNamesDataProvider
  {
    /// <summary>Reads the file and converts it to a PVMappingNames instance.</summary>
    /// <param name="path">Path for the file to read.</param>
    /// <returns>The file is returned as PVMappingNames instance.</returns>
    public PVMappingNames Read(string path)
    {
      if (string.IsNullOrEmpty(path))
      {
        throw new ArgumentException("path cannot be null or empty");
      }

      // The reader is disposed when the call returns, so the file handle is released even if
      // deserialization throws.
      using (var reader = new StreamReader(path))
      {
        return this.Read(reader);
      }
    }

    /// <summary>Reads the file and converts it to a PVMappingNames instance.</summary>
    /// <param name="textReader">The TextReader instance used for reading.</param>
    /// <returns>The file is returned as PVMappingNames instance.</returns>
    public PVMappingNames Read(TextReader textReader)
    {
      if (textReader == null)
      {
        throw new ArgumentNullException("textReader");
      }

      // Reads as PVMappingNames; input whose root element is not PVMappingNames makes Deserialize
      // throw rather than return null.
      var xmlSerializer = new XmlSerializer(typeof(PVMappingNames));
      return xmlSerializer.Deserialize(textReader) as PVMappingNames;
    }

    /// <summary>The method writes the PVMappingNames instance to a specific path.</summary>
    /// <param name="pvMappingNames">The PVMappingNames instance to serialize.</param>
    /// <param name="path">The filesystem path where to write the file.</param>
    public void Write(PVMappingNames pvMappingNames, string path)
    {
      if (pvMappingNames == null)
      {
        throw new ArgumentNullException("pvMappingNames");
      }

      if (string.IsNullOrEmpty(path))
      {
        throw new ArgumentException("path cannot be null or empty");
      }

      // StreamWriter overwrites any existing file at the path; disposing it flushes the XML, so
      // the file is incomplete until this block exits.
      using (var writer = new StreamWriter(path))
      {
        this.Write(pvMappingNames, writer);
      }
    }

    /// <summary>The method writes the PVMappingNames instance to a text writer.</summary>
    /// <param name="pvMappingNames">The PVMappingNames instance to serialize.</param>
    /// <param name="textWriter">The TextWriter instance used for writing.</param>
    public void Write(PVMappingNames pvMappingNames, TextWriter textWriter)
    {
      if (pvMappingNames == null)
      {
        throw new ArgumentNullException("pvMappingNames");
      }

      if (textWriter == null)
      {
        throw new ArgumentNullException("textWriter");
      }

      // Serializes to the caller's writer without flushing or closing it; the caller keeps
      // ownership and must flush.
      var xmlSerializer = new XmlSerializer(typeof(PVMappingNames));
      xmlSerializer.Serialize(textWriter, pvMappingNames);
    }
  }
}
