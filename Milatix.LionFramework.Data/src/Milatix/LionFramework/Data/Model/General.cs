/*
 * Mechanical and electrical data shared by every device kind. General groups the dimensions,
 * weight and power consumption, and each part is a small class whose values are written as XML
 * attributes.
 */
using System.Xml.Serialization;
using Milatix.LionFramework.Data.Enum;

namespace Milatix.LionFramework.Data.Model
{
    /// <summary>
    /// Mechanical and electrical data every device has.
    /// </summary>
    public class General
    {
        /// <summary>
        /// Creates all three parts, so a new device never has null parts. XmlSerializer runs this
        /// constructor before reading, so a part missing from the file keeps zero values instead of
        /// being null.
        /// </summary>
        public General()
        {
            Dimensions = new Dimensions();
            Weight = new Weight();
            PowerConsumption = new PowerConsumption();
        }

        public Dimensions Dimensions { get; set; }

        public Weight Weight { get; set; }

        public PowerConsumption PowerConsumption { get; set; }
    }

    public class Dimensions
    {
        [XmlAttribute]
        public double Height { get; set; }

        [XmlAttribute]
        public double Width { get; set; }

        [XmlAttribute]
        public double Depth { get; set; }

        /// <summary>
        /// Defaults to Millimeter, the member with value 0, when it is never set or the attribute
        /// is absent.
        /// </summary>
        [XmlAttribute]
        public DimensionUnit Unit { get; set; }
    }

    public class Weight
    {
        [XmlAttribute]
        public double Value { get; set; }

        /// <summary>
        /// Defaults to kg (value 0) when it is never set or absent from the XML.
        /// </summary>
        [XmlAttribute]
        public WeightUnit Unit { get; set; }
    }

    public class PowerConsumption
    {
        /// <summary> Maximum power in W. </summary>
        [XmlAttribute]
        public double MaxPower { get; set; }

        /// <summary> Maximum current drawn from the supply, in CurrentUnit. </summary>
        [XmlAttribute]
        public double MaxCurrent { get; set; }

        /// <summary>
        /// Defaults to A. MaxCurrent is read in this unit, so 500 with mA means 0.5 A.
        /// </summary>
        [XmlAttribute]
        public CurrentUnit CurrentUnit { get; set; }
    }
}
