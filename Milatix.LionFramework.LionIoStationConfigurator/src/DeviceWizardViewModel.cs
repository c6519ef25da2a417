/*
 * Backs the device wizard dialog, where the user picks a bus coupler from those the
 * ILddDataProvider lists and adds or removes DeviceWizardEntry rows. Any change to the row
 * collection, to a row's properties or to the chosen coupler reruns UpdateValid. UpdateValid sets
 * IsValid and, through it, makes CreateCommand re-query its availability. Create and Cancel record
 * Result and IsNotExit and then raise CloseWindow, so the window owner can close the dialog and
 * read the outcome.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using Milatix.LionFramework.Data.Model;
using Milatix.LionFramework.Data.Provider.Interface;
using Milatix.LionFramework.Infrastructure;

namespace Milatix.LionFramework.LionIoStationConfigurator
{
    public class DeviceWizardViewModel : BaseViewModel, IDeviceWizardViewModel
    {
        #region Private Variables

        /// <summary>
        /// Filled in the constructor with the catalogue's BusCouplerDevice entries.
        /// </summary>
        ObservableCollection<BusCouplerDevice> _busCouplers = new ObservableCollection<BusCouplerDevice>();
        
       

        private bool _isValid;
        private BusCouplerDevice _selectedBusCoupler;
        private ObservableCollection<DeviceWizardEntry> _deviceEntries;
        private bool _result;
        private bool _isNotExit = true;

        
        #endregion

        #region Shared Code

        public DeviceWizardViewModel()
        {

            // Assigned through the property so the CollectionChanged handler is attached before
            // any row is added.
            DeviceEntries = new ObservableCollection<DeviceWizardEntry>();


            // Create is enabled through OnCanCreate, which mirrors IsValid.
            CreateCommand = new RelayCommand(OnCreate, OnCanCreate);
            CancelCommand = new RelayCommand(OnCancel);
            DeleteSelectedCommand = new RelayCommand(OnDeleteRow);
            NewCommand = new RelayCommand(OnNewRow);

            var provider =
               ServiceLocator.Instance.Resolve<ILddDataProvider>();

            // Filled in place, keeping the same instance. If the catalogue holds no couplers, the
            // list stays empty and IsValid cannot become true.
            BusCouplers.Clear();
            foreach (BusCouplerDevice busCouplerDevice in provider.GetAllDevices().OfType<BusCouplerDevice>())
            {
                BusCouplers.Add(busCouplerDevice);
            }
        }

        #endregion

        #region Public Properties

        public event Action CloseWindow;

        
        /// <summary>
        /// Raising CanExecuteChanged here makes the Create command re-evaluate OnCanCreate each
        /// time validity flips.
        /// </summary>
        public bool IsValid
        {
            get { return _isValid; }
            set
            {
                if (value != _isValid)
                {
                    _isValid = value;
                    OnPropertyChanged("IsValid");

                    (CreateCommand as RelayCommand).RaiseCanExecuteChanged(new EventArgs());
                }
            }
        }


        public BusCouplerDevice SelectedBusCoupler
        {
            get { return _selectedBusCoupler; }
            set
            {
                if (value != _selectedBusCoupler)
                {
                    _selectedBusCoupler = value;
                    OnPropertyChanged("SelectedBusCoupler");

                    UpdateValid();
                }
            }
        }

        public ObservableCollection<BusCouplerDevice> BusCouplers
        {
            get { return _busCouplers; }
            set
            {
                if (value != _busCouplers)
                {
                    _busCouplers = value;
                    OnPropertyChanged("BusCouplers");
                }
            }
        }


        public ObservableCollection<DeviceWizardEntry> DeviceEntries
        {
            get { return _deviceEntries; }
            set
            {
                if (value != _deviceEntries)
                {
                    _deviceEntries = value;
                    OnPropertyChanged("DeviceEntries");

                    // Only the collection event is hooked here. Rows already in an assigned
                    // collection get their PropertyChanged handler at the next collection change.
                    if (_deviceEntries != null)
                        _deviceEntries.CollectionChanged += _deviceEntries_CollectionChanged;
                    
                }
            }
        }

   

        public bool Result
        {
            get { return _result; }
            set
            {
                if (value != _result)
                {
                    _result = value;
                    OnPropertyChanged("Result");
                }
            }
        }

        public bool IsNotExit
        {
            get { return _isNotExit; }
            set
            {
                if (value != _isNotExit)
                {
                    _isNotExit = value;
                    OnPropertyChanged("IsNotExit");
                }
            }
        }

        public ICommand CreateCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand NewCommand { get; set; }
        public ICommand DeleteSelectedCommand { get; set; }

        #endregion

        #region Event Handling

        private bool OnCanCreate(object obj)
        {
            return IsValid;
        }

        /// <summary>
        /// Result and IsNotExit are set before CloseWindow fires, so its handler sees the final
        /// values: Create gives true/true and Cancel gives false/false.
        /// </summary>
        private void OnCreate(object obj)
        {
            Result = true;
            IsNotExit = true;

            if (CloseWindow != null)
                CloseWindow();
        }

        private void OnCancel(object obj)
        {
            Result = false;
            IsNotExit = false;


            if (CloseWindow != null)
                CloseWindow();
        }


        /// <summary>
        /// The command parameter must be the row itself; any other object becomes null, and Remove
        /// then finds nothing.
        /// </summary>
        private void OnDeleteRow(object obj)
        {
            DeviceEntries.Remove(obj as DeviceWizardEntry);
        }

        /// <summary>
        /// Each new row resolves its own data provider in its constructor.
        /// </summary>
        private void OnNewRow(object obj)
        {
            DeviceEntries.Add(new DeviceWizardEntry());
        }
        #endregion

        #region Validation

        /// <summary>
        /// Removing the handler before adding it leaves each row with exactly one handler however
        /// often this runs, since removing an absent handler does nothing.
        /// </summary>
        private void _deviceEntries_CollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (DeviceWizardEntry entry in _deviceEntries)
            {
                entry.PropertyChanged -= entry_PropertyChanged;
                entry.PropertyChanged += entry_PropertyChanged;
            }

            UpdateValid();
        }

        private void entry_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            UpdateValid();
        }

        /// <summary>
        /// Example: with a coupler chosen and two rows, one lacking a range, q becomes that row and
        /// IsValid is false. Channels is not checked.
        /// </summary>
        private void UpdateValid()
        {
            var q = _deviceEntries.FirstOrDefault(d =>
            {
                if (d.SelectedCategory == null || d.SelectedRange == null || d.SelectedSiLevel == null ||
                    d.SelectedType == null)
                    return true;

                return false;
            });



            IsValid = (SelectedBusCoupler != null) && (_deviceEntries.Count > 0) && (q == null);

            Trace.WriteLine("Valid Check " + IsValid);

        }

        #endregion
    }
}
