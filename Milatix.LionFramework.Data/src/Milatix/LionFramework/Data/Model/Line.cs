using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Milatix.LionFramework.Data.Model
{
    /// <summary>
    /// One line of an IO station: start supply, start coupler, the devices, end coupler.
    /// </summary>
    public class Line
    {
        public Line()
        {
            Devices = new ObservableCollection<Device>();
        }

        public PowerSupplyDevice StartPowerSupply { get; set; }

        /// <summary> A bus coupler or logic controller in the first line, a line coupler after. </summary>
        public Device StartCoupler { get; set; }

        [XmlArrayItem(typeof(IoDevice))]
        [XmlArrayItem(typeof(PowerSupplyDevice))]
        [XmlArrayItem(typeof(BusCouplerDevice))]
        [XmlArrayItem(typeof(LineCouplerDevice))]
        [XmlArrayItem(typeof(LogicControllerDevice))]
        [XmlArrayItem(typeof(Device))]
        public ObservableCollection<Device> Devices { get; set; }

        public LineCouplerDevice EndCoupler { get; set; }
    }
}
