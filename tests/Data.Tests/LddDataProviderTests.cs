using System.IO;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Milatix.LionFramework.Data.Enum;
using Milatix.LionFramework.Data.Model;
using Milatix.LionFramework.Data.Provider.Impl;

namespace Milatix.LionFramework.Data.Tests
{
    [TestClass]
    public class LddDataProviderTests
    {
        /// <summary> The catalogue that ships with the program, copied beside the test assembly. </summary>
        public static string ShippedLdd => Path.Combine(Path.GetDirectoryName(typeof(LddDataProviderTests).Assembly.Location), "devices.ldd");

        [TestMethod]
        public void ReadsShippedCatalogueWithEveryDeviceKind()
        {
            var provider = new LddDataProvider();

            Assert.IsTrue(provider.Read(ShippedLdd));
            Assert.AreEqual("1.0.0", provider.GetLddVersion());

            var devices = provider.GetAllDevices();
            Assert.IsTrue(devices.OfType<BusCouplerDevice>().Any(d => d.Id == "102" && d.BusCoupler.BCTiming.CycleTimeAP2VariableFactor > 0));
            Assert.IsTrue(devices.OfType<LogicControllerDevice>().Any(d => d.SafetyLevel == SiLevel.SafetyLevel2));
            Assert.IsTrue(devices.OfType<PowerSupplyDevice>().All(d => d.PowerSupply.Voltage.Any(v => v.MaxCurrentValue > 0)));
            Assert.IsTrue(devices.OfType<LineCouplerDevice>().Any());

            var analog = devices.OfType<IoDevice>().Where(d => d.Io.Capability.AnalogInputChannelCount > 0).Select(d => d.Io.Configuration.VoltageAnalogType).ToList();
            CollectionAssert.IsSubsetOf(new[] { AnalogType.RangeU, AnalogType.RangeI, AnalogType.PT100, AnalogType.PT1000 }, analog);

            var di = devices.OfType<IoDevice>().First(d => d.Id == "13");
            Assert.AreEqual(CurrentUnit.Milliampere, di.General.PowerConsumption.CurrentUnit);
            Assert.AreEqual(16, di.Io.DataStructure.DataArea.Where(a => a.Type == DataAreaTypes.Input).Sum(a => a.BitLength * a.Multiplicity));
            Assert.AreEqual(2, di.Io.DataStructure.ConfigData.ConfigArea.Count);
        }

        [TestMethod]
        public void FailedReadLeavesAnEmptyCatalogue()
        {
            var provider = new LddDataProvider();
            Assert.IsTrue(provider.Read(ShippedLdd));

            Assert.IsFalse(provider.Read(Path.Combine(Path.GetTempPath(), "missing.ldd")));
            Assert.AreEqual(0, provider.GetAllDevices().Count);
            Assert.AreEqual(string.Empty, provider.GetLddVersion());
        }
    }
}
