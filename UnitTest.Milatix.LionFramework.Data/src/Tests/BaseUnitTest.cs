using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.DataProviders.Trdp;
using UnitTest.Milatix.LionFramework.Data.Trdp.Helper;
using System.Xml.Schema;

namespace UnitTest.Milatix.LionFramework.Data.Trdp.Tests
{
    /// <summary>
    /// Shared helpers for the data tests. By default every write helper works in memory, so the
    /// path overloads only touch disk when a derived test sets TestInMemory to false.
    /// </summary>
    public abstract class BaseUnitTest
    {
        /// <summary>
        /// Available to derived tests for generating test data.
        /// </summary>
        protected Random Random { get; private set; }
        /// <summary>
        /// When true, the path passed to the WriteAndValidate and WriteAndReadAndValidate overloads
        /// is ignored and a memory stream is used instead. A null or empty path also falls back to
        /// memory, whatever this flag says.
        /// </summary>
        protected bool TestInMemory { get; set; }

        protected BaseUnitTest()
        {
            // The generator is created without a seed, so generated values differ from run to run.
            // Log any value a failing test depends on, or the failure may not reproduce.
            Random = new Random();
            // Memory is the default so tests do not leave files behind or depend on the working
            // directory. Set it to false in a derived constructor to also exercise the file path.
            TestInMemory = true;
        }

        /// <summary>
        /// p Reads the given XML file.
        /// This is a helper function to verify if the file can be imported again.
        /// </summary>
        /// <param name="path">p The file system path pointing to the XML file.</param>
        /// <returns>p The full <see cref="Device"/> instance as stored in the file.</returns>
        protected Device ReadFileAndValidate(string path)
        {
            // Each helper builds its own provider, so no provider instance is shared between calls
            // or tests.
            var provider = new DeviceDataProvider();
            // Validation runs before the read so a file that breaks the schema fails as a schema
            // error, not as a less specific read failure. The read only happens once the file is
            // known to be valid.
            XmlValidator.Validate(path);
            return provider.Read(path);
        }

        /// <summary>
        /// p Write a device to disk, using the default temporary file.
        /// </summary>
        /// <param name="device">p The device to write.</param>
        protected void WriteAndValidate(Device device)
        {
            // Use the default file name
            WriteAndValidate(device, "Test.xml");
        }

        /// <summary>
        /// p Write a device to disk, using the indicated filename.
        /// </summary>
        /// <param name="device">p The device to write.</param>
        /// <param name="path">p The path of the file in which to write the device.</param>
        protected void WriteAndValidate(Device device, string path)
        {
            // If the test should use the memory stream...
            if (TestInMemory || string.IsNullOrEmpty(path))
            {
                // ... do so
                WriteUsingMemoryAndValidate(device);
                // Without this return the device would be written a second time, to the file as
                // well, even though memory was chosen.
                return;
            }

            // Otherwise use the file in the path
            WriteUsingFileAndValidate(device, path);
        }

        /// <summary>
        /// p Write a device to a file, and also validate the XML in that file.
        /// </summary>
        /// <param name="device">p The device to write.</param>
        /// <param name="path">p The file name to use. This does not need to be a temporary file.</param>
        protected void WriteUsingFileAndValidate(Device device, string path)
        {
            // Create the new instance of the data provider
            var provider = new DeviceDataProvider();
            // Write to file
            provider.Write(device, path);
            // Validate the XML in the file
            XmlValidator.Validate(path);
        }

        /// <summary>
        /// p Write a device to memory, and also validate the XML in that memory.
        /// </summary>
        /// <param name="device">p The device to write.</param>
        protected void WriteUsingMemoryAndValidate(Device device)
        {
            // Create the new instance of the data provider
            var provider = new DeviceDataProvider();
            // Create the memory stream
            using (var stream = new MemoryStream())
            {
                // Create the text writer
                var writer = new StreamWriter(stream);
                // Write to the text writer (the memory stream will also receive the data)
                provider.Write(device, writer);
                // Make sure all data gets out of the caching buffers
                writer.Flush();
                // Set the reading position of the memory stream to the start so we can dump the data in the steam
                stream.Position = 0;
                // Dump the data for extra output (debugging purposes...)
                Trace.WriteLine(Encoding.UTF8.GetString(stream.GetBuffer(), 0, (int)stream.Length));
                // Create a text reader on top of the memory stream (does not really do anything; the memory stream contains the proper position)
                using (var reader = new StreamReader(stream))
                {
                    // Validate the text reader / memory stream
                    XmlValidator.Validate(reader);
                }
            }
        }

        /// <summary>
        /// p Write the device to disk, using the temporary file "Test.xml", read it again and validate it.
        /// This allows us to check if we can properly write and read the same data.
        /// </summary>
        /// <param name="device">p The device data to write.</param>
        /// <returns>p The device data as read from disk.</returns>
        protected Device WriteAndReadAndValidate(Device device)
        {
            // "Test.xml" is a relative name, resolved against the current working directory, and
            // every test using this overload shares that same file. In memory mode the name is not
            // used at all.
            return WriteAndReadAndValidate(device, "Test.xml");
        }

        /// <summary>
        /// p Write the device to disk, read it again and validate it.
        /// This allows us to check if we can properly write and read the same data.
        /// </summary>
        /// <param name="device">p The device data to write.</param>
        /// <param name="path">p The file system path pointing to the file in which the device should be written.</param>
        /// <returns>p The device data as read from disk.</returns>
        protected Device WriteAndReadAndValidate(Device device, string path)
        {
            // Check if we need to use memory...
            if (TestInMemory || string.IsNullOrEmpty(path))
            {
                // ... and if so, do that
                return WriteAndReadUsingMemoryAndValidate(device);
            }
            // If not, use the path
            return WriteAndReadUsingFileAndValidate(device, path);
        }

        /// <summary>
        /// p Write the device to a file, read it form there and validate it.
        /// </summary>
        /// <param name="device">p The device data to write.</param>
        /// <param name="path">p The file system path pointing to the file in which the device should be written.</param>
        /// <returns>p The device data as read from the file.</returns>
        protected Device WriteAndReadUsingFileAndValidate(Device device, string path)
        {
            // Create the data provider
            var provider = new DeviceDataProvider();
            // Write the device to file
            provider.Write(device, path);
            // Validate the XML written into the file
            XmlValidator.Validate(path);
            // Read the XML from that file and return it as a device
            return provider.Read(path);
        }

        /// <summary>
        /// p Write the device to memory, read it from there and validate it.
        /// </summary>
        /// <param name="device">p The device data to write.</param>
        /// <returns>p The device data as read from memory.</returns>
        protected Device WriteAndReadUsingMemoryAndValidate(Device device)
        {
            // Create the data provider
            var provider = new DeviceDataProvider();
            // Create the memory stream
            using (var stream = new MemoryStream())
            {
                // Create the text writer
                var writer = new StreamWriter(stream);
                // Write the device to the text writer
                provider.Write(device, writer);
                // Make sure all data gets out of the caching buffers
                writer.Flush();
                // Set the reading position of the memory stream to the start so we can dump the data in the steam
                stream.Position = 0;
                // Dump the data for extra output (debugging purposes...)
                Trace.WriteLine(Encoding.UTF8.GetString(stream.GetBuffer(), 0, (int)stream.Length));
                // Create a text reader on top of the memory stream (does not really do anything)
                using (var reader = new StreamReader(stream))
                {
                    // Validate the text reader / memory stream
                    XmlValidator.Validate(reader);

                    // Set the position of the memory back to the start
                    stream.Position = 0;
                    // Read the device from the memory
                    return provider.Read(reader);
                }
            }
        }
    }
}
