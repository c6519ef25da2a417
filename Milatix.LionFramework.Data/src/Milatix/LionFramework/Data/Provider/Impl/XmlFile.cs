using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Milatix.LionFramework.Data.Provider.Impl
{
    /// <summary>
    /// Reads and writes the data files as XML.
    /// </summary>
    internal static class XmlFile
    {
        public static T Read<T>(string filename)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var filestream = new FileStream(filename, FileMode.Open, FileAccess.Read))
            using (var reader = XmlReader.Create(filestream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
            {
                return (T)serializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// The file is only replaced once the whole content has been written to memory.
        /// </summary>
        public static void Write<T>(string filename, T content)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var memory = new MemoryStream())
            {
                using (var writer = XmlWriter.Create(memory, new XmlWriterSettings { Indent = true }))
                {
                    serializer.Serialize(writer, content);
                }

                File.WriteAllBytes(filename, memory.ToArray());
            }
        }
    }
}
