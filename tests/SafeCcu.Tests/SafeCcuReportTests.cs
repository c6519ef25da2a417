/*
 * Builds a Safe CCU calculator from devices cloned out of the shipped LDD catalogue, validates it,
 * and checks the PDF report generator. When writing succeeds, the file starts with the PDF
 * signature; when the target folder does not exist, CreateReport returns false and reports the
 * error through its ShowError hook without leaving a file. The catalogue is read once per class
 * and shared by all tests, while each test builds its own calculator.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Milatix.LionFramework.Data.Model;
using Milatix.LionFramework.Data.Provider.Impl;
using Milatix.LionFramework.LionIoStationConfigurator;

namespace Milatix.LionFramework.LionSafeCcuCalculator.Tests
{
    /// <summary>
    /// The calculator report, for a Safe CCU station built from the shipped LDD catalogue.
    /// </summary>
    [TestClass]
    public class SafeCcuReportTests
    {
        /// <summary>
        /// Loaded once in LoadCatalogue and read by every test of the class.
        /// </summary>
        private static LddDataProvider ldd;

        [ClassInitialize]
        public static void LoadCatalogue(TestContext context)
        {
            ldd = new LddDataProvider();
            Assert.IsTrue(ldd.Read(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "devices.ldd")), "devices.ldd not read");
        }

        private static Device Catalogue(string orderNumber)
        {
            // Clones the first device with that order number, so lines get their own copies and
            // the catalogue entries stay unchanged; an unknown number makes First throw.
            return (Device)ldd.GetAllDevices().First(d => d.OrderNumber == orderNumber).Clone();
        }

        /// <summary>
        /// A new calculator's three lines with a supply, the Safe CCU and two I/O devices on the
        /// first, validated as the calculator does on every change.
        /// </summary>
        private static IodbContainer Calculator(out ObservableCollection<LineInfo> lineInfos, out double power)
        {
            var iodb = new Iodb { LddVersion = ldd.GetLddVersion(), CreationDate = DateTime.Now, Author = "Tester", Version = "1" };
            // Three lines are created, but only the first one is filled.
            iodb.Lines.Add(new Line());
            iodb.Lines.Add(new Line());
            iodb.Lines.Add(new Line());
            iodb.Lines[0].StartPowerSupply = (PowerSupplyDevice)Catalogue("LIO-PS-24-2");
            iodb.Lines[0].StartCoupler = Catalogue("LIO-CCU-S-110");
            iodb.Lines[0].Devices.Add(Catalogue("LIO-SDIO-24"));
            iodb.Lines[0].Devices.Add(Catalogue("LIO-DI16-24"));

            var container = new IodbContainer(iodb);
            container.Init();
            double weight;
            lineInfos = new ObservableCollection<LineInfo>();
            // Fills lineInfos and returns the total weight and power; power is passed on to the
            // report, and the weight is not used here.
            IodbConstraintValidator.ValidateContent(container, ref lineInfos, out weight, out power);
            // Validation leaves errors on the devices; the report tests need a calculator that has
            // none.
            Assert.IsFalse(container.DeviceList.Any(d => d.Errors.Any()), "the calculator is valid");
            return container;
        }

        [TestMethod]
        public void ReportIsWrittenAsPdf()
        {
            ObservableCollection<LineInfo> lineInfos;
            double power;
            IodbContainer iodb = Calculator(out lineInfos, out power);
            string output = Path.GetTempFileName();

            try
            {
                // CreateReport returns true on success, and the file must then begin with the PDF
                // signature.
                Assert.IsTrue(SafeCcuCalculatorPdfReportGenerator.CreateReport(output, iodb, "calculator.iodb", 0.0, power, lineInfos));

                byte[] pdf = File.ReadAllBytes(output);
                Assert.AreEqual("%PDF", System.Text.Encoding.ASCII.GetString(pdf, 0, 4));
            }
            finally
            {
                File.Delete(output);
            }
        }

        [TestMethod]
        public void FailedReportIsNotReportedAsSuccess()
        {
            ObservableCollection<LineInfo> lineInfos;
            double power;
            IodbContainer iodb = Calculator(out lineInfos, out power);
            // The random folder is never created, so the report cannot be written to this path.
            string output = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "report.pdf");
            Action<string> showError = SafeCcuCalculatorPdfReportGenerator.ShowError;
            string message = null;
            // ShowError is a static hook; the original is kept and restored in finally so other
            // tests get it back.
            SafeCcuCalculatorPdfReportGenerator.ShowError = m => message = m;

            try
            {
                Assert.IsFalse(SafeCcuCalculatorPdfReportGenerator.CreateReport(output, iodb, "calculator.iodb", 0.0, power, lineInfos));
                // The captured message is the one CreateReport would otherwise have shown through
                // the original hook.
                StringAssert.StartsWith(message, "Report could not be created");
                Assert.IsFalse(File.Exists(output));
            }
            finally
            {
                SafeCcuCalculatorPdfReportGenerator.ShowError = showError;
            }
        }
    }
}
