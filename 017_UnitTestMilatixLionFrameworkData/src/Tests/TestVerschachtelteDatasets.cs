using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.LionTrdpSlaveConfigurator;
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
        }
    }
}
