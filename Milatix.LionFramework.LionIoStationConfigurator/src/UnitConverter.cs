using Milatix.LionFramework.Data.Enum;

namespace Milatix.LionFramework.LionIoStationConfigurator
{
    /// <summary>
    /// class for conversion of different units to units used in calculation
    /// </summary>
    public static class UnitConverter
    {
        /// <summary>
        /// get current in ampere
        /// </summary>
        /// <param name="value">value to consider</param>
        /// <param name="unit">unit of value</param>
        /// <returns>value in ampere</returns>
        public static double GetCurrentInAmpere(double value, CurrentUnit unit)
        {
            // Any unit value not handled below yields 0.
            double ret = 0;

            switch (unit)
            {
                case CurrentUnit.Ampere:
                    ret = value;
                    break;

                case CurrentUnit.Milliampere:
                    // Example: 250 mA gives 0.25 A.
                    ret = value / 1000;
                    break;
            }

            return ret;
        }

        /// <summary>
        /// get voltage in volt
        /// </summary>
        /// <param name="value">value to consider</param>
        /// <param name="unit">unit of value</param>
        /// <returns>value in volt</returns>
        public static double GetVoltageInVolt(double value, VoltageUnit unit)
        {
            double ret = 0;

            switch (unit)
            {
                case VoltageUnit.Volt:
                    ret = value;
                    break;

                case VoltageUnit.Millivolt:
                    // Example: 1500 mV gives 1.5 V.
                    ret = value / 1000;
                    break;
            }

            return ret;
        }

        /// <summary>
        /// get power in watt
        /// </summary>
        /// <param name="value">value to consider</param>
        /// <param name="unit">unit of value</param>
        /// <returns>value in watt</returns>
        public static double GetPowerInWatt(double value, PowerUnit unit)
        {
            double ret = 0;

            switch (unit)
            {
                case PowerUnit.Watt:
                    ret = value;
                    break;

                case PowerUnit.Milliwatt:
                    // Example: 500 mW gives 0.5 W.
                    ret = value / 1000;
                    break;
            }

            return ret;
        }

        /// <summary>
        /// get temperature in celsius
        /// </summary>
        /// <param name="value">value to consider</param>
        /// <param name="unit">unit of value</param>
        /// <returns>value in celsius</returns>
        public static double GetTemperatureInCelsius(double value, TemperatureUnit unit)
        {
            // Any unit value not handled below yields 0.
            double ret = 0;

            switch (unit)
            {
                case TemperatureUnit.Celsius:
                    ret = value;
                    break;

                case TemperatureUnit.Kelvin:
                    // Example: 300 K gives 26.85 °C.
                    ret = value - 273.15;
                    break;

                case TemperatureUnit.Fahrenheit:
                    // The subtraction is done in double before scaling, so no integer truncation
                    // occurs; for example, 212 °F gives 100 °C.
                    ret = (value - 32) * 5 / 9;
                    break;
            }

            return ret;
        }

        /// <summary>
        /// get dimension in millimeter
        /// </summary>
        /// <param name="value">value to consider</param>
        /// <param name="unit">unit of value</param>
        /// <returns>value in millimeter</returns>
        public static double GetDiminMillimeter(double value, DimensionUnit unit)
        {
            // Any unit value not handled below yields 0.
            double ret = 0;

            switch (unit)
            {
                case DimensionUnit.Meter:
                    ret = value * 1000;
                    break;

                case DimensionUnit.Millimeter:
                    // Millimetres pass through unchanged.
                    ret = value;
                    break;
            }

            return ret;
        }

        /// <summary>
        /// get weight in kg
        /// </summary>
        /// <param name="value">value to consider</param>
        /// <param name="unit">unit of value</param>
        /// <returns>value in kg</returns>
        public static double GetWeightInKg(double value, WeightUnit unit)
        {
            double ret = 0;

            switch (unit)
            {
                case WeightUnit.Kilogram:
                    ret = value;
                    break;

                case WeightUnit.Gram:
                    // Example: 2500 g gives 2.5 kg.
                    ret = value / 1000;
                    break;
            }

            return ret;
        }

        /// <summary>
        /// get timing in millisecond
        /// </summary>
        /// <param name="value">value to consider</param>
        /// <param name="unit">unit of value</param>
        /// <returns>value in millisecond</returns>
        public static double GetTimeInMS(double value, TimingUnit unit)
        {
            // Any unit value not handled below yields 0.
            double ret = 0;

            switch (unit)
            {
                case TimingUnit.Second:
                    // Example: 1.5 s gives 1500 ms.
                    ret = value * 1000;
                    break;

                case TimingUnit.Millisecond:
                    ret = value;
                    break;

                case TimingUnit.Microsecond:
                    // Example: 250 µs gives 0.25 ms.
                    ret = value / 1000;
                    break;
            }

            return ret;
        }
    }
}
