using Milatix.LionFramework.Data.Model;
using Milatix.LionFramework.LionIoStationConfigurator;
using System.Collections.ObjectModel;

namespace Milatix.LionFramework.LionSafeCcuCalculator
{
    /// <summary>
    /// Provides an interface to the view model of the toolbox
    /// </summary>
    public interface ISafeCcuCalculatorToolboxViewModel
    {
        /// <summary>
        /// gets wether the toolbox can be closed
        /// </summary>
        bool CanClose { get; }
        /// <summary>
        /// gets wether the toolbox content can be Floated
        /// </summary>
        bool CanFloat { get;  }
        /// <summary>
        /// gets a collection of devicecontainer containing all available LionIo <see cref="Device"/>s
        /// </summary>
        ObservableCollection<DeviceContainer<Device>> Modules { get; }
    }
}
