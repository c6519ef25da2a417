using System.Xml.Serialization;

namespace Milatix.LionFramework.Data.Enum
{
    // The units are spelled short (A, mA, …) and long (Ampere, Milliampere, …) in the modules. The
    // long names are aliases of the short ones; XML uses the short names only.

    public enum CurrentUnit
    {
        A = 0,
        [XmlIgnore]
        Ampere = A,
        mA = 1,
        [XmlIgnore]
        Milliampere = mA,
    }

    public enum VoltageUnit
    {
        V = 0,
        [XmlIgnore]
        Volt = V,
        mV = 1,
        [XmlIgnore]
        Millivolt = mV,
    }

    public enum PowerUnit
    {
        W = 0,
        [XmlIgnore]
        Watt = W,
        mW = 1,
        [XmlIgnore]
        Milliwatt = mW,
    }

    public enum WeightUnit
    {
        kg = 0,
        [XmlIgnore]
        Kg = kg,
        [XmlIgnore]
        Kilogram = kg,
        g = 1,
        [XmlIgnore]
        Gram = g,
    }

    public enum TimingUnit
    {
        s = 0,
        [XmlIgnore]
        Second = s,
        ms = 1,
        [XmlIgnore]
        Millisecond = ms,
        us = 2,
        [XmlIgnore]
        Microsecond = us,
    }

    public enum TemperatureUnit
    {
        Celsius,
        Kelvin,
        Fahrenheit,
    }

    public enum DimensionUnit
    {
        Millimeter,
        Meter,
    }
}
