/*
 * Supplies the toolbox tree with every device from the device data provider except logic
 * controllers, each wrapped in a DeviceContainer. The devices are exposed through a
 * CollectionViewSource grouped by the wrapped device's category. The list is filled once in the
 * constructor; only then is the view source pointed at it and the grouping added, so the grouping
 * applies to the view over the filled list. CanClose and CanFloat are plain notifying flags.
 */
using Milatix.LionFramework.Data.Provider.Interface;
using Milatix.LionFramework.Data.Model;
using Milatix.LionFramework.Infrastructure;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;

namespace Milatix.LionFramework.LionIoStationConfigurator
{
    public class IoStationConfiguratorToolboxViewModel : BaseViewModel, IIoStationConfiguratorToolboxViewModel
    {
        /// <summary>
        /// This instance becomes the view source's Source in the constructor, so replacing it
        /// through the setter would leave the grouped view on the old list.
        /// </summary>
        private ObservableCollection<DeviceContainer<Milatix.LionFramework.Data.Model.Device>> _modules = new ObservableCollection<DeviceContainer<Milatix.LionFramework.Data.Model.Device>>();

        /// <summary>
        /// Get the instance of the master data represented by tool box tree
        /// </summary>
        public ObservableCollection<DeviceContainer<Milatix.LionFramework.Data.Model.Device>> Modules
        {
            get { return _modules; }
            private set
            {
                if (value != _modules)
                {
                    _modules = value;
                    OnPropertyChanged("Modules");
                }
            }
        }

        private CollectionViewSource _moduleViewSource = new CollectionViewSource();
        public CollectionViewSource ModuleViewSource
        {
            get { return _moduleViewSource; }
        }

        public IoStationConfiguratorToolboxViewModel()
        {
               // Resolves the provider from the service locator, so ILddDataProvider must already
               // be registered when this view model is built. ToList materializes the filtered
               // query before each device is wrapped and added to Modules one at a time.
               ServiceLocator.
               Instance.
               Resolve<ILddDataProvider>().
               GetAllDevices().
               Where(d => !(d is LogicControllerDevice)).
               ToList().
               ForEach((i) => { Modules.Add(new DeviceContainer<Device>(i)); });

            // wraps 'Modules' collection
            ModuleViewSource.Source = Modules;

            // groups the datacollcetion by their Functional Categories
            ModuleViewSource.View.GroupDescriptions.Add(new PropertyGroupDescription("Device.Category"));
        }

        private bool _canClose;
        public bool CanClose
        {
            get { return _canClose; }
            set
            {
                if (value != _canClose)
                {
                    _canClose = value;
                    OnPropertyChanged("CanClose");
                }
            }
        }

        private bool _canFloat;
        public bool CanFloat
        {
            get { return _canFloat; }
            set
            {
                if (value != _canFloat)
                {
                    _canFloat = value;
                    OnPropertyChanged("CanFloat");
                }
            }
        }
    }
}
