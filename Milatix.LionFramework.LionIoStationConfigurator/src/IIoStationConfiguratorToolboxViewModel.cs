using System.Collections.ObjectModel;
using Milatix.LionFramework.Data.Model;

namespace Milatix.LionFramework.LionIoStationConfigurator
{
    /// <summary>
    /// Contract of the toolbox that lists the catalogue devices of one file.
    /// </summary>
    public interface IIoStationConfiguratorToolboxViewModel
    {
        ObservableCollection<DeviceContainer<Device>> Modules { get; }

        bool CanClose { get; set; }

        bool CanFloat { get; set; }
    }
}
