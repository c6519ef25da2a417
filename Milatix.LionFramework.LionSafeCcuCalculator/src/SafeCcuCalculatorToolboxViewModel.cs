using Milatix.LionFramework.Data.Model;
using Milatix.LionFramework.Data.Provider.Interface;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionIoStationConfigurator;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;

namespace Milatix.LionFramework.LionSafeCcuCalculator
{
    /// <summary>
    /// Interaction logic for the the viewmodel of the safe ccu calculator module toolbox
    /// </summary>
    public class SafeCcuCalculatorToolboxViewModel: BaseViewModel, ISafeCcuCalculatorToolboxViewModel      
    {
        #region Private Members
        /// <summary>
        /// Filled once by the constructor; the setter is private, so the view source keeps pointing
        /// at this same instance for the life of the object.
        /// </summary>
        private ObservableCollection<DeviceContainer<Device>> _modules = new ObservableCollection<DeviceContainer<Device>>();
        private bool _canClose;
        private bool _canFloat;
        /// <summary>
        /// Owned here and exposed read-only; its View only exists after Source is assigned, so
        /// grouping has to be added after that.
        /// </summary>
        private CollectionViewSource _moduleViewSource = new CollectionViewSource();
        #endregion Private Members

        #region Constructor
        /// <summary>
        /// The constructor of the class SafeCcuCalculatorToolboxViewModel      
        /// </summary>
        public SafeCcuCalculatorToolboxViewModel()
        {
            // Get the Data Access Layer
            ILddDataProvider dal = ServiceLocator.Instance.Resolve<ILddDataProvider>();
            // unfortunately these lists are no collections of DeviceContainers, we need to generate one first
            dal.GetAllDevices().Where(d => !(d is BusCouplerDevice)).ToList().ForEach(i => Modules.Add(new DeviceContainer<Device>(i)));

            // assign the list to the viewsource
            ModuleViewSource.Source = Modules;
            // group the viewsource by categories
            ModuleViewSource.View.GroupDescriptions.Add(new PropertyGroupDescription("Device.Category"));
        }
        #endregion Constructor

        #region public Properties 
        /// <summary>
        /// gets or sets a collection of devicecontainer containing all available LionIo <see cref="Device"/>s
        /// </summary>
        public ObservableCollection<DeviceContainer<Device>> Modules
        {
            get { return _modules; }
            private set
            {
                // Reference comparison: assigning the same collection raises no change
                // notification.
                if (value != _modules)
                {
                    _modules = value;
                    // The name must match the property exactly, or bindings to Modules will not
                    // refresh.
                    OnPropertyChanged("Modules");
                }
            }
        }
        /// <summary>
        /// gets the module viewsource with the grouping
        /// </summary>
        public CollectionViewSource ModuleViewSource => _moduleViewSource;
        /// <summary>
        /// gets or sets wether the toolbox can be closed
        /// </summary>
        public bool CanClose
        {
            get { return _canClose; }
            set
            {
                // Only a real change raises the notification, so setting the same value twice does
                // not re-trigger bindings.
                if (value != _canClose)
                {
                    _canClose = value;
                    // The string must stay in step with the property name if the property is
                    // renamed.
                    OnPropertyChanged("CanClose");
                }
            }
        }
        /// <summary>
        /// gets or sets wether the toolbox content can be Floated
        /// </summary>
        public bool CanFloat
        {
            get { return _canFloat; }
            set
            {
                if (value != _canFloat)
                {
                    _canFloat = value;
                    // As with CanClose, a renamed property needs this string changed too.
                    OnPropertyChanged("CanFloat");
                }
            }
        }
        #endregion public Properties 
    }
}
