using System;
using System.IO;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Milatix.LionFramework.Data.Enum;
using Milatix.LionFramework.Data.Model;
using Milatix.LionFramework.Data.Provider.Impl;

namespace Milatix.LionFramework.Data.Tests
{
    [TestClass]
    public class IodbDataProviderTests
    {
        [TestMethod]
        public void SaveAndLoadKeepsEachDeviceWithItsKind()
        {
            var ldd = new LddDataProvider();
            ldd.Read(LddDataProviderTests.ShippedLdd);
            var catalogue = ldd.GetAllDevices();
            Func<string, Device> take = id => (Device)catalogue.First(d => d.Id == id).Clone();

            var line = new Line
            {
                StartPowerSupply = (PowerSupplyDevice)take("200"),
                StartCoupler = take("102"),
                EndCoupler = (LineCouplerDevice)take("300"),
            };
            line.Devices.Add(take("13"));
            line.Devices.Add(take("201"));
            line.Devices.Add(take("80"));
            var iodb = new Iodb { ProjectName = "Test", Author = "me", LddVersion = ldd.GetLddVersion(), IsValid = true, CreationDate = new DateTime(2026, 1, 9, 12, 0, 0) };
            iodb.Lines.Add(line);
            iodb.Lines.Add(new Line { StartCoupler = take("300") });

            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".iodb");
            try
            {
                var provider = new IodbDataProvider();
                Assert.IsTrue(provider.AddOrUpdate(file, iodb));
                StringAssert.Contains(File.ReadAllText(file), "SiLevel2");

                var read = provider.Get(file);

                Assert.IsTrue(read.IsValid);
                Assert.AreEqual("Test", read.ProjectName);
                Assert.AreEqual(iodb.CreationDate, read.CreationDate);
                Assert.AreEqual(2, read.Lines.Count);
                Assert.IsInstanceOfType(read.Lines[0].StartCoupler, typeof(BusCouplerDevice));
                Assert.IsInstanceOfType(read.Lines[1].StartCoupler, typeof(LineCouplerDevice));
                Assert.AreEqual(line.StartPowerSupply, read.Lines[0].StartPowerSupply);
                Assert.AreEqual(line.EndCoupler, read.Lines[0].EndCoupler);
                CollectionAssert.AreEqual(line.Devices.Select(d => d.GetType()).ToList(), read.Lines[0].Devices.Select(d => d.GetType()).ToList());
                CollectionAssert.AreEqual(line.Devices.ToList(), read.Lines[0].Devices.ToList());
                Assert.AreEqual(SiLevel.SIL2, read.Lines[0].Devices[2].SafetyLevel);
                Assert.IsNull(read.Lines[1].StartPowerSupply);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [TestMethod]
        public void SaveToAnUnwritablePlaceReturnsFalse()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "station.iodb");

            Assert.IsFalse(new IodbDataProvider().AddOrUpdate(file, new Iodb()));
        }
    }
}
