using System.Xml.Serialization;
using Milatix.LionFramework.Data.Enum;

namespace Milatix.LionFramework.Data.Model
{
    /// <summary>
    /// The bus coupler that heads the first line of a station.
    /// </summary>
    public class BusCouplerDevice : Device
    {
        public BusCouplerDevice()
        {
            BusCoupler = new BusCoupler();
        }

        public BusCoupler BusCoupler { get; set; }
    }

    public class BusCoupler
    {
        public BusCoupler()
        {
            BCTiming = new BCTiming();
        }

        public BCTiming BCTiming { get; set; }
    }

    /// <summary>
    /// Cycle times of the coupler's application parts AP1 and AP2. AP2 takes the constant time
    /// when it is above zero, otherwise a time from the variable factor.
    /// </summary>
    public class BCTiming
    {
        [XmlAttribute]
        public double CycleTimeAP1 { get; set; }

        [XmlAttribute]
        public double CycleTimeAP2Constant { get; set; }

        [XmlAttribute]
        public double CycleTimeAP2VariableFactor { get; set; }

        [XmlAttribute]
        public TimingUnit Unit { get; set; }
    }
}
