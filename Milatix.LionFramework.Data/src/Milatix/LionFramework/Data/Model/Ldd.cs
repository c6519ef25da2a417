using System.Collections.Generic;
using System.Xml.Serialization;

namespace Milatix.LionFramework.Data.Model
{
    /// <summary>
    /// The LDD device catalogue: the root of a .ldd file.
    /// </summary>
    [XmlRoot("LDD")]
    public class Ldd
    {
        public Ldd()
        {
            Version = string.Empty;
            Devices = new List<Device>();
        }

        [XmlAttribute]
        public string Version { get; set; }

        /// <summary> The devices in catalogue order. </summary>
        [XmlArrayItem(typeof(IoDevice))]
        [XmlArrayItem(typeof(PowerSupplyDevice))]
        [XmlArrayItem(typeof(BusCouplerDevice))]
        [XmlArrayItem(typeof(LineCouplerDevice))]
        [XmlArrayItem(typeof(LogicControllerDevice))]
        public List<Device> Devices { get; set; }
    }
}
