using System;
using System.Collections.ObjectModel;
using Milatix.LionFramework.Data.Model;

namespace Milatix.LionFramework.LionIoStationConfigurator
{
    /// <summary>
    /// Contract of the device wizard dialog; the window closes itself on CloseWindow.
    /// </summary>
    public interface IDeviceWizardViewModel
    {
        event Action CloseWindow;

        bool Result { get; set; }

        bool IsNotExit { get; set; }

        BusCouplerDevice SelectedBusCoupler { get; set; }

        ObservableCollection<DeviceWizardEntry> DeviceEntries { get; set; }
    }
}
