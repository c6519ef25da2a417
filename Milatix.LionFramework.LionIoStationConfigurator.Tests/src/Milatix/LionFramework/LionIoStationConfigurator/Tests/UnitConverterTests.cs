/*
 * Unit tests for the static UnitConverter conversions into base units (ampere, volt, watt, degrees
 * Celsius, kilogram) and into milliseconds for time. Each test passes the same input of 100
 * through each unit it names and compares the result with an expected value. An input of 100 in
 * the base unit must come back unchanged, and 100 in a milli unit must give 0.1. The tests share
 * no state and can run in any order.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Milatix.LionFramework.Data.Enum;

namespace Milatix.LionFramework.LionIoStationConfigurator.Tests
{
    /// <autosummary>True</autosummary>
    /// <codecov >MSTestsCodeCoverage</codecov>
    [TestClass()]
    public class UnitConverterTests
    {
        [TestCategory("UnitConverterTests")]
        [TestMethod()]
        public void GetCurrentInAmpereTest()
        {
            // getting ampere values
            double value = 100.0;
            double result = UnitConverter.GetCurrentInAmpere(value, CurrentUnit.A);
            Assert.AreEqual(100, result, "Conversion from A failed");

            result = UnitConverter.GetCurrentInAmpere(value, CurrentUnit.mA);
            // The double overload without a delta compares exactly, so 100 mA must yield the same
            // double as the literal 0.1.
            Assert.AreEqual(0.1, result, "Conversion from mA failed");
        }

        [TestCategory("UnitConverterTests")]
        [TestMethod()]
        public void GetVoltageInVoltTest()
        {
            // getting voltage in volt
            double value = 100.0;
            double result = UnitConverter.GetVoltageInVolt(value, VoltageUnit.V);
            Assert.AreEqual(100, result, "Conversion from V failed");

            result = UnitConverter.GetVoltageInVolt(value, VoltageUnit.mV);
            Assert.AreEqual(0.1, result, "Conversion from mV failed");
        }

        [TestCategory("UnitConverterTests")]
        [TestMethod()]
        public void GetPowerInWattTest()
        {
            // getting power in watt
            double value = 100.0;
            double result = UnitConverter.GetPowerInWatt(value, PowerUnit.W);
            Assert.AreEqual(100, result, "Conversion from W failed");

            result = UnitConverter.GetPowerInWatt(value, PowerUnit.mW);
            Assert.AreEqual(0.1, result, "Conversion from mW failed");
        }

        [TestCategory("UnitConverterTests")]
        [TestMethod()]
        public void GetTemperatureInCelsiusTest()
        {
            // getting temperature in celsius
            double value = 100.0;
            double result = UnitConverter.GetTemperatureInCelsius(value, TemperatureUnit.Celsius);
            Assert.AreEqual(100, result, "Conversion from °C failed");

            result = UnitConverter.GetTemperatureInCelsius(value, TemperatureUnit.Fahrenheit);
            // The expected value uses the same formula the converter must follow: (100 - 32) * 5 /
            // 9 gives about 37.78, so the result has to match this expression bit for bit.
            Assert.AreEqual((value - 32) * 5 / 9, result, "Conversion from F failed");

            result = UnitConverter.GetTemperatureInCelsius(value, TemperatureUnit.Kelvin);
            // 100 K gives -173.15, so negative results must come through unchanged.
            Assert.AreEqual(value - 273.15, result, "Conversion from K failed");
        }

        [TestCategory("UnitConverterTests")]
        [TestMethod()]
        public void GetWeightInKgTest()
        {
            // getting weight in kg
            double value = 100.0;
            double result = UnitConverter.GetWeightInKg(value, WeightUnit.kg);
            Assert.AreEqual(100, result, "Conversion from kg failed");

            result = UnitConverter.GetWeightInKg(value, WeightUnit.g);
            Assert.AreEqual(0.1, result, "Conversion from g failed");
        }

        [TestCategory("UnitConverterTests")]
        [TestMethod()]
        public void GetTimeInMSTest()
        {
            // getting time in ms
            double value = 100.0;
            double result = UnitConverter.GetTimeInMS(value, TimingUnit.s);
            // Time converts toward milliseconds rather than a base unit, so seconds scale up: 100
            // s gives 100000.
            Assert.AreEqual(100000, result, "Conversion from s failed");

            result = UnitConverter.GetTimeInMS(value, TimingUnit.ms);
            Assert.AreEqual(100, result, "Conversion from ms failed");

            result = UnitConverter.GetTimeInMS(value, TimingUnit.us);
            // Microseconds scale down by 1000: 100 µs gives 0.1 ms.
            Assert.AreEqual(0.1, result, "Conversion from µs failed");
        }
    }
}
