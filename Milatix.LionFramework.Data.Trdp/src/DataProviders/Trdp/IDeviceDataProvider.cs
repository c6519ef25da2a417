/*
 * Contract for loading and saving a Device, either by file path or through a text reader or
 * writer.
 */
using Milatix.LionFramework.Data.Trdp;
using System.IO;

namespace Milatix.LionFramework.DataProviders.Trdp
{
    public interface IDeviceDataProvider
    {
        Device Read(string path);

        Device Read(TextReader textReader);

        void Write(Device device, string path);

        void Write(Device device, TextWriter textWriter);
    }
}
