using System.Collections.ObjectModel;
using Milatix.LionFramework.Data.Enum;

namespace Milatix.LionFramework.LionIoStationConfigurator
{
    public class DesignTimeDeviceWizardEntry : DeviceWizardEntry
    {
        public new string SelectedCategory { get; set; }

        public new SiLevel SelectedSiLevel { get; set; }

        public new string SelectedRange { get; set; }

        public new string SelectedType { get; set; }

        public new ObservableCollection<string> Categories { get; set; }
        public new ObservableCollection<string> Ranges { get; set; }

        public new ObservableCollection<string> Types { get; set; }

        public new ObservableCollection<SiLevel> SiLevels { get; set; }

        public new int Channels { get; set; }

        /// <summary>
        /// Passing true makes the base skip resolving the data provider. The base's own SiLevels
        /// still receives SIL0 and SIL2, while the SiLevels declared here starts empty.
        /// </summary>
        public DesignTimeDeviceWizardEntry():base(true)
        {
            Categories = new ObservableCollection<string>();
            Ranges = new ObservableCollection<string>();
            Types = new ObservableCollection<string>();
            SiLevels = new ObservableCollection<SiLevel>();
        }
    }
}
