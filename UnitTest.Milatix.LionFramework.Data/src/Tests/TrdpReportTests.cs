/*
 * Renders a PDF report for a sample TRDP device. Class setup runs a test bootstrapper once,
 * guarded by the static field, then resolves the LDD data provider from the service locator and
 * reads an LDD file before any test runs. Setup errors become assertion failures.
 */
using System;
using Milatix.LionFramework.Data.Provider.Interface;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionTrdpSlaveConfigurator;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace UnitTest.Milatix.LionFramework.Data.Trdp.Tests
{
    [TestClass]
    public class TrdpReportTests : BaseUnitTest
    {
        public static TestBootstrapper Bootstrapper;

        [ClassInitialize]
        public static void ClassInit(TestContext context)
        {
            try
            {
                if (Bootstrapper == null)
                {
                    Bootstrapper = new TestBootstrapper();
                    Bootstrapper.Run();
                    var dataProvider = ServiceLocator.Instance.Resolve<ILddDataProvider>();
                    dataProvider.Read(@"TestLDD/devices.ldd");
                }
            }
            catch (ModularityException ee)
            {
                // ModularityException is caught before the general Exception so module loading
                // problems get their own message.
                Assert.Fail("Module not found", ee);
            }
            catch (Exception ee)
            {
                Assert.Fail("Exception caught", ee);
            }
        }
        [TestCategory("TRDP Report")]
        [TestMethod]
        public void TestReport1()
        {
            var device = ReadFileAndValidate("Samples/TestOptional.xml");
            // The output path is relative, so the Results folder is resolved against the working
            // directory.
            TrdpPdfReportGenerator.CreateReport("Results/TestReport1.pdf", device, "TestOptional.xml");           
        }
    }
}
