/*
 * Loads the sample XML files and runs each through the schema validator, one test per file, so a
 * failure names the file at fault. All paths are relative and resolve against the test run's
 * working directory.
 */
using System.IO;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using UnitTest.Milatix.LionFramework.Data.Trdp.Helper;

namespace UnitTest.Milatix.LionFramework.Data.Trdp.Tests
{
    [TestClass]
    public class ReadValidateSamplesTests : BaseUnitTest
    {
        [TestMethod]
        [TestCategory("File-Samples")]
        public void ReadTestFile()
        {
            // Path.Combine with a single argument returns it unchanged, so this is just
            // "Test.xml".
            var file = Path.Combine("Test.xml");
            XmlValidator.Validate(file);
        }

        [TestCategory("File-Samples")]
        [TestMethod]
        public void ReadFileDevice1()
        {
            // Unlike the other tests, this goes through the base class helper rather than calling
            // XmlValidator directly.
            ReadFileAndValidate("Samples/device1.xml");
        }

        [TestCategory("File-Samples")]
        [TestMethod]
        public void ReadFileDevice2()
        {
            XmlValidator.Validate(@"Samples/device2.xml");
        }

        [TestCategory("File-Samples")]
        [TestMethod]
        public void ReadFileExample()
        {
            XmlValidator.Validate(@"Samples/example.xml");
        }

        [TestCategory("File-Samples")]
        [TestMethod]
        public void ReadFileXmlConfig()
        {
            XmlValidator.Validate(@"Samples/xmlconfig.xml");
        }
    }
}
