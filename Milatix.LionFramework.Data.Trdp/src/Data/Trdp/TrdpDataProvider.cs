/*
 * Converts NodeProperties to and from XML text through XmlSerializer. The path overload opens a
 * file and passes it to the TextWriter overload, which does the serialization, and Read is its
 * inverse.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace Milatix.LionFramework.Data.Trdp
{
	/// <summary>
	/// This class can read and write TrdpData from and to xml data streams
	/// </summary> 
	public class TrdpDataProvider : ITrdpDataProvider
	{
		public NodeProperties Read(TextReader textReader)
		{
			if (textReader == null)
			{
				throw new ArgumentNullException("streamReader");
			}
			XmlSerializer serializer = new XmlSerializer(typeof(NodeProperties));
			// The as cast returns null rather than throwing when the result is not a
			// NodeProperties.
			return serializer.Deserialize(textReader) as NodeProperties;
		}

		public void Write(NodeProperties props, TextWriter textWriter)
		{
			if (props == null)
			{
				throw new ArgumentNullException("nodeProperties");
			}
			if (textWriter == null)
			{
				throw new ArgumentNullException("streamWriter");
			}

			XmlSerializer serializer = new XmlSerializer(typeof(NodeProperties));
			serializer.Serialize(textWriter, props);
		}

		public void Write(NodeProperties props, string path)
		{
			if (props == null)
			{
				throw new ArgumentNullException("nodeProperties");
			}
			if (string.IsNullOrEmpty(path))
			{
				throw new ArgumentException("path cannot be null or empty");
			}
			// The using block closes the file even when serialization throws, and an existing file
			// at the path is overwritten.
			using (StreamWriter sw = new StreamWriter(path))
			{
				Write(props, sw);
			}
		}
	}
}
