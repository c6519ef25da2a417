using System.Collections.Generic;
using System.Xml.Serialization;
using Milatix.LionFramework.Data.Enum;

namespace Milatix.LionFramework.Data.Model
{
    /// <summary>
    /// A power supply module; it feeds the devices after it in its line.
    /// </summary>
    public class PowerSupplyDevice : Device
    {
        public PowerSupplyDevice()
        {
            PowerSupply = new PowerSupply();
        }

        public PowerSupply PowerSupply { get; set; }
    }

    public class PowerSupply
    {
        public PowerSupply()
        {
            Voltage = new List<Voltage>();
        }

        /// <summary> The supply's outputs. </summary>
        [XmlElement("Voltage")]
        public List<Voltage> Voltage { get; set; }
    }

    public class Voltage
    {
        /// <summary> Current the output can deliver, in CurrentUnit. </summary>
        [XmlAttribute]
        public double MaxCurrentValue { get; set; }

        [XmlAttribute]
        public CurrentUnit CurrentUnit { get; set; }
    }
}
