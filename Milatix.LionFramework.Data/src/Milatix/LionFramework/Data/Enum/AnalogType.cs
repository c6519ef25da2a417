using System.Xml.Serialization;

namespace Milatix.LionFramework.Data.Enum
{
    /// <summary>
    /// Signal range of an analog module. The aliases share the value of the first name; in XML
    /// the ranges are written as "U", "I", "PT100", "PT1000" and "NotAvailable".
    /// </summary>
    public enum AnalogType
    {
        NotAvailable = 0,
        [XmlIgnore]
        Unknown = NotAvailable,

        /// <summary> Voltage range. </summary>
        [XmlEnum("U")]
        RangeU = 1,
        [XmlIgnore]
        VoltageAnalog = RangeU,

        /// <summary> Current range. </summary>
        [XmlEnum("I")]
        RangeI = 2,
        [XmlIgnore]
        CurrentAnalog = RangeI,

        PT100 = 3,
        PT1000 = 4,
    }
}
