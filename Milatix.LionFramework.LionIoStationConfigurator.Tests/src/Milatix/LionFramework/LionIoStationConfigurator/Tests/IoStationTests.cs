using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Milatix.LionFramework.Data.Model;
using Milatix.LionFramework.Data.Provider.Impl;
using Milatix.LionFramework.Data.Provider.Interface;
using Milatix.LionFramework.Infrastructure;

namespace Milatix.LionFramework.LionIoStationConfigurator.Tests
{
    /// <summary>
    /// The IO station jobs that run without WPF, on stations built from the shipped LDD catalogue.
    /// </summary>
    [TestClass]
    public class IoStationTests
    {
        private static LddDataProvider ldd;

        [ClassInitialize]
        public static void LoadCatalogue(TestContext context)
        {
            ldd = new LddDataProvider();
            Assert.IsTrue(ldd.Read(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "devices.ldd")), "devices.ldd not read");
            ServiceLocator.Instance.RegisterInstanceAsSingleton<ILddDataProvider>(ldd);
        }

        private static Device Catalogue(string orderNumber)
        {
            return (Device)ldd.GetAllDevices().First(d => d.OrderNumber == orderNumber).Clone();
        }

        /// <summary>
        /// A station of three lines, as the program opens it; the first line holds the given
        /// supply, coupler and devices (order numbers, null for an empty slot).
        /// </summary>
        private static IodbContainer Station(string supply, string coupler, params string[] devices)
        {
            var iodb = new Iodb { LddVersion = ldd.GetLddVersion(), ProjectName = "Test project" };
            iodb.Lines.Add(new Line());
            iodb.Lines.Add(new Line());
            iodb.Lines.Add(new Line());
            iodb.Lines[0].StartPowerSupply = supply == null ? null : (PowerSupplyDevice)Catalogue(supply);
            iodb.Lines[0].StartCoupler = coupler == null ? null : Catalogue(coupler);
            devices.ToList().ForEach(d => iodb.Lines[0].Devices.Add(Catalogue(d)));

            var container = new IodbContainer(iodb);
            container.Init();
            return container;
        }

        private static ObservableCollection<LineInfo> Validate(IodbContainer iodb, out double weight, out double power)
        {
            var lineInfos = new ObservableCollection<LineInfo>();
            IodbConstraintValidator.ValidateContent(iodb, ref lineInfos, out weight, out power);
            return lineInfos;
        }

        [TestMethod]
        public void ValidStationGivesLineDimensionsWeightAndPowerGroups()
        {
            // 2 A supply, MVB coupler, DI16, a 5 A supply inside the line, DO16.
            IodbContainer iodb = Station("LIO-PS-24-2", "LIO-BC-MVB-102", "LIO-DI16-24", "LIO-PS-24-5", "LIO-DO16-24");

            double weight, power;
            ObservableCollection<LineInfo> lineInfos = Validate(iodb, out weight, out power);

            Assert.IsFalse(iodb.DeviceList.Any(d => d.Errors.Any()), "a valid station carries no errors");
            Assert.AreEqual(3, lineInfos.Count);
            Assert.AreEqual(25 + 50 + 25 + 50 + 25, lineInfos[0].Width);
            Assert.AreEqual(120, lineInfos[0].Height);
            Assert.AreEqual(110, lineInfos[0].Depth);
            Assert.AreEqual(0.14 + 0.28 + 0.12 + 0.23 + 0.13, weight, 1e-9);
            Assert.AreEqual(0.9, lineInfos[0].Weight);

            // Two supply groups: the start supply feeds the coupler and DI16, the inner supply DO16;
            // each group counts its own supply.
            var groups = lineInfos[0].PowerConsumptionProLine;
            Assert.AreEqual(2, groups.Count);
            Assert.AreEqual(1.2 + 4.3 + 1.4, groups[0].PowerConsumption, 1e-9);
            Assert.AreEqual("LIO-DI16-24", groups[0].DevicesOnPowerSupply.Single().Device.OrderNumber);
            Assert.AreEqual(1, groups[1].PowerSupplyIndex);
            Assert.AreEqual(2, groups[1].PowerSupplyNumberInLine);
            Assert.AreEqual(2.5 + 1.8, groups[1].PowerConsumption, 1e-9);
            Assert.IsTrue(groups.All(g => g.IsPowerConsumptionValid));
            Assert.AreEqual(1.2 + 4.3 + 1.4 + 2.5 + 1.8, power, 1e-9);
        }

        [TestMethod]
        public void ValidatorFlagsInsufficientCurrentAndMissingDevices()
        {
            // 2 A minus the coupler's 0.18 A feeds 15 modules of 0.12 A; the 16th finds none left.
            IodbContainer iodb = Station("LIO-PS-24-2", "LIO-BC-MVB-102", Enumerable.Repeat("LIO-AO4-I", 16).ToArray());
            double weight, power;
            ObservableCollection<LineInfo> lineInfos = Validate(iodb, out weight, out power);

            var devices = iodb.Lines[0].Devices;
            Assert.IsTrue(devices.Take(15).All(d => d.IsValid && !d.Errors.Any()));
            CollectionAssert.AreEqual(new[] { ValidationErrors.ErrorCodes.InsufficientCurrent }, devices[15].Errors.ToArray());
            Assert.IsFalse(lineInfos[0].PowerConsumptionProLine[0].IsPowerConsumptionValid);

            // Without a coupler every device after the empty slot is missing its predecessor.
            iodb = Station("LIO-PS-24-2", null, "LIO-DI16-24", "LIO-DO16-24");
            Validate(iodb, out weight, out power);

            Assert.IsTrue(iodb.Lines[0].Devices.All(d => d.Errors.Single() == ValidationErrors.ErrorCodes.DeviceMissing));
            Assert.IsFalse(iodb.Lines[0].StartPowerSupply.Errors.Any());

            // So is the next line, whose end coupler is checked all the same.
            iodb.Lines[1].StartPowerSupply = new DeviceContainer<Device>(Catalogue("LIO-PS-24-2"));
            iodb.Lines[1].EndCoupler = new DeviceContainer<Device>(Catalogue("LIO-LC-300"));
            Validate(iodb, out weight, out power);
            Assert.AreEqual(ValidationErrors.ErrorCodes.DeviceMissing, iodb.Lines[1].EndCoupler.Errors.Single());

            // An empty slot (a device gone from the catalogue) misses only the devices to its right.
            iodb = Station("LIO-PS-24-2", "LIO-BC-MVB-102", "LIO-DI16-24", "LIO-DO16-24", "LIO-DI8-110");
            iodb.Lines[0].Devices[1].Device = null;
            Validate(iodb, out weight, out power);
            Assert.IsFalse(iodb.Lines[0].Devices[0].Errors.Any());
            Assert.AreEqual(ValidationErrors.ErrorCodes.DeviceMissing, iodb.Lines[0].Devices[2].Errors.Single());

            // The station's 33rd I/O device fails its line's last group, though the end coupler is fine.
            iodb = Station("LIO-PS-24-2", "LIO-BC-MVB-102", Enumerable.Repeat("LIO-DI16-24", 16).ToArray());
            iodb.Lines[0].EndCoupler = new DeviceContainer<Device>(Catalogue("LIO-LC-300"));
            iodb.Lines[1].StartPowerSupply = new DeviceContainer<Device>(Catalogue("LIO-PS-24-2"));
            iodb.Lines[1].StartCoupler = new DeviceContainer<Device>(Catalogue("LIO-LC-300"));
            Enumerable.Repeat("LIO-DI16-24", 17).ToList().ForEach(d => iodb.Lines[1].Devices.Add(new DeviceContainer<Device>(Catalogue(d))));
            iodb.Lines[1].EndCoupler = new DeviceContainer<Device>(Catalogue("LIO-LC-300"));
            lineInfos = Validate(iodb, out weight, out power);
            Assert.AreEqual(ValidationErrors.ErrorCodes.InvalidTotalDeviceCount, iodb.Lines[1].Devices[16].Errors.Single());
            Assert.IsFalse(iodb.Lines[1].EndCoupler.Errors.Any());
            Assert.IsFalse(lineInfos[1].PowerConsumptionProLine.Single().IsPowerConsumptionValid);
        }

        [TestMethod]
        public void EachSupplyFeedsTheDevicesUpToTheNextSupplyOfItsLine()
        {
            // A 5 A and then a 2 A supply inside the line, each feeding nine 0.12 A modules.
            var devices = new[] { "LIO-PS-24-5" }.Concat(Enumerable.Repeat("LIO-AO4-I", 9)).Concat(new[] { "LIO-PS-24-2" }).Concat(Enumerable.Repeat("LIO-AO4-I", 9));
            IodbContainer iodb = Station("LIO-PS-24-2", "LIO-BC-MVB-102", devices.ToArray());
            double weight, power;
            Validate(iodb, out weight, out power);
            Assert.IsFalse(iodb.DeviceList.Any(d => d.Errors.Contains(ValidationErrors.ErrorCodes.InsufficientCurrent)));

            // The second line has no supply inside, so its end coupler draws on its own start
            // supply: 2 A less its line coupler and modules leaves 0.06 A, short of the 0.08 A.
            iodb = Station("LIO-PS-24-2", "LIO-BC-MVB-102", "LIO-PS-24-5", "LIO-DI16-24");
            iodb.Lines[0].EndCoupler = new DeviceContainer<Device>(Catalogue("LIO-LC-300"));
            iodb.Lines[1].StartPowerSupply = new DeviceContainer<Device>(Catalogue("LIO-PS-24-2"));
            iodb.Lines[1].StartCoupler = new DeviceContainer<Device>(Catalogue("LIO-LC-300"));
            Enumerable.Repeat("LIO-AO4-I", 15).Concat(new[] { "LIO-DI16-24" }).ToList().ForEach(d => iodb.Lines[1].Devices.Add(new DeviceContainer<Device>(Catalogue(d))));
            iodb.Lines[1].EndCoupler = new DeviceContainer<Device>(Catalogue("LIO-LC-300"));
            Validate(iodb, out weight, out power);
            Assert.IsFalse(iodb.Lines[1].Devices.Any(d => d.Errors.Any()));
            Assert.AreEqual(ValidationErrors.ErrorCodes.InsufficientCurrent, iodb.Lines[1].EndCoupler.Errors.Single());
        }

        [TestMethod]
        public void LddVersionCheckRatesAndAppliesCatalogueChanges()
        {
            var check = new LddVersionCheck();

            IodbContainer iodb = Station("LIO-PS-24-2", "LIO-BC-MVB-102", "LIO-DI16-24");
            Assert.AreEqual(LddCheckResult.Unchanged, check.CheckVersion(iodb));

            // Another catalogue version or changed device data: minor.
            iodb.LddVersion = "0.9";
            Assert.AreEqual(LddCheckResult.MinorChanges, check.CheckVersion(iodb));
            iodb.LddVersion = ldd.GetLddVersion();
            iodb.Lines[0].Devices[0].Device.Name = "Renamed";
            Assert.AreEqual(LddCheckResult.MinorChanges, check.CheckVersion(iodb));

            // A changed hardware version or a device gone from the catalogue: critical.
            iodb.Lines[0].StartCoupler.Device.HwVersion = "1.0";
            Assert.AreEqual(LddCheckResult.CriticalChanges, check.CheckVersion(iodb));
            iodb.Lines[0].Devices.Add(new DeviceContainer<Device>(new IoDevice { OrderNumber = "LIO-GONE" }));
            Assert.AreEqual(LddCheckResult.CriticalChanges, check.CheckVersion(iodb));

            // Applying takes the catalogue's devices and drops the one it no longer has.
            check.ApplyIodbChanges(iodb);
            Assert.AreEqual(LddCheckResult.Unchanged, check.CheckVersion(iodb));
            Assert.AreEqual(1, iodb.Lines[0].Devices.Count);
            Assert.AreEqual("DI 16 x 24 VDC", iodb.Lines[0].Devices[0].Device.Name);
        }

        [TestMethod]
        public void ReportIsWrittenAsPdf()
        {
            IodbContainer iodb = Station("LIO-PS-24-2", "LIO-BC-MVB-102", "LIO-DI16-24", "LIO-SDIO-24");
            double weight, power;
            ObservableCollection<LineInfo> lineInfos = Validate(iodb, out weight, out power);
            string output = Path.GetTempFileName();

            try
            {
                Assert.IsTrue(IodbPdfReportGenerator.CreateReport(output, iodb, "station.iodb", weight, power, lineInfos));

                byte[] pdf = File.ReadAllBytes(Path.ChangeExtension(output, ".pdf"));
                Assert.AreEqual("%PDF", System.Text.Encoding.ASCII.GetString(pdf, 0, 4));
            }
            finally
            {
                File.Delete(output);
                File.Delete(Path.ChangeExtension(output, ".pdf"));
            }
        }

        [TestMethod]
        public void QuotationOfAStationWithoutDevicesLeavesOutAccessoryRowsWithoutAccessory()
        {
            var quotation = new QuotationRequestViewModel();
            quotation.Iodb = Station(null, null);
            quotation.AccessorySelections[0].SelectedAccessory = quotation.AllAccessories[2];
            quotation.AccessorySelections[0].Quantity = 4;
            quotation.AccessorySelections.Add(new AccessorySelection { Quantity = 1 });

            string body = EmailBuilder.GenerateHtmlBody(quotation);

            StringAssert.Contains(body, "<li><u>Pos. 10</u> / Part no. - 100201 / <strong>4</strong> units</li>");
            Assert.IsFalse(body.Contains("Pos. 20"));
        }

        [TestMethod]
        public void QuotationListsDevicesAndAccessoriesInTheEmail()
        {
            var quotation = new QuotationRequestViewModel();

            // The shipped accessory list, mapped to part number and description.
            Assert.AreEqual(5, quotation.AllAccessories.Count);
            Assert.AreEqual("100201 - Shield clamp", quotation.AllAccessories[2].Ident);

            quotation.Iodb = Station("LIO-PS-24-2", "LIO-BC-MVB-102", "LIO-DI16-24", "LIO-DI16-24");
            quotation.ProjectName = "Tram 7";
            quotation.UserName = "A. Buyer";
            quotation.NumberStations = 3;
            quotation.CalculatingOrderQuantityCommand.Execute(null);
            quotation.AccessorySelections[0].SelectedAccessory = quotation.AllAccessories[2];
            quotation.AccessorySelections[0].Quantity = 4;

            string body = EmailBuilder.GenerateHtmlBody(quotation);

            StringAssert.Contains(body, "<li><u>Pos. 10</u> / Part no. - LIO-PS-24-2 / <strong>3</strong> units</li>");
            StringAssert.Contains(body, "<li><u>Pos. 30</u> / Part no. - LIO-DI16-24 / <strong>6</strong> units</li>");
            StringAssert.Contains(body, "<li><u>Pos. 40</u> / Part no. - 100201 / <strong>4</strong> units</li>");
            StringAssert.Contains(body, "<strong>A. Buyer</strong>");
            Assert.AreEqual("Quotation request Tram 7", EmailBuilder.SetEmailSubject(quotation, "Quotation request"));
        }

        [TestMethod]
        public void QuotationCountsEachPartOnceAndFollowsTheStationCount()
        {
            IodbContainer iodb = Station("LIO-PS-24-2", "LIO-BC-MVB-102", "LIO-DI16-24", "LIO-DI16-24");
            // The same part under another catalogue id.
            iodb.Lines[0].Devices[1].Device.Id = "9913";
            var quotation = new QuotationRequestViewModel { Iodb = iodb, NumberStations = 4 };
            quotation.CalculatingOrderQuantityCommand.Execute(null);
            quotation.NumberStations = 1;
            quotation.CalculatingOrderQuantityCommand.Execute(null);

            Assert.AreEqual(2, quotation.EmailIodbInfo.Single(e => e.PartNumber == "LIO-DI16-24").OrderQuantity);
        }

        [TestMethod]
        public void EditOfAnOpenedStationMakesItDirty()
        {
            // Opened as OpenFile does (read, then reset to clean); a device added to a line that
            // already held devices must mark the station dirty, so closing asks to save it.
            IodbContainer iodb = Station("LIO-PS-24-2", "LIO-BC-MVB-102", "LIO-DI16-24");
            iodb.Reset();
            Assert.IsFalse(iodb.IsDirty);

            iodb.Lines[0].Devices.Add(new DeviceContainer<Device>(Catalogue("LIO-DO16-24")));
            Assert.IsTrue(iodb.IsDirty);
        }
    }
}
