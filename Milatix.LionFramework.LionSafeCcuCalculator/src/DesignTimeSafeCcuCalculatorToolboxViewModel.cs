using Milatix.LionFramework.Data.Model;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionIoStationConfigurator;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;

namespace Milatix.LionFramework.LionSafeCcuCalculator
{
    /// <summary>
    /// Interaction logic for the the designtime viewmodel of the safe ccu calculator module toolbox
    /// </summary>
    public class DesignTimeSafeCcuCalculatorToolboxViewModel: BaseViewModel, ISafeCcuCalculatorToolboxViewModel
    {
        #region Private Members
        /// <summary>
        /// Stays empty here because no data provider is resolved, so the designer shows an empty
        /// toolbox.
        /// </summary>
        private ObservableCollection<DeviceContainer<Device>> _modules = new ObservableCollection<DeviceContainer<Device>>();
        private bool _canClose;
        private bool _canFloat;
        /// <summary>
        /// Same ordering rule as the runtime model: View is usable only once Source is set in the
        /// constructor.
        /// </summary>
        private CollectionViewSource _moduleViewSource = new CollectionViewSource();
        #endregion Private Members

        #region Constructor
        /// <summary>
        /// The constructor of the class DesignTimeSafeCcuCalculatorToolboxViewModel      
        /// </summary>
        public DesignTimeSafeCcuCalculatorToolboxViewModel()
        {
            // assign the list to the viewsource
            ModuleViewSource.Source = Modules;
            // group the viewsource by categories
            ModuleViewSource.View.GroupDescriptions.Add(new PropertyGroupDescription("Category"));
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
                // Reference comparison, so reassigning the same collection raises nothing.
                if (value != _modules)
                {
                    _modules = value;
                    // Must match the property name for design-time bindings to refresh.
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
                // Unchanged values raise no notification.
                if (value != _canClose)
                {
                    _canClose = value;
                    // Keep this string equal to the property name.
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
                // Unchanged values raise no notification.
                if (value != _canFloat)
                {
                    _canFloat = value;
                    // Keep this string equal to the property name.
                    OnPropertyChanged("CanFloat");
                }
            }
        }
        #endregion public Properties 
    }
}
