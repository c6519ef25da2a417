using System.Collections.Generic;
using Milatix.LionFramework.Data.Model;

namespace Milatix.LionFramework.LionIoStationConfigurator
{
    /// <summary>
    /// One power supply group of a line, as IodbConstraintValidator builds it: the supply's
    /// position, the devices it feeds and their power consumption in W.
    /// </summary>
    public class CalculatingPowerConsumptionContainer
    {
        public double PowerConsumption { get; set; }

        /// <summary>Position of the supply in the line's device list (0 for the start supply).</summary>
        public int PowerSupplyIndex { get; set; }

        /// <summary>1-based number of the supply within its line.</summary>
        public int PowerSupplyNumberInLine { get; set; }

        /// <summary>1-based number of the supply within the whole station.</summary>
        public int PowerSupplyNumberInSystem { get; set; }

        public List<DeviceContainer<Device>> DevicesOnPowerSupply { get; set; } = new List<DeviceContainer<Device>>();

        /// <summary>False once a device fed by this supply carries an error.</summary>
        public bool IsPowerConsumptionValid { get; set; }
    }
}
