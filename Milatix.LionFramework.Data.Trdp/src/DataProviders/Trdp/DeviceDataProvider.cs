/*
 * Reads and writes a Device as XML with XmlSerializer, either through a file path or through a
 * caller-supplied text reader or writer. Each path overload opens a stream, passes it to the
 * matching text overload, and disposes the stream afterwards.
 */
using Milatix.LionFramework.Data.Trdp;
using System;
using System.IO;
using System.Xml.Serialization;

namespace Milatix.LionFramework.DataProviders.Trdp
{
    public class DeviceDataProvider : IDeviceDataProvider
    {
        public Device Read(string path)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentException("path cannot be null or empty");

            using (var reader = new StreamReader(path))
            {
                return Read(reader);
            }
        }

        public Device Read(TextReader textReader)
        {
            if (textReader == null)
                throw new ArgumentNullException(nameof(textReader));

            // A new serializer is built on every call, so calls share no state.
            var serializer = new XmlSerializer(typeof(Device));
            var data = serializer.Deserialize(textReader);

            // The as cast gives null instead of throwing when the deserialized result is not a
            // Device.
            return data as Device;
        }

        public void Write(Device device, string path)
        {
            if (device == null)
                throw new ArgumentNullException(nameof(device));

            if (string.IsNullOrEmpty(path))
                throw new ArgumentException("path cannot be null or empty");

            // StreamWriter creates or overwrites the file, and the using block flushes and closes
            // it after serialization.
            using (var writer = new StreamWriter(path))
            {
                Write(device, writer);
            }
        }

        public void Write(Device device, TextWriter textWriter)
        {
            if (device == null)
                throw new ArgumentNullException(nameof(device));

            if (textWriter == null)
                throw new ArgumentNullException(nameof(textWriter));

            var serializer = new XmlSerializer(typeof(Device));
            serializer.Serialize(textWriter, device);
        }
    }
}
