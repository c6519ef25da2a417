/*
 * Writes a fully populated mock device to XML, reads it back with validation, and asserts equality
 * with the original.
 */
using Milatix.LionFramework.Data.Trdp;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using UnitTest.Milatix.LionFramework.Data.Trdp.Helper;

namespace UnitTest.Milatix.LionFramework.Data.Trdp.Tests
{
    [TestClass]
    public class WriteReadValidateTests : BaseUnitTest
    {
        [TestMethod]
        [TestCategory("Write-Read-Validate-Tests")]
        public void FullDeviceTest()
        {
            // Set before the write so the helper takes the file path rather than the in-memory
            // path for this test.
            TestInMemory = false;
            var device = MockupDataGenerator.CreateDeviceComplete();
            var deviceRead = WriteAndReadAndValidate(device, "TestComplete.xml");
            Assert.AreEqual(device, deviceRead);
        }
    }
}
