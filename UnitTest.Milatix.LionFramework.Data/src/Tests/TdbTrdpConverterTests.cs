/*
 * Checks that a TRDP device survives conversion to TDB and back unchanged, judged by
 * Assert.AreEqual on the device objects. Fields the test treats as not carried by TDB are blanked
 * or fixed before comparing, so the round trip can match. Random mock devices and a sample file
 * are both covered.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Data.TrdpToTdb;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using UnitTest.Milatix.LionFramework.Data.Trdp.Helper;

namespace UnitTest.Milatix.LionFramework.Data.Trdp.Tests
{
    [TestClass]
    public class TdbTrdpConverterTests : BaseUnitTest
    {
        [TestCategory("TDB-TRDP-Converter")]
        [TestMethod]
        public void TrdpToTdbToTrdp()
        {
            // The upper bound is exclusive, so this runs 999 iterations, possibly concurrently;
            // each builds its own device, so no state is shared between them.
            Parallel.For(1, 1000, i =>
            {
                Trace.WriteLine("Loop: " + i);
                var eTrdp = MockupDataGenerator.CreateDeviceComplete();
                SetValuesNotAvailableInTdb(eTrdp);
                var tTdb = eTrdp.Convert();
                var eTrdpconv = tTdb.Convert();
                // The iteration number in the message identifies which generated device broke the
                // round trip.
                Assert.AreEqual(eTrdp, eTrdpconv, "Failed: " + i);
            });
        }

        /// <summary>
        /// Mutates the device in place. LBus2Config and its FileProtection and TdbVersion are
        /// dereferenced without a null check, so they must be present; DeviceConfiguration may be
        /// null.
        /// </summary>
        private static void SetValuesNotAvailableInTdb(Device trdpDevice)
        {
            trdpDevice.Debug = null;
            if (trdpDevice.DeviceConfiguration != null)
            {
                trdpDevice.DeviceConfiguration.MemBlockList = null;
            }
            trdpDevice.LBus2Config.FileProtection.FileChecksum = 0;
            trdpDevice.LBus2Config.TdbVersion.Description = null;
            trdpDevice.MappedDevices = null;
            trdpDevice.BusInterfaces.ToList().ForEach(bi =>
            {
                if (bi.MDComParameter != null)
                {
                    // Fixed at 2 rather than cleared, because the test expects the round trip to
                    // produce that value.
                    bi.MDComParameter.Retries = 2;
                }
            });
            // ToList() is needed to reach List<T>.ForEach on these collections.
            trdpDevice.BusInterfaces.ToList().ForEach(bi => bi.Telegrams.ToList().ForEach(t => t.Name = null));
            trdpDevice.BusInterfaces.ToList().ForEach(bi => bi.Telegrams.ToList().ForEach(t => t.Destinations.ToList().ForEach(d => d.Name = null)));
            trdpDevice.BusInterfaces.ToList().ForEach(bi => bi.Telegrams.ToList().ForEach(t => t.Sources.ToList().ForEach(d => d.Name = null)));
            trdpDevice.DataSets.ToList().ForEach(ds => ds.Name = null);
            trdpDevice.DataSets.ToList().ForEach(ds=>ds.Elements.ToList().ForEach(dse=>
            {
                dse.Name = null;
                dse.Offset = 0;
                dse.Scale = 0;
                dse.Unit = null;
            }));
        }

        [TestCategory("TDB-TRDP-Converter")]
        [TestMethod]
        public void TrdpTestOptional()
        {
            var tTrdp = ReadFileAndValidate("Samples/TestOptional.xml");
            var tTdb = tTrdp.Convert();
            var eTrdp = tTdb.Convert();
            // Here the blanking happens after conversion, so the full sample goes into the
            // converter and only the original is adjusted for comparison.
            SetValuesNotAvailableInTdb(tTrdp);
            Assert.AreEqual(tTrdp, eTrdp,  "Failed");
        }
    }
}
