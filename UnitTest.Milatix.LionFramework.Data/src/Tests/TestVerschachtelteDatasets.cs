using System.Linq;
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Data.TrdpToTdb;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using UnitTest.Milatix.LionFramework.Data.Trdp.Helper;

namespace UnitTest.Milatix.LionFramework.Data.Trdp.Tests
{
    [TestClass]
    public class TestVerschachtelteDatasets : BaseUnitTest
    {
        /// <summary>
        /// Declared but never assigned here, so this class does not start a bootstrapper.
        /// </summary>
        public static TestBootstrapper Bootstrapper;

        [ClassInitialize]
        public static void ClassInit(TestContext context)
        {
        }
        /// <summary>
        /// The body is empty, so this test always passes and checks nothing.
        /// </summary>
        [TestMethod]
        [TestCategory("TRDP Verschachtelt")]
        public void TestVerschachtelteDatasets1()
        {
            // An element whose type is another data set's id keeps that id as its TDB type code,
            // and the code comes back as the same type name.
            var device = ReadFileAndValidate("Samples/TestVerschachtelteDS.xml");
            var tdb = device.Convert();
            var vehicle = tdb.Device.DataSetList.Single(ds => ds.Id == 1003);
            Assert.AreEqual(1002u, vehicle.Elements[0].ElementType);
            Assert.AreEqual(2, (int)vehicle.Elements[0].ArraySize);
            Assert.AreEqual("1001", tdb.Convert().DataSets.Single(ds => ds.Id == 1002).Elements[1].Type);
        }
    }
}
