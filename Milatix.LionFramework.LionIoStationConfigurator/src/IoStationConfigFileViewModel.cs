using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Diagnostics;

using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;

using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.Data.Model;
using Milatix.LionFramework.Data.Enum;
using Milatix.LionFramework.Data.Provider.Interface;
using Milatix.LionFramework.Infrastructure.Logging;

namespace Milatix.LionFramework.LionIoStationConfigurator
{
    /// <summary>
    /// Implementing IRegionMemberLifetime lets Prism regions read KeepAlive when this tab's view is
    /// deactivated; while it is true the view and its state stay in the region.
    /// </summary>
    public class IoStationConfigFileViewModel : TabViewModel, IIoStationConfigFileViewModel, IRegionMemberLifetime
    {
        /// <summary>
        /// One wizard window is created with the view model and reused by every OnShowWizard call,
        /// so its view model keeps its entries between runs; a run only builds devices while Result
        /// and IsNotExit are both true.
        /// </summary>
        private DeviceWizardWindow deviceWizard = new DeviceWizardWindow();

        /// <summary>
        /// Backs IsDeviceSelected, which is one of the two conditions OnCanDeleteSelectedItem
        /// checks for DeleteSelectedCommand.
        /// </summary>
        private bool isDeviceSelected;

        /// <summary>
        /// Number that names an unsaved file, giving headers and suggested names such as NewFileTag
        /// + " 3" and NewFileTag + " 3" + FileExtension; it stays 0 unless something sets
        /// NewFileId.
        /// </summary>
        private int _newFileId;
        /// <summary>
        /// Identity of this file on the event aggregator: close, save and module command handlers
        /// compare the event's Guid with it and ignore events for other files.
        /// </summary>
        private Guid _guid;
        private bool isSelected;

        #region regionminberlifetime

        /// <summary>
        /// Both start true; setting IsActive to false also sets KeepAlive to false, and CloseFile
        /// only removes views while IsActive is still true, so a second CloseFile call skips that
        /// part.
        /// </summary>
        private bool _isActive = true;
        private bool _keepAlive = true;

        #endregion

        private bool _canClose = true;
        private bool _canFloat = true;

        #region zoomfactor

        /// <summary>
        /// ZoomFactor is only stepped by 0.5 inside [ZoomMin, ZoomMax] by the zoom commands, so
        /// from 1 the reachable values are 0.5, 1, 1.5 … 4.
        /// </summary>
        private float _zoomFactor = 1f;
        private float _zoomMin = 0.5f;
        private float _zoomMax = 4f;

        #endregion

        /// <summary>
        /// These three are replaced by every ValidateContent run and are handed to the PDF report
        /// generator as they stand when a report is created.
        /// </summary>
        private ObservableCollection<LineInfo> _lineInfos = new ObservableCollection<LineInfo>();
        private double _systemWeight;
        private double _systemPowerConsumption;


        /// <summary>
        /// An empty name marks a file that was never saved; IsNewFile and UpdateHeader read its
        /// Length, so both depend on it never being null.
        /// </summary>
        private string _filename = string.Empty;
        /// <summary>
        /// The only reference to the station content; the Iodb setter subscribes the header update
        /// to it, and Cleanup sets it to null.
        /// </summary>
        private IodbContainer _iodb;
        /// <summary>The reports opened for this file, each in its own window; they close with the file.</summary>
        private readonly List<IReportViewModel> _reports = new List<IReportViewModel>();

        #region validation

        /// <summary>
        /// Bindable list of validation codes, exposed through Errors and starting empty.
        /// </summary>
        ObservableCollection<ValidationErrors.ErrorCodes> _errors = new ObservableCollection<ValidationErrors.ErrorCodes>();

        #endregion

        #region constructor
        /// <summary>
        /// Subscriptions are made first, so this instance receives file events from the moment it
        /// exists; Cleanup later removes the close and save subscriptions, while the module command
        /// and delete subscriptions stay registered.
        /// </summary>
        public IoStationConfigFileViewModel()
        {
            #region commands

            // Every open file instance subscribes to the same events, which is why the handlers
            // filter by Guid or by IsSelected.
            EventAggregator.GetEvent<CloseSelectedFileEvent>().Subscribe(OnCloseSelectedFile);
            EventAggregator.GetEvent<CloseAllFilesEvent>().Subscribe(OnCloseAllFiles);
            EventAggregator.GetEvent<ModuleCommandEvent>().Subscribe(OnModuleCommand);

            EventAggregator.GetEvent<DeletePressedEvent>().Subscribe(OnDeletePressed);

            #endregion

            // A new Guid per instance gives two tabs showing the same file separate identities in
            // all events.
            Guid = Guid.NewGuid();

            ZoomInCommand = new RelayCommand(OnZoomInCommand);
            ZoomOutCommand = new RelayCommand(OnZoomOutCommand);
            CloseCommand = new RelayCommand(OnCloseCommand);

            // The second delegate is the CanExecute test: deletion needs an Iodb and a selected
            // device.
            DeleteSelectedCommand = new RelayCommand(OnDeleteSelectedItem, OnCanDeleteSelectedItem);
            DeleteAllCommand = new RelayCommand(OnDeleteAllItems);

            WizardCommand = new RelayCommand(OnShowWizard);

            InfoCommand = new RelayCommand(OnInfo);

            EventAggregator.GetEvent<SaveSelectedFileEvent>().Subscribe(OnSaveSelectedFile);
            EventAggregator.GetEvent<SaveSelectedFileAsEvent>().Subscribe(OnSaveSelectedFileAs);

            #region dataprovider

            // Resolved once; OpenFile loads through it and SaveFile writes through it.
            IodbDataProvider = ServiceLocator.Instance.Resolve<IIodbDataProvider>();

            #endregion      

            // At this point the field still has its default value, so the dirty-change
            // subscription is in practice made by the Iodb setter when content is assigned.
            if (_iodb != null)
            {
                _iodb.IsDirtyChanged += _iodb_IsDirtyChanged;
            }
        }

        /// <summary>
        /// Runs when the object is collected: it traces the Guid and calls Cleanup, which
        /// unsubscribes the close and save handlers and sets Iodb to null.
        /// </summary>
        ~IoStationConfigFileViewModel()
        {
            Trace.WriteLine(">>>>>>IODB ViewModel terminated Guid" + Guid.ToString() + "");
            Cleanup();
        }

        #endregion

        #region properties

        #region commands

        public ICommand ZoomInCommand { get; set; }
        public ICommand ZoomOutCommand { get; set; }
        public ICommand CloseCommand { get; set; }
        public ICommand DeleteSelectedCommand { get; set; }
        public ICommand DeleteAllCommand { get; set; }
        public ICommand WizardCommand { get; set; }
        public ICommand InfoCommand { get; set; }

        #endregion

        #region items

        /// <summary>
        /// A change raises CanExecuteChanged on DeleteSelectedCommand so bound delete buttons
        /// re-check OnCanDeleteSelectedItem; setting the same value again does nothing.
        /// </summary>
        public bool IsDeviceSelected
        {
            get { return isDeviceSelected; }
            set
            {
                if (value != isDeviceSelected)
                {
                    isDeviceSelected = value;
                    OnPropertyChanged("IsDeviceSelected");
                    ((RelayCommand<object>)DeleteSelectedCommand).RaiseCanExecuteChanged(new EventArgs());
                }
            }
        }

        #endregion items

        #region RegionManager

        /// <summary>
        /// Region manager that holds this file's report region; CloseFile looks up
        /// IodbRegionNames.IodbReport in it, so it has to be set before a close.
        /// </summary>
        public IRegionManager SubRegionManager { get; set; }

        #endregion RegionManager

        #region io station configurator toolbox

        /// <summary>
        /// May stay null: CalculateDeviceCount skips the toolbox counters then. ToolboxView is the
        /// object put into the "Toolbox" region when this tab is selected.
        /// </summary>
        public IIoStationConfiguratorToolboxViewModel ToolboxViewModel { get; set; }

        public object ToolboxView { get; set; }


        #endregion io station configurator toolbox

        #region regionminberlifetime

        /// <summary>
        /// Deactivating also turns KeepAlive off, so the region may drop the view once it is no
        /// longer active.
        /// </summary>
        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                if (value != _isActive)
                {
                    _isActive = value;

                    // KeepAlive so the user's centered scroll position, 
                    // zoom, etc. isn't lost when they switch tabs
                    KeepAlive = value;
                    OnPropertyChanged("IsActive");
                }
            }
        }

        /// <summary>
        /// The getter traces each read; the setter stores, traces and notifies on every set, even
        /// with an unchanged value, under the name "VM KeepAlive".
        /// </summary>
        public bool KeepAlive
        {
            get
            {
                Trace.WriteLine("Get IODB VM KeepAlive " + _keepAlive.ToString());
                return _keepAlive;
            }
            set
            {
                _keepAlive = value;
                Trace.WriteLine("Set IODB VM KeepAlive " + _keepAlive.ToString());
                OnPropertyChanged("VM KeepAlive");
            }
        }

        #endregion

        #region dataprovider

        /// <summary>
        /// Store for IODB files, resolved in the constructor; Get loads an entity by name and
        /// AddOrUpdate writes one and reports success as a bool.
        /// </summary>
        private IIodbDataProvider IodbDataProvider { get; set; }

        #endregion

        #region misc properties
        /// <summary>
        /// Only feeds the "new file" names in the header, the menu event and the save requests.
        /// </summary>
        public int NewFileId
        {
            get { return _newFileId; }
            set
            {
                if (value != _newFileId)
                {
                    _newFileId = value;
                    OnPropertyChanged("NewFileId");
                }
            }
        }

        /// <summary>
        /// Bindable tab flags, both true at start, notifying only on a real change.
        /// </summary>
        public bool CanClose {
            get { return _canClose; }
            set {
                if (value != _canClose) {
                    _canClose = value;
                    OnPropertyChanged("CanClose");
                }
            }
        }

        public bool CanFloat {
            get { return _canFloat; }
            set {
                if (value != _canFloat) {
                    _canFloat = value;
                    OnPropertyChanged("CanFloat");
                }
            }
        }

        /// <summary>
        /// True while _filename is empty; a file made by the wizard or by OpenFile without a name
        /// stays new until SaveFile succeeds and sets Filename.
        /// </summary>
        public bool IsNewFile {
            get {
                return (_filename.Length == 0);
            }
        }

        /// <summary>
        /// Set once in the constructor; the setter only notifies when the value actually differs.
        /// </summary>
        public Guid Guid
        {
            get
            {
                return _guid;
            }
            set
            {
                if (value != _guid)
                {
                    _guid = value;
                    OnPropertyChanged("Guid");
                }
            }
        }

        /// <summary>
        /// Besides storing the flag, every set to true republishes this file's name, dirty state
        /// and save settings so the main menu matches this tab, and puts ToolboxView into the
        /// "Toolbox" region; it reads Iodb.IsDirty, so Iodb must already be set.
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (value != isSelected)
                {
                    isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
                Trace.WriteLine("IODB IsSelected >>>> " + isSelected.ToString());

                #region menu

                // The republish and toolbox step run even when the value did not change, so
                // re-selecting an already selected tab refreshes the menu as well.
                if (isSelected)
                {
                    // navigate here to make the menu correct ...
                    EventAggregator.GetEvent<SelectedFilenameChangedEvent>().Publish(
                        new SelectedFilenameChangedEvent()
                        {
                            Filename = IsNewFile ? (ModuleDefinitions.NewFileTag + " " + NewFileId.ToString()) : Filename,
                            IsDirty = Iodb.IsDirty,
                            Guid = Guid,
                            SaveFileFilter = ModuleDefinitions.FileFilter,
                            ModuleID = ModuleDefinitions.ModuleId,
                            SuggestedName = IsNewFile ? (ModuleDefinitions.NewFileTag + " " + NewFileId.ToString() + ModuleDefinitions.FileExtension) : Filename
                        });

                    // The application-wide region manager, not SubRegionManager, owns the
                    // "Toolbox" region.
                    IRegionManager regionManager = ServiceLocator.Instance.Resolve<IRegionManager>();

                    try
                    {
                        // Adding happens only the first time; afterwards the existing view is
                        // activated. A failure here, for example a missing "Toolbox" region, is
                        // only traced and the selection still stands.
                        if (!regionManager.Regions["Toolbox"].Views.Contains(ToolboxView))
                        {
                            regionManager.Regions["Toolbox"].Add(ToolboxView);
                        }
                        else
                        {
                            regionManager.Regions["Toolbox"].Activate(ToolboxView);
                        }
                    }
                    catch (Exception)
                    {
                        Trace.WriteLine("Toolbox Navigation failed");
                    }

                    Trace.WriteLine("RequestNavigate NavigationView T" + Guid.ToString());

                }

                #endregion

            }
        }
        #endregion

        #region zoom
        /// <summary>
        /// The setter does not clamp; OnZoomInCommand and OnZoomOutCommand keep the value within
        /// ZoomMin and ZoomMax.
        /// </summary>
        public float ZoomFactor
        {
            get { return _zoomFactor; }
            set
            {
                if (value != _zoomFactor)
                {
                    _zoomFactor = value;
                    OnPropertyChanged("ZoomFactor");
                }
            }
        }

        public float ZoomMin
        {
            get { return _zoomMin; }
            set
            {
                if (value != _zoomMin)
                {
                    _zoomMin = value;
                    OnPropertyChanged("ZoomMin");
                }
            }
        }

        public float ZoomMax
        {
            get { return _zoomMax; }
            set
            {
                if (value != _zoomMax)
                {
                    _zoomMax = value;
                    OnPropertyChanged("ZoomMax");
                }
            }
        }
        #endregion

        #region weight / power consumption

        /// <summary>
        /// Weight total computed by IodbConstraintValidator and rounded to two decimals in
        /// ValidateContent, for example 3.14159 becomes 3.14.
        /// </summary>
        public double SystemWeight
        {
            get { return _systemWeight; }
            set
            {
                if (value != _systemWeight)
                {
                    _systemWeight = value;
                    OnPropertyChanged("SystemWeight");
                }
            }
        }

        /// <summary>
        /// Counts every container in DeviceList, whatever its device type; with no Iodb the answer
        /// is 0. ValidateContent raises its change notification, because the value has no backing
        /// field.
        /// </summary>
        public int TotalDeviceCount
        {
            get
            {
                if (Iodb == null)
                {
                    return 0;
                }

                return Iodb.DeviceList.Count;
            }
        }

        /// <summary>
        /// Counts only containers whose Device is an IoDevice, so for the same content it is at
        /// most TotalDeviceCount.
        /// </summary>
        public int IoDeviceCount
        {
            get
            {
                if (Iodb == null)
                {
                    return 0;
                }

                return Iodb.DeviceList.Where(d => d.Device is IoDevice).Count();
            }
        }

        /// <summary>
        /// ValidateContent assigns a new collection on each run; the reference comparison then
        /// always notifies, so bindings switch to the fresh list.
        /// </summary>
        public ObservableCollection<LineInfo> LineInfos
        {
            get { return _lineInfos; }
            set
            {
                if (value != _lineInfos)
                {
                    _lineInfos = value;
                    OnPropertyChanged("LineInfos");
                }
            }
        }

        /// <summary>
        /// Power consumption total from IodbConstraintValidator, rounded to two decimals like
        /// SystemWeight.
        /// </summary>
        public double SystemPowerConsumption
        {
            get { return _systemPowerConsumption; }
            set
            {
                if (value != _systemPowerConsumption)
                {
                    _systemPowerConsumption = value;
                    OnPropertyChanged("SystemPowerConsumption");
                }
            }
        }

        #endregion

        #region io station configurator

        /// <summary>
        /// Notifies on every set without comparing, and does not refresh Header; OpenFile calls
        /// UpdateHeader after loading.
        /// </summary>
        public string Filename
        {
            get { return _filename; }
            set
            {
                _filename = value;
                OnPropertyChanged("Filename");
            }
        }

        /// <summary>
        /// Each new non-null container gets the IsDirtyChanged subscription, so every change of the
        /// dirty state rewrites the header; Cleanup's null assignment only raises the notification.
        /// </summary>
        public IodbContainer Iodb
        {
            get { return _iodb; }
            set
            {
                if (value != _iodb)
                {
                    _iodb = value;
                    OnPropertyChanged("Iodb");

                    if (_iodb != null)
                    {
                        _iodb.IsDirtyChanged += _iodb_IsDirtyChanged;
                    }
                }
            }
        }

        #endregion

        #region validation

        /// <summary>
        /// Reference comparison: only assigning a different collection notifies.
        /// </summary>
        public ObservableCollection<ValidationErrors.ErrorCodes> Errors
        {
            get { return _errors; }
            set
            {
                if (value != _errors)
                {
                    _errors = value;
                    OnPropertyChanged("Errors");
                }
            }
        }

        #endregion

        #endregion

        #region eventhandler

        #region toolbar

        /// <summary>
        /// Opens the properties dialog for the current Iodb as a modal window owned by the main
        /// window; it returns after the dialog is closed.
        /// </summary>
        protected void OnInfo(object obj)
        {
            IodbPropertiesWindow iodbPropertiesWindow = new IodbPropertiesWindow(Iodb);

            iodbPropertiesWindow.Owner = System.Windows.Application.Current.MainWindow;
            iodbPropertiesWindow.ShowDialog();

        }

        /// <summary>
        /// OnShowWizard will show the IodbWizard as Dialog
        /// </summary>
        /// <param name="obj">
        /// This object is not used
        /// </param>
        protected void OnShowWizard(object obj)
        {
            // Each dictionary maps a range string to a summed channel count for SIL2 requests
            // across all wizard entries, so entries sharing a range share devices. Two SIL2
            // digital input entries "24V" with 5 and 6 channels give 11, which needs two 8-channel
            // devices rather than one for each entry.
            Dictionary<string, int> Sil0InputDigitalRequirements = new Dictionary<string, int>();
            Dictionary<string, int> Sil2InputDigitalRequirements = new Dictionary<string, int>();
            Dictionary<string, int> Sil0InputAnalogRequirements = new Dictionary<string, int>();
            Dictionary<string, int> Sil2InputAnalogRequirements = new Dictionary<string, int>();

            // ShowDialog blocks until the wizard is closed; its ViewModel is read only afterwards.
            deviceWizard.Owner = System.Windows.Application.Current.MainWindow;
            deviceWizard.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            deviceWizard.ShowDialog();

            // Once set by a device-limit hit, the later SIL2 blocks are skipped, while power
            // supplies are still placed on the devices already added.
            bool iodbSizeOverflow = false;

            // Resetting IsNotExit at once means the same wizard result does not build again if
            // this method runs before the wizard sets the flag anew.
            if (deviceWizard.ViewModel.Result && deviceWizard.ViewModel.IsNotExit)
            {
                deviceWizard.ViewModel.IsNotExit = false;
                // The wizard replaces the current content completely with a fresh IODB of three
                // empty lines, each given its own device collection before the container is built.
                Milatix.LionFramework.Data.Model.Iodb dataModelIodb = new Milatix.LionFramework.Data.Model.Iodb();
                ILddDataProvider lddDataProvider = ServiceLocator.Instance.Resolve<ILddDataProvider>();

                dataModelIodb.LddVersion = lddDataProvider.GetLddVersion();
                dataModelIodb.CreationDate = DateTime.Now;
                dataModelIodb.Lines.Add(new Data.Model.Line());
                dataModelIodb.Lines.Add(new Data.Model.Line());
                dataModelIodb.Lines.Add(new Data.Model.Line());
                dataModelIodb.Lines[0].Devices = new ObservableCollection<Device>();
                dataModelIodb.Lines[1].Devices = new ObservableCollection<Device>();
                dataModelIodb.Lines[2].Devices = new ObservableCollection<Device>();

                IodbContainer newIodb = new IodbContainer(dataModelIodb);
                // Init runs before the assignment, so the Iodb setter already works with an
                // initialised container.
                newIodb.Init();

                Iodb = newIodb;

                // Removing before adding leaves exactly one subscription of each handler on this
                // container.
                Iodb.ContentChanged -= Iodb_ContentChanged;
                Iodb.ContentChanged += Iodb_ContentChanged;

                Iodb.SelectionChanged -= Iodb_SelectionChanged;
                Iodb.SelectionChanged += Iodb_SelectionChanged;

                // now creata a new iodb from the wizard data
                // set always buscoupler from the wizard
                Iodb.Lines[0].StartCoupler = new DeviceContainer<Device>(deviceWizard.ViewModel.SelectedBusCoupler);

                // The catalog's IoDevices in provider order; every Create method takes the first
                // device that matches, so this order decides which device type is chosen.
                List<IoDevice> ioDevices = new List<IoDevice>();

                lddDataProvider.GetAllDevices().Where(d => d is IoDevice).ToList().ForEach(i => ioDevices.Add(i as IoDevice));

                foreach (DeviceWizardEntry deviceEntry in deviceWizard.ViewModel.DeviceEntries)
                {
                    try
                    {
                        // Type, category and SI level are compared exactly; an entry with any
                        // other value is skipped without a message.
                        if (deviceEntry.SelectedType == "Analog")
                        {
                            if (deviceEntry.SelectedSiLevel == Data.Enum.SiLevel.SIL0)
                            {
                                if (deviceEntry.SelectedCategory == "Input")
                                {
                                    CreateAnalogSil0Input(ioDevices, deviceEntry);
                                }
                                else if (deviceEntry.SelectedCategory == "Output")
                                {
                                    CreateAnalogSil0Output(ioDevices, deviceEntry);
                                }
                            }
                            else if (deviceEntry.SelectedSiLevel == Data.Enum.SiLevel.SIL2)
                            {
                                if (deviceEntry.SelectedCategory == "Input")
                                {
                                    // SIL2 analog inputs are summed in Sil0InputAnalogRequirements
                                    // and SIL2 analog outputs in Sil2InputAnalogRequirements,
                                    // keyed by range.
                                    if (!Sil0InputAnalogRequirements.ContainsKey(deviceEntry.SelectedRange))
                                    {
                                        Sil0InputAnalogRequirements.Add(deviceEntry.SelectedRange, deviceEntry.Channels);
                                    }
                                    else
                                    {
                                        Sil0InputAnalogRequirements[deviceEntry.SelectedRange] += deviceEntry.Channels;
                                    }
                                }
                                else if (deviceEntry.SelectedCategory == "Output")
                                {
                                    if (!Sil2InputAnalogRequirements.ContainsKey(deviceEntry.SelectedRange))
                                    {
                                        Sil2InputAnalogRequirements.Add(deviceEntry.SelectedRange, deviceEntry.Channels);
                                    }
                                    else
                                    {
                                        Sil2InputAnalogRequirements[deviceEntry.SelectedRange] += deviceEntry.Channels;
                                    }
                                }
                            }
                        }
                        // digital devices
                        else if (deviceEntry.SelectedType == "Digital")
                        {
                            // For a relay range min and max stay 0, because relay devices are
                            // matched by relay count and not by voltage.
                            double min = 0;
                            double max = 0;

                            // Only the exact text "Relay" counts as a relay range.
                            bool isRelay = RangeIsRelais(deviceEntry.SelectedRange);

                            if (!isRelay)
                            {
                                // For example "0V - 24V" yields min 0 and max 24, and "24V" yields
                                // 24 and 24.
                                RangeToVoltageRangeMinMax(deviceEntry.SelectedRange, out min, out max);
                            }

                            if (deviceEntry.SelectedSiLevel == Data.Enum.SiLevel.SIL0)
                            {
                                if (deviceEntry.SelectedCategory == "Input")
                                {
                                    CreateDigitalSil0Input(ioDevices, deviceEntry, min, max);

                                }
                                else if (deviceEntry.SelectedCategory == "Output")
                                {
                                    // Relays are only created for SIL0 outputs; a SIL2 entry with
                                    // range "Relay" goes into the dictionaries like a voltage
                                    // range, where RangeToVoltageRangeMinMax later turns it into 0
                                    // and 0.
                                    if (isRelay)
                                    {
                                        CreateRelay(ioDevices, deviceEntry);
                                    }
                                    else
                                    {
                                        CreateDigitalSil0Output(ioDevices, deviceEntry, min, max);
                                    }
                                }
                            }
                            else if (deviceEntry.SelectedSiLevel == Data.Enum.SiLevel.SIL2)
                            {
                                if (deviceEntry.SelectedCategory == "Input")
                                {
                                    // SIL2 digital inputs are summed in
                                    // Sil0InputDigitalRequirements and SIL2 digital outputs in
                                    // Sil2InputDigitalRequirements.
                                    if (!Sil0InputDigitalRequirements.ContainsKey(deviceEntry.SelectedRange))
                                    {
                                        Sil0InputDigitalRequirements.Add(deviceEntry.SelectedRange, deviceEntry.Channels);
                                    }
                                    else
                                    {
                                        Sil0InputDigitalRequirements[deviceEntry.SelectedRange] += deviceEntry.Channels;
                                    }
                                }
                                else if (deviceEntry.SelectedCategory == "Output")
                                {
                                    if (!Sil2InputDigitalRequirements.ContainsKey(deviceEntry.SelectedRange))
                                    {
                                        Sil2InputDigitalRequirements.Add(deviceEntry.SelectedRange, deviceEntry.Channels);
                                    }
                                    else
                                    {
                                        Sil2InputDigitalRequirements[deviceEntry.SelectedRange] += deviceEntry.Channels;
                                    }
                                }
                            }
                        }
                    }
                    catch (InvalidOperationException)
                    {
                        Application.Current.Dispatch(() =>
                        {
                            MessageBox.Show("Maximum number of I/O devices reached");
                        });

                        iodbSizeOverflow = true;
                        break;
                    }
                }

                if (Sil0InputDigitalRequirements.Count > 0 || Sil2InputDigitalRequirements.Count > 0)
                {
                    if (!iodbSizeOverflow)
                    {
                        // Inputs are added first and outputs second, into one shared list, because
                        // CreateDigitalSil2Output subtracts matching devices already in the list.
                        List<DeviceContainer<IoDevice>> DiDoDevices = new List<DeviceContainer<IoDevice>>();

                        try
                        {
                            foreach (string range in Sil0InputDigitalRequirements.Keys)
                            {
                                double min = 0;
                                double max = 0;

                                // For each range the voltage bounds are parsed again from the
                                // dictionary key.
                                RangeToVoltageRangeMinMax(range, out min, out max);

                                CreateDigitalSil2Input(Sil0InputDigitalRequirements, ioDevices, DiDoDevices, range, min, max);
                            }

                            foreach (string range in Sil2InputDigitalRequirements.Keys)
                            {
                                double min = 0;
                                double max = 0;

                                RangeToVoltageRangeMinMax(range, out min, out max);

                                CreateDigitalSil2Output(Sil2InputDigitalRequirements, ioDevices, DiDoDevices, range, min, max);
                            }
                        }
                        catch (InvalidOperationException)
                        {
                            Application.Current.Dispatch(() =>
                            {
                                MessageBox.Show("Maximum number of I/O devices reached");
                            });

                            iodbSizeOverflow = true;
                        }

                        // create devices
                        foreach (DeviceContainer<IoDevice> device in DiDoDevices)
                        {
                            Iodb.Lines[0].Devices.Add(new DeviceContainer<Device>(device.Device));

                            if (Iodb.Lines[0].Devices.Count >= ValidationRules.MaxIoDevicesTotal)
                            {
                                iodbSizeOverflow = true;
                                break;
                            }
                        }
                    }
                }

                // Analog SIL2 devices use a list of their own, so the digital devices gathered
                // above do not count toward them.
                if (Sil0InputAnalogRequirements.Count > 0 || Sil2InputAnalogRequirements.Count > 0)
                {
                    if (!iodbSizeOverflow)
                    {
                        List<DeviceContainer<IoDevice>> DiDoDevices = new List<DeviceContainer<IoDevice>>();

                        try
                        {
                            // SIL2 analog inputs are placed before outputs; both match devices by
                            // the analog type derived from the range.
                            foreach (string range in Sil0InputAnalogRequirements.Keys)
                            {
                                double min = 0;
                                double max = 0;

                                RangeToVoltageRangeMinMax(range, out min, out max);

                                CreateAnalogSil2Input(Sil0InputAnalogRequirements, ioDevices, DiDoDevices, range);
                            }

                            // The SIL2 analog outputs follow the inputs.
                            foreach (string range in Sil2InputAnalogRequirements.Keys)
                            {
                                CreateAnalogSil2Output(Sil2InputAnalogRequirements, ioDevices, DiDoDevices, range);
                            }
                        }
                        catch (InvalidOperationException)
                        {
                            Application.Current.Dispatch(() =>
                            {
                                MessageBox.Show("Maximum number of I/O devices reached");
                            });

                            iodbSizeOverflow = true;
                        }

                        // create devices
                        foreach (DeviceContainer<IoDevice> device in DiDoDevices)
                        {
                            Iodb.Lines[0].Devices.Add(new DeviceContainer<Device>(device.Device));

                            if (Iodb.Lines[0].Devices.Count >= ValidationRules.MaxIoDevicesTotal)
                            {
                                iodbSizeOverflow = true;
                                break;
                            }
                        }
                    }
                }

                // create Power Supplies
                var supplies = new List<PowerSupplyDevice>();

                // Sorting ascending by rated current makes DeterminePowerSupply take the smallest
                // supply that carries the load.
                lddDataProvider.GetAllDevices()
                    .Where(d => d is PowerSupplyDevice)
                    .OrderBy(p => GetPowerSupplyCurrent(p)).ToList()
                    .ForEach(i => supplies.Add(i as PowerSupplyDevice));

                // Lines are read by index on every pass, so devices that ValidLine moves to the
                // next line, together with that line's new start coupler, are handled in the
                // following iteration.
                for (int lineNumber = 0; lineNumber < Iodb.Lines.Count; lineNumber++)
                {
                    if (Iodb.Lines[lineNumber].Devices.Any() || Iodb.Lines[lineNumber].StartCoupler != null)
                    {
                        DeterminePowerSupply(supplies, lineNumber);
                        // ValidLine reads the Errors of each container; in this class those are
                        // refreshed by ValidateContent, which runs from the ContentChanged
                        // handler.
                        ValidLine(Iodb.Lines[lineNumber].Devices, supplies, lineNumber);
                    }
                }
            }
        }

        #endregion toolbar

        #region zoom
        /// <summary>
        /// For example 3.5 steps to 4, while 4 stays 4 because 4.5 would pass ZoomMax.
        /// </summary>
        protected void OnZoomInCommand(object obj)
        {
            if (ZoomFactor + 0.5f <= ZoomMax)
            {
                ZoomFactor += 0.5f;
            }
        }

        protected void OnZoomOutCommand(object obj)
        {
            // For example 1 steps to 0.5, and 0.5 stays because 0 is below ZoomMin.
            if (ZoomFactor - 0.5f >= ZoomMin)
            {
                ZoomFactor -= 0.5f;
            }    
        }
        #endregion zoom

        #region closecommand
        /// <summary>
        /// A dirty file is not closed here; a SaveRequest with this Guid and the names to offer is
        /// published instead. A clean file closes at once.
        /// </summary>
        protected void OnCloseCommand(object obj)
        {
            if (Iodb.IsDirty)
            {
                SaveRequest saveRequest = EventAggregator.GetEvent<SaveRequest>();

                saveRequest.Publish(
                    new SaveRequest()
                    {
                        Guid = Guid,
                        Filename = IsNewFile ? (ModuleDefinitions.NewFileTag + " " + NewFileId.ToString()) : Filename,
                        IsNewFile = IsNewFile,
                        SaveAsFilter = ModuleDefinitions.FileFilter,
                        SuggestedName = IsNewFile ? (ModuleDefinitions.NewFileTag + " " + NewFileId.ToString() + ModuleDefinitions.FileExtension) : Filename
                    }
                );
            }
            else
            {
                CloseFile();
            }
        }

        #endregion closecommand

        #region deletecommand
        /// <summary>
        /// Needs confirmation; every line keeps existing, but its start supply, start coupler,
        /// devices and end coupler are all cleared.
        /// </summary>
        protected void OnDeleteAllItems(object obj)
        {
            if (Iodb != null)
            {
                if (MessageBox.Show(Application.Current.MainWindow, "Are you sure to delete all devices?", "Delete", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    foreach (LineContainer lineContainer in Iodb.Lines)
                    {
                        lineContainer.StartPowerSupply = null;
                        lineContainer.StartCoupler = null;
                        lineContainer.Devices.Clear();
                        lineContainer.EndCoupler = null;
                    }
                }
            }
        }

        /// <summary>
        /// CanExecute for DeleteSelectedCommand.
        /// </summary>
        protected bool OnCanDeleteSelectedItem(object obj)
        {
            return (Iodb != null && IsDeviceSelected);
        }

        /// <summary>
        /// Deletes the currently selected device
        /// </summary>
        /// <param name="obj">this param is not used</param>
        protected void OnDeleteSelectedItem(object obj)
        {
            // Lines are scanned in order and inside each line start supply, start coupler, devices
            // and end coupler; only the first selected item is removed, then the scan stops.
            if (Iodb != null)
            {
                foreach (LineContainer lineContainer in Iodb.Lines)
                {
                    if (lineContainer.StartPowerSupply != null && lineContainer.StartPowerSupply.IsSelected)
                    {
                        // SelectNext is called while the item is still in the line, before it is
                        // cleared, so the selection can move on to a neighbour.
                        Iodb.SelectNext(lineContainer.StartPowerSupply);

                        lineContainer.StartPowerSupply = null;
                        break;
                    }

                    if (lineContainer.StartCoupler != null && lineContainer.StartCoupler.IsSelected)
                    {
                        Iodb.SelectNext(lineContainer.StartCoupler);

                        lineContainer.StartCoupler = null;
                        break;
                    }

                    // Null entries in the device list are skipped by the test.
                    DeviceContainer<Device> device = lineContainer.Devices.FirstOrDefault(i => i != null && i.IsSelected);

                    if (device != null)
                    {
                        Iodb.SelectNext(device);

                        lineContainer.Devices.Remove(device);
                        break;
                    }

                    if (lineContainer.EndCoupler != null && lineContainer.EndCoupler.IsSelected)
                    {
                        Iodb.SelectNext(lineContainer.EndCoupler);

                        lineContainer.EndCoupler = null;
                        break;
                    }
                }
            }
        }

        private void OnDeletePressed(DeletePressedEvent eventData)
        {
            // Every open file receives the Delete key; only the file on view deletes its selection.
            if (IsSelected)
                DeleteSelectedCommand.Execute(null);
        }

        /// <summary>
        /// Raised by the container; the flag is true when any entry in DeviceList is selected.
        /// </summary>
        private void Iodb_SelectionChanged()
        {
            IsDeviceSelected = (Iodb != null && Iodb.DeviceList.Where(d => d.IsSelected).Count() > 0);
        }

        /// <summary>
        /// ValidateContent must run before CalculateTiming, because CalculateTiming returns early
        /// unless Iodb.IsValid, which ValidateContent sets.
        /// </summary>
        private void Iodb_ContentChanged(bool obj)
        {
            if (Iodb != null)
            {
                ValidateContent();

                CalculateTiming();

                CalculateDeviceCount();
            }
        }

        #endregion deletecommand

        /// <summary>
        /// Keeps the asterisk in the header in step with the dirty state.
        /// </summary>
        private void _iodb_IsDirtyChanged(bool obj)
        {
            UpdateHeader();
        }

         #region event aggregator subscribes
        /// <summary>
        /// Closes this file if the event addresses it; a dirty file requests saving first
        /// </summary>
        /// <param name="eventInfo">
        /// the close request with the guid of the file to close
        /// </param>
        /// <example>
        /// Close is used from SaveDialog and from the X Button
        /// </example>
        protected void OnCloseSelectedFile(CloseSelectedFileEvent eventInfo)
        {
            // Each open file receives this event, so the trace appears for all of them, but only
            // the file with a matching Guid acts.
            Trace.WriteLine(Filename + " CloseSelected IsSelected " + IsSelected.ToString());

            if (eventInfo.Guid == Guid)
            {
                // A dirty file with no decision in SaveBeforeClose publishes a SaveRequest and
                // stays open.
                if (Iodb.IsDirty)
                {
                    if (eventInfo.SaveBeforeClose == null)
                    {
                        SaveRequest saveRequest = EventAggregator.GetEvent<SaveRequest>();

                        saveRequest.Publish(
                            new SaveRequest()
                            {
                                Guid = Guid,
                                Filename = IsNewFile ? (ModuleDefinitions.NewFileTag + " " + NewFileId.ToString()) : Filename,
                                IsNewFile = IsNewFile,
                                SaveAsFilter = ModuleDefinitions.FileFilter,
                                SuggestedName = IsNewFile ? (ModuleDefinitions.NewFileTag + " " + NewFileId.ToString() + ModuleDefinitions.FileExtension) : Filename
                            }
                        );
                        return;
                    }
                }

                // SaveBeforeClose true saves under SaveAsFilename before closing; a save that
                // failed leaves the station dirty, and it stays open. False closes without saving,
                // and the changes are discarded.
                if (eventInfo.SaveBeforeClose != null && (bool)eventInfo.SaveBeforeClose)
                {
                    // After a failed save, SaveFile marks the Iodb dirty again, and the check that
                    // follows keeps the file open.
                    SaveFile(eventInfo.SaveAsFilename);
                    if (Iodb.IsDirty)
                    {
                        return;
                    }
                }

                CloseFile();
            }
        }

        /// <summary>
        /// OnCloseAllFiles is called from dispatcher and from ViewModel to close all open files
        /// </summary>
        /// <param name="eventInfo"></param>
        protected void OnCloseAllFiles(CloseAllFilesEvent eventInfo)
        {
            // This event carries no Guid check: each open file either requests saving or closes,
            // and a file without Iodb closes directly.
            if (Iodb != null && Iodb.IsDirty)
            {
                SaveRequest saveRequest = EventAggregator.GetEvent<SaveRequest>();

                saveRequest.Publish(
                    new SaveRequest()
                    {
                        Guid = Guid,
                        Filename = IsNewFile ? (ModuleDefinitions.NewFileTag + " " + NewFileId.ToString()) : Filename,
                        IsNewFile = IsNewFile,
                        SaveAsFilter = ModuleDefinitions.FileFilter,
                        SuggestedName = IsNewFile ? (ModuleDefinitions.NewFileTag + " " + NewFileId.ToString() + ModuleDefinitions.FileExtension) : Filename
                    }
                );
            }
            else
            {
                CloseFile();
            }
        }

        /// <summary>
        /// Commands must name this module and this file's Guid; unknown command ids are ignored.
        /// </summary>
        protected void OnModuleCommand(ModuleCommandEvent eventInfo)
        {
            if (eventInfo.ModuleId == ModuleDefinitions.ModuleId)
            {
                if (eventInfo.Guid == Guid)
                {
                    switch (eventInfo.ModuleCommandId)
                    {
                        case (int)ModuleDefinitions.IodbMenuEvents.createReport:
                            // IsValid comes from the last ValidateContent run.
                            if (!Iodb.IsValid)
                            {
                                MessageBox.Show("IODB is not complete or contains errors. Correct this first.");
                            }
                            else{
                                CreateReport();                                
                            }
                            break;
                        case (int)ModuleDefinitions.IodbMenuEvents.Wizard:
                            WizardCommand.Execute(null);
                            break;
                        case (int)ModuleDefinitions.IodbMenuEvents.deleteAll:
                            DeleteAllCommand.Execute(null);
                            break;
                        default:
                            break;
                    }
                }
            }

        }

        /// <summary>
        /// A file without a name cannot be saved in place, so a save-as request with the new-file
        /// name is published.
        /// </summary>
        protected void OnSaveSelectedFile(SaveSelectedFileEvent eventInfo)
        {
            Trace.WriteLine("SaveSelected IsSelected " + IsSelected.ToString());

            if (eventInfo.Guid == Guid)
            {
                if (string.IsNullOrEmpty(Filename))
                {
                    // request SaveAs file dialog
                    EventAggregator.GetEvent<SaveSelectedFileAsRequestEvent>().Publish(
                        new SaveSelectedFileAsRequestEvent()
                        {
                            SaveAsFilter = ModuleDefinitions.FileFilter,
                            SuggestedName = ModuleDefinitions.NewFileTag + " " + NewFileId.ToString() + ModuleDefinitions.FileExtension
                        }
                    );
                }
                else
                {
                    SaveFile(Filename);
                }
            }
        }

        /// <summary>
        /// Saves under the name chosen in the save-as dialog, which SaveFile then makes the file's
        /// name.
        /// </summary>
        protected void OnSaveSelectedFileAs(SaveSelectedFileAsEvent eventInfo)
        {
            Trace.WriteLine("SaveSelectedAs IsSelected " + IsSelected.ToString());

            if (eventInfo.Guid == Guid)
            {
                SaveFile(eventInfo.Filename);
            }
        }

        #endregion
        #endregion

        #region methods

        /// <summary>
        /// OpenFile will open the given filename
        /// </summary>
        public bool OpenFile()
        {
            // True only when every step below completed; any exception is logged and gives false,
            // and Iodb may by then already hold the new container.
            bool open = false;

            try
            {
                if (!string.IsNullOrEmpty(_filename))
                {
                    // Loads the stored entity for the current name through the data provider.
                    IodbContainer iodb = new IodbContainer(IodbDataProvider.Get(_filename));

                    while(iodb.Entity.Lines.Count < 3)
                    {
                        iodb.Entity.Lines.Add(new Data.Model.Line());
                    }

                    iodb.Init();

                    Iodb = iodb;

                    Iodb.Reset();

                    // Needed for UNIT Tests.
                    ILddVersionCheck versionCheck = ServiceLocator.Instance.Resolve<ILddVersionCheck>();

                    // MinorChanges are applied without asking, CriticalChanges only after the user
                    // answers Yes, and any other result leaves the loaded content as it is.
                    if (versionCheck != null)
                    {
                       
                        LddCheckResult result = versionCheck.CheckVersion(Iodb);

                        if (result == LddCheckResult.MinorChanges)
                        {
                            versionCheck.ApplyIodbChanges(Iodb);
                        }
                        else if (result == LddCheckResult.CriticalChanges)
                        {
                            if (MessageBox.Show(Application.Current.MainWindow, "Some devices in the LDD have been changed to a new version. Update IODB?", "Update required", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                            {
                                versionCheck.ApplyIodbChanges(Iodb);
                            }
                        }
                    }
                }
                else
                {
                    // With no name a blank IODB of three lines is created, stamped with the
                    // current LDD version and time.
                    Milatix.LionFramework.Data.Model.Iodb iodb = new Milatix.LionFramework.Data.Model.Iodb();
                    ILddDataProvider lddDataProvider = ServiceLocator.Instance.Resolve<ILddDataProvider>();

                    iodb.LddVersion = lddDataProvider.GetLddVersion();
                    iodb.CreationDate = DateTime.Now;
                    iodb.Lines.Add(new Data.Model.Line());
                    iodb.Lines.Add(new Data.Model.Line());
                    iodb.Lines.Add(new Data.Model.Line());

                    Iodb = new IodbContainer(iodb);
                    Iodb.Init();
                    Iodb.Reset();
                }

                // Both paths end here; removing before adding keeps one subscription of each
                // handler.
                Iodb.ContentChanged -= Iodb_ContentChanged;
                Iodb.ContentChanged += Iodb_ContentChanged;

                Iodb.SelectionChanged -= Iodb_SelectionChanged;
                Iodb.SelectionChanged += Iodb_SelectionChanged;

                // The header goes first, and ValidateContent then sets IsValid before
                // CalculateTiming reads it.
                UpdateHeader();

                ValidateContent();

                CalculateTiming();

                CalculateDeviceCount();

                open = true;
            }
            catch (Exception exception)
            {
                log.Error("Error on opening IODB " + Filename, exception);
            }

            return open;
        }

        #region Private Methods

        /// <summary>
        /// returns the Current in ampere
        /// </summary>
        /// <param name="device">the device to query</param>
        /// <returns></returns>

        protected static double GetPowerSupplyCurrent(Device device)
        {
            double current = 0;

            if (device is PowerSupplyDevice)
            {
                Voltage voltage = ((PowerSupplyDevice)device).PowerSupply.Voltage.FirstOrDefault();

                if (voltage != null)
                {
                    current = UnitConverter.GetCurrentInAmpere(voltage.MaxCurrentValue, voltage.CurrentUnit);
                }
            }

            return current;
        }


        /// <summary>
        /// converts a range to an analogtype
        /// </summary>
        /// <param name="range">"U", "I", "PT100" or "PT1000"</param>
        /// <returns></returns>
        protected static Data.Enum.AnalogType RangeToAnalogType(string range)
        {
            // The wizard lists analog ranges by their AnalogType member names, so those are
            // accepted as they are.
            Data.Enum.AnalogType analogType;
            // Enum.TryParse is case-sensitive by default and also accepts a numeric string, which
            // it turns into that underlying value.
            if (System.Enum.TryParse(range, out analogType))
            {
                return analogType;
            }

            // Otherwise the match is exact and case sensitive. Any other text gives NotAvailable,
            // which then matches only catalog devices whose analog type is also NotAvailable.
            if(range == "U")
            {
                return Data.Enum.AnalogType.RangeU;
            }
            else if (range == "I")
            {
                return Data.Enum.AnalogType.RangeI;
            }
            else if (range == "PT100")
            {
                return Data.Enum.AnalogType.PT100;
            }
            else if (range == "PT1000")
            {
                return Data.Enum.AnalogType.PT1000;
            }

            return Data.Enum.AnalogType.NotAvailable;
        }

        /// <summary>
        /// returns whether a range denotes relay outputs
        /// </summary>
        /// <param name="range">"Relay" or a voltage range</param>
        /// <returns></returns>
        protected static bool RangeIsRelais(string range)
        {
            // Compares ordinally and case-sensitively, so "relay" is not a relay range.
            return range.Equals("Relay");
           
        }      

        /// <summary>
        /// Converts a range information string to a range min ma 
        /// </summary>
        /// <param name="range">"0V - 24V", "24V"</param>
        /// <param name="min">0 or 24</param>
        /// <param name="max">24</param>
        protected static void RangeToVoltageRangeMinMax(string range, out double min, out double max)
        {
            // Strips every capital V and every space, then splits on '-'. For example "0V - 24V"
            // becomes "0-24", giving 0 and 24.
            string noVoltageString = range.Replace("V", "").Replace(" ", "");

            min = 0;
            max = 0;

            // Only one or two parts are parsed. "-24V - 24V" becomes "-24-24", which splits into
            // three parts, so both values stay 0; a part that does not parse also gives 0.
            string[] steps = noVoltageString.Split('-');

            try
            {
                if (steps.Count() == 1)
                {
                    // A single value is both bounds, so "24V" gives 24 and 24.
                    double.TryParse(steps[0], out min);
                    max = min;
                }
                else if (steps.Count() == 2)
                {
                    double.TryParse(steps[0], out min);
                    double.TryParse(steps[1], out max);
                }

            }
            catch (Exception exception)
            {
                log.Error("Exception on parsing voltage ranges", exception);
            }
        }

        /// <summary>
        /// encapsulates creation and display of Iodb Report
        /// </summary>
        protected void CreateReport()
        {
            // GetTempFileName creates an empty file, which the report is written into; the path
            // lives on in the report view model until its window is closed.
            string tmp;

            try
            {
                tmp = System.IO.Path.GetTempFileName();

                WaitForReport.CreateSplashScreen("Creating Report...");

                // Runs on the calling thread and stores the data volumes on Iodb before the
                // generator receives it.
                CalculationDataVolumeIodb();
            
                // The PDF is built on a thread pool thread, and everything that touches windows is
                // passed back through Application.Current.Dispatch.
                System.Threading.ThreadPool.QueueUserWorkItem(
                    delegate(object state)
                    {
                        bool created = IodbPdfReportGenerator.CreateReport(tmp, Iodb, Filename, SystemWeight, SystemPowerConsumption, LineInfos);

                        Application.Current.Dispatch(
                            () =>
                            {
                                EventAggregator.GetEvent<SplashScreenCloseEvent>().Publish(new SplashScreenCloseEvent());

                                // A failed report opens no window; its empty temporary file goes.
                                if (!created)
                                {
                                    File.Delete(tmp);
                                    return;
                                }

                                // display the PDF
                                var viewModel = ServiceLocator.Instance.Resolve<IReportViewModel>();
                                // The viewer gets the temporary path as an absolute file Uri; the
                                // close and email handlers later use its LocalPath.
                                viewModel.PdfFile = new Uri(tmp, UriKind.Absolute);
                                viewModel.Title = "IODB Report: " + Header;
                                viewModel.IsInfoBarVisible = false;
                                // Removing before adding keeps one subscription on a view model
                                // that the service locator may hand out more than once.
                                viewModel.CloseWindow -= iodbReportViewModel_CloseWindow;
                                viewModel.CloseWindow += iodbReportViewModel_CloseWindow;
                                viewModel.CreateEmail -= iodbReportViewModel_CreateEmail;
                                viewModel.CreateEmail += iodbReportViewModel_CreateEmail;    

                                // display report window
                                var view = new ReportView(viewModel);
                                viewModel.View = view;

                                var window = new ReportWindow(viewModel, view);
                                viewModel.CurrentView = "IoStationConfigFileView";
                                window.Owner = Application.Current.MainWindow;
                                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                                window.ShowInTaskbar = false;

                                window.Show();
                                // Kept so CloseFile can close every report opened from this file.
                                _reports.Add(viewModel);
                            }
                    );
                }
            );
            }
            catch (IOException ioException)
            {
                log.Error("Report not created", ioException);
                MessageBox.Show("Report cannot be created.");
            }
        }

        /// <summary>
        /// When the report window closes, its temporary file is deleted.
        /// </summary>
        private void iodbReportViewModel_CloseWindow(IReportViewModel viewModel, object view)
        {
            // delete temporay file after viewing report
            File.Delete(viewModel.PdfFile.LocalPath);
        }

        /// <summary>
        /// Asks for quotation details in a modal dialog over the current Iodb; when it is
        /// confirmed, it opens the email draft with the report and then deletes the report files.
        /// </summary>
        protected void iodbReportViewModel_CreateEmail(IReportViewModel reportVM, object view)
        {
          
            try
            {
                // must override system culture for address conversions
                System.Globalization.CultureInfo oldCultureInfo = System.Threading.Thread.CurrentThread.CurrentCulture;
                System.Globalization.CultureInfo oldCultureInfoUI = System.Threading.Thread.CurrentThread.CurrentUICulture;
                // Both cultures are set to en-US while the dialog and the email text are built,
                // then restored to the saved values.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en-US");

               
                var viewModel = ServiceLocator.Instance.Resolve<IQuotationRequestViewModel>();
                viewModel.Iodb = Iodb;
                var qview = new QuotationRequestView(viewModel);
                var window1 = new QuotationRequestWindow(viewModel, qview);
                window1.Owner = Application.Current.MainWindow;
                window1.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                window1.ShowInTaskbar = false;

                window1.ShowDialog();

                // ChangeExtension gives the same path ending in ".pdf", for example "tmp1A2B.tmp"
                // becomes "tmp1A2B.pdf"; both files are deleted after the draft is shown.
                if (window1.ViewModel.Result)
                {
                    OpenOutlookEmail(window1.ViewModel, reportVM);
                    var PdfPath = System.IO.Path.ChangeExtension(reportVM.PdfFile.LocalPath, ".pdf");
                    System.IO.File.Delete(reportVM.PdfFile.LocalPath);
                    System.IO.File.Delete(PdfPath);
                }

                // restore
                System.Threading.Thread.CurrentThread.CurrentCulture = oldCultureInfo;
                System.Threading.Thread.CurrentThread.CurrentUICulture = oldCultureInfoUI;
                
            }
            
            catch (Exception ex)
            {
                MessageBox.Show("Error when opening Outlook: " + ex.Message);
            }
        }



        /// <summary>
        /// Creates the Outlook application through COM from its class id and builds a mail draft;
        /// its subject, recipient and HTML body come from AppProperties and EmailBuilder.
        /// </summary>
        private void OpenOutlookEmail(object obj, IReportViewModel reportVM)
        {
            
            try
            {
                // Create a new Mail item
                var outlookMailItem = (Microsoft.Office.Interop.Outlook.Application)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("0006F03A-0000-0000-C000-000000000046")));
                
                Microsoft.Office.Interop.Outlook.MailItem mailItem = outlookMailItem.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olMailItem) as Microsoft.Office.Interop.Outlook.MailItem;

                // Set the subject    
                AppProperties appProperties = ServiceLocator.Instance.Resolve<AppProperties>();
                mailItem.Subject = EmailBuilder.SetEmailSubject((IQuotationRequestViewModel)obj, appProperties.SalesEmailSubject);
                mailItem.To = appProperties.SalesEmailRecipient;

               
                // Set the HTML body
                mailItem.HTMLBody = EmailBuilder.GenerateHtmlBody((IQuotationRequestViewModel)obj);

                // Check if the file exists
                if (System.IO.File.Exists(reportVM.PdfFile.LocalPath))
                {
                    // The attachment is the ".pdf" variant of the report path, titled with the
                    // report title; it is only attempted when the report's own path exists.
                    string PdfPath = System.IO.Path.ChangeExtension(reportVM.PdfFile.LocalPath, ".pdf");

                    // Add an attachment
                    mailItem.Attachments.Add(PdfPath, Microsoft.Office.Interop.Outlook.OlAttachmentType.olByValue, Type.Missing, reportVM.Title);
                }
                else
                {
                    Console.WriteLine("The file was not found: " + reportVM.PdfFile.LocalPath);
                }
                // Display opens the draft for the user and does not send it.
                mailItem.Display();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error when opening Outlook: " + ex.Message);
            }
        }

        /// <summary>
        /// Header is the file name without folder plus "*" when dirty or a space when clean, for
        /// example "C:\Data\Station1.cfg" gives "Station1.cfg*"; an unsaved file shows NewFileTag
        /// and its number. It reads Iodb.IsDirty, so Iodb must be set.
        /// </summary>
        protected void UpdateHeader()
        {
            if (_filename.Length > 0)
            {
                Header = System.IO.Path.GetFileName(_filename) + (Iodb.IsDirty ? "*" : " ");
            }
            else
            {
                Header = ModuleDefinitions.NewFileTag + " " + NewFileId.ToString() + (Iodb.IsDirty ? "*" : " ");
            }

            // Published on every header update, whether or not this tab is selected.
            EventAggregator.GetEvent<SelectedFilenameChangedEvent>().Publish(
                new SelectedFilenameChangedEvent()
                {
                    Filename = IsNewFile ? (ModuleDefinitions.NewFileTag + " " + NewFileId.ToString()) : Filename,
                    IsDirty = Iodb.IsDirty,
                    Guid = Guid,
                    SaveFileFilter = ModuleDefinitions.FileFilter,
                    ModuleID = ModuleDefinitions.ModuleId,
                    SuggestedName = IsNewFile ? (ModuleDefinitions.NewFileTag + " " + NewFileId.ToString() + ModuleDefinitions.FileExtension) : Filename
                });
        }

        /// <summary>
        /// Stamps the update time, fills in the author if empty, applies pending changes and writes
        /// through the provider. On success the file is reloaded through OpenFile; on failure or an
        /// exception it is marked dirty and a save-as request is published.
        /// </summary>
        protected void SaveFile(string filename)
        {
            try
            {
                Iodb.LastUpdateDate = DateTime.Now;

                if (Iodb.Author.Length == 0)
                {
                    try
                    {
                        Iodb.Author = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
                    }
                    catch (Exception exception)
                    {
                        log.Error("Could not determine username");
                        exception.ToString();
                    }                    
                }

                Iodb.ApplyChanges();

                if (IodbDataProvider.AddOrUpdate(filename, Iodb.Entity))
                {
                    // The name is set before reloading, because OpenFile loads from _filename.
                    Filename = filename;

                    // Reloading replaces Iodb with a new container from the written file and runs
                    // the header update, validation, timing and counts again.
                    if (OpenFile())
                    {
                        log.Info("Iodb saved successfully " + Filename);
                    }
                    else
                    {
                        MessageBox.Show("Can't open IODB file " + Filename, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                {
                    // Marking it dirty keeps the unsaved state visible and keeps close paths that
                    // check IsDirty from closing the file.
                    Iodb.SetDirty();

                    // navigation via main menu (wizard) could lead to a missing filename
                    EventAggregator.GetEvent<SaveSelectedFileAsRequestEvent>().Publish(
                        new SaveSelectedFileAsRequestEvent()
                        {
                            SaveAsFilter = ModuleDefinitions.FileFilter,
                            SuggestedName = Filename
                        }
                    );
                }

                Trace.WriteLine("IODB saved - dirty: " + this.Iodb.IsDirty.ToString());
            }

            catch (Exception exception)
            {
                log.Error("Exception on saving Iodb", exception);
                exception.ToString();

                Iodb.SetDirty();

                EventAggregator.GetEvent<SaveSelectedFileAsRequestEvent>().Publish(
                        new SaveSelectedFileAsRequestEvent()
                        {
                            SaveAsFilter = ModuleDefinitions.FileFilter,
                            SuggestedName = Filename
                        }
                );
            }
        }

        /// <summary>
        /// FileClosedEvent is published every time; report windows are closed next, and the tab and
        /// toolbox views are only removed while IsActive is true.
        /// </summary>
        protected void CloseFile()
        {         
            EventAggregator.GetEvent<FileClosedEvent>().Publish(
                new FileClosedEvent()
                {
                    Guid = Guid, 
                    IsSelected = IsSelected
                }
            );

            try
            {
                // The reports shown in their own windows close through their own command.
                foreach (var report in _reports)
                {
                    report.CloseCommand.Execute(0);
                }
                // Any exception here, for example from a null SubRegionManager, is logged and
                // closing goes on.
                if (SubRegionManager.Regions[IodbRegionNames.IodbReport].Views.Count() > 0)
                {
                    var view = SubRegionManager.Regions[IodbRegionNames.IodbReport].Views.First() as ReportView;

                    IReportViewModel viewModel = view.DataContext as IReportViewModel;

                    if(viewModel != null)
                    {
                        viewModel.CloseCommand.Execute(0);
                    }                    
                }
            }
            catch(Exception exception)
            {
                log.Error("Exception while closing", exception);
            }

            // IsActive turns false below, so the view removal runs at most once per instance.
            if (IsActive)
            {
                // The file view is resolved by a name equal to this Guid's text.
                IoStationConfigFileView view = ServiceLocator.Instance.Resolve<IoStationConfigFileView>(Guid.ToString());
                IRegionManager regionManager = ServiceLocator.Instance.Resolve<IRegionManager>();

                // Turning IsActive off also turns KeepAlive off, and the view's KeepAlive is
                // cleared too, so the region may let the view go when it is removed.
                IsActive = false;
                view.KeepAlive = false;
                view.DataContext = null;

                // remove tab from main region ... this will delete also view 
                try
                {
                    if (regionManager.Regions["File"].Views.Contains(view))
                    {
                        regionManager.Regions["File"].Remove(view);
                    }
                }
                catch (ArgumentException)
                {
                    Trace.WriteLine("View was not registered");
                }

                try
                {
                    // The toolbox view is resolved under "T" followed by the Guid.
                    object viewT = ServiceLocator.Instance.Resolve<object>("T" + Guid.ToString());
                
                    if (regionManager.Regions["Toolbox"].Views.Contains(viewT))
                    {
                            regionManager.Regions["Toolbox"].Remove(viewT);
                    }
                }
                catch (ArgumentException)
                {
                    Trace.WriteLine("Toolbox View was not registered");
                }

                
                // Cleanup unsubscribes the close and save handlers and sets Iodb to null, so
                // handlers that read Iodb must not run for this instance afterwards.
                Cleanup();

                view.DataContext = null;

                view = null;

                // Forces a collection so the released view and its view model can be finalized.
                GC.Collect();
            }

        }

        #region validate content 
        
        private void CalculationDataVolumeIodb()
    	
		{
		    // For every IoDevice in the IODB the catalog device with the same OrderNumber is
		    // looked up, and its data areas are summed into a DeviceDataVolume.
		    List<DeviceDataVolume> deviceDataVolumes = new List<DeviceDataVolume>();
			List<IoDevice> iolddDevices = new List<IoDevice>();
			DeviceDataVolumeContainer deviceDataVolumeContainer = null;

			// The catalog's IoDevices, searched by order number below.
			IEnumerable<Device> devicesLDD = ServiceLocator.Instance.Resolve<ILddDataProvider>().GetAllDevices().Where(d => d is IoDevice);
			List<IoDevice> ioDevices = new List<IoDevice>();
			devicesLDD.ToList().ForEach(i => ioDevices.Add(i as IoDevice));

		   
		    // determine data volume for each Device
			foreach (var deviceContainer in Iodb.DeviceList.Where(x => x.Device is IoDevice).ToList())
			{
				var ioDevice = deviceContainer.Device;
				// First throws InvalidOperationException when no catalog device has that order
				// number.
				iolddDevices.Add(ioDevices.Where (x => x.OrderNumber == ioDevice.OrderNumber).First()); 
				
		    }

			

		    // The catalog copies, not the IODB copies, supply the data structure and timing
		    // lengths; two IODB entries of one type give two entries here.
		    foreach (IoDevice device in iolddDevices)
		    {
		        // total data volume for each data area type
		        ushort Input1Byte = 0;
		        ushort Input2Byte = 0;
		        ushort Input1Bit = 0;
		        ushort Output1Byte = 0;
		        ushort Output2Byte = 0;
		        ushort Output1Bit = 0;

		        // Each area adds BitLength × Multiplicity to the Byte part when Handling is Byte,
		        // and to the Virtual part otherwise; for example 8 bits × 2 with Byte handling
		        // gives 16.
		        foreach (DataArea datastructure in device.Io.DataStructure.DataArea)
		        {
		            //calculate BitLength x Multiplicity x Handling
		            ushort Virtual = 0;
		            ushort Byte = 0;

		            if (datastructure.Handling == DataStructureUnit.Byte)
		            {
		                // The ushort casts and sums wrap past 65535.
		                Byte = (ushort)(datastructure.BitLength * datastructure.Multiplicity);
		            }
		            else
		            {
		                Virtual = (ushort)(datastructure.BitLength * datastructure.Multiplicity);
		            }
					
		            //data area type 
		            switch (datastructure.Type)
		            {
		                // Safe, Output and Input areas use both parts. Status areas use only the
		                // Byte part, so a non-Byte Status area adds nothing.
		                case DataAreaTypes.Safe:
		                    Input2Byte += Virtual;
		                    Input1Byte += Byte;
		                    break;
		                case DataAreaTypes.Output:
		                    Output1Byte += Virtual;
		                    Output2Byte += Byte;
		                    break;
		                case DataAreaTypes.Input:
		                    Input1Bit += (ushort)(Byte + Virtual);
		                    break;
		                case DataAreaTypes.Status:
		                    Output1Bit += Byte;
		                    break;
		            }
		        }

		        // The DED and DAD lengths are multiplied by 8 before they are passed in.
		        var deviceDataVolume = new DeviceDataVolume(Input2Byte, Input1Byte, Input1Bit, Output1Byte, Output2Byte, Output1Bit, (ushort)((device.Io.IoTiming.DEDLength)*8), (ushort)((device.Io.IoTiming.DADLength)*8));
				deviceDataVolume.OrderNumber = device.OrderNumber;
		        // Convert.ToUInt16 throws when Id falls outside the ushort range.
		        deviceDataVolume.TypeID =Convert.ToUInt16(device.Id);
		        deviceDataVolume.SafetyLevel = Data.Enum.EnumUtils.ToString(device.SafetyLevel);

		        deviceDataVolumes.Add(deviceDataVolume);
		    }

			// With no IoDevices the container stays null, and Iodb.DeviceDataVolumeCol is set to
			// null.
			if (deviceDataVolumes.Any ()) {
						deviceDataVolumeContainer = new DeviceDataVolumeContainer (deviceDataVolumes);
				}

		    Iodb.DeviceDataVolumeCol = deviceDataVolumeContainer;
		}
    	/// <summary>
		/// Create all SIL2 digital output devices and adds them to the iodb
		/// <param name="DigitalSil2OutputRequirements">Dictionary of ranges with all channel requirements</param>
		/// <param name="ioDevices">List Containing all available Devices</param>
		/// <param name="DiDoDevices">a reference list to be filled with the required devices</param>
		/// <param name="range">the range to add devices for</param>
		/// <param name="min">the minimum Voltage of the range</param>
		/// <param name="max">the maximum Voltage of the range</param>
		/// </summary>
    	private static void CreateDigitalSil2Output(Dictionary<string, int> DigitalSil2OutputRequirements, List<IoDevice> ioDevices, List<DeviceContainer<IoDevice>> DiDoDevices,
    		string range, double min, double max)
    	{
			// Counts devices already gathered that pass the same filter as the output device, so
			// they reduce the number of outputs created.
			int alreadyPresent = DiDoDevices.Where(d =>
				d.Device.SafetyLevel == Data.Enum.SiLevel.SIL2 &&
				d.Device.Io.Direction == "2" &&
				d.Device.Io.Capability.DigitalOutputChannelCount > 0 &&
				(int)d.Device.Io.Configuration.DigitalOutputChannelVoltageMinimum <= (int)min &&
				(int)d.Device.Io.Configuration.DigitalOutputChannelVoltageMaximum >= (int)max).Count();

			// Requires SIL2, Direction "2", digital output channels and a voltage span covering
			// the range; the bounds are truncated to int, so 12.5 is compared as 12.
			var outputDevice = ioDevices.Where(d =>
				d.SafetyLevel == Data.Enum.SiLevel.SIL2 &&
				d.Io.Direction == "2" &&
				d.Io.Capability.DigitalOutputChannelCount > 0 &&
				(int)d.Io.Configuration.DigitalOutputChannelVoltageMinimum <= (int)min &&
				(int)d.Io.Configuration.DigitalOutputChannelVoltageMaximum >= (int)max);

			if (outputDevice.Count() > 0)
			{
				IoDevice device = outputDevice.FirstOrDefault();

				if (device.Io.Capability.DigitalOutputChannelCount > 0)
				{
					// Ceiling division: 20 channels on an 8-channel device gives (20 + 7) / 8 = 3;
					// with one matching device already present, 2 are added. A negative result
					// adds nothing.
					int numberOfDevices =
						(DigitalSil2OutputRequirements[range] + (device.Io.Capability.DigitalOutputChannelCount - 1)) / device.Io.Capability.DigitalOutputChannelCount;

					numberOfDevices -= alreadyPresent;

					for (int number = 0; number < numberOfDevices; number++)
					{
						DiDoDevices.Add(new DeviceContainer<IoDevice>(device.Clone() as IoDevice));

						// The device is added before the check, so the list holds
						// MaxIoDevicesTotal entries when the exception is thrown.
						if (DiDoDevices.Count >= ValidationRules.MaxIoDevicesTotal)
						{
							throw new InvalidOperationException();
						}
					}
				}
			}
    	}

		/// <summary>
		/// Create all SIL2 digital input devices and adds them to the iodb
		/// <param name="DigitalSil2InputRequirements">Dictionary of ranges with all channel requirements</param>
		/// <param name="ioDevices">List Containing all available Devices</param>
		/// <param name="DiDoDevices">a reference list to be filled with the required devices</param>
		/// <param name="range">the range to add devices for</param>
		/// <param name="min">the minimum Voltage of the range</param>
		/// <param name="max">the maximum Voltage of the range</param>
		/// </summary>
		private static void CreateDigitalSil2Input(Dictionary<string, int> DigitalSil2InputRequirements, List<IoDevice> ioDevices, List<DeviceContainer<IoDevice>> DiDoDevices,
			string range, double min, double max)
		{
			// Same filter as for outputs, but on digital input channels and the input voltage
			// span; no count of devices already present applies here.
			var outputDevice = ioDevices.Where(d =>
				d.SafetyLevel == Data.Enum.SiLevel.SIL2 &&
				d.Io.Direction == "2" &&
				d.Io.Capability.DigitalInputChannelCount > 0 &&
				(int)d.Io.Configuration.DigitalInputChannelVoltageMinimum <= (int)min &&
				(int)d.Io.Configuration.DigitalInputChannelVoltageMaximum >= (int)max);

			if (outputDevice.Count() > 0)
			{
				IoDevice device = outputDevice.FirstOrDefault();

				if (device.Io.Capability.DigitalInputChannelCount > 0)
				{
					// For example 11 channels on an 8-input device gives (11 + 7) / 8 = 2 devices.
					int numberOfDevices =
						(DigitalSil2InputRequirements[range] + (device.Io.Capability.DigitalInputChannelCount - 1)) / device.Io.Capability.DigitalInputChannelCount;

					for (int number = 0; number < numberOfDevices; number++)
					{
						DiDoDevices.Add(new DeviceContainer<IoDevice>(device.Clone() as IoDevice));

						if (DiDoDevices.Count >= ValidationRules.MaxIoDevicesTotal)
						{
							throw new InvalidOperationException();
						}
					}
				}
			}
		}

		/// <summary>
		/// Create all SIL0 digital output devices and adds them to the iodb
		/// <param name="ioDevices">List Containing all available Devices</param>
		/// <param name="deviceEntry">DeviceWizardEntry containing the required number, type and range</param>
		/// <param name="min">the minimum Voltage of the range</param>
		/// <param name="max">the maximum Voltage of the range</param>
		/// </summary>
		void CreateDigitalSil0Output(List<IoDevice> ioDevices, DeviceWizardEntry deviceEntry, double min, double max)
		{
			var outputDevice = ioDevices.Where(d =>
				d.SafetyLevel == Data.Enum.SiLevel.SIL0 &&
				d.Io.Direction == "1" &&
				d.Io.Capability.DigitalOutputChannelCount > 0 &&
				(int)d.Io.Configuration.DigitalOutputChannelVoltageMinimum <= (int)min &&
				(int)d.Io.Configuration.DigitalOutputChannelVoltageMaximum >= (int)max);

			if (outputDevice.Count() > 0)
			{
				IoDevice device = outputDevice.FirstOrDefault();

				if (device.Io.Capability.DigitalOutputChannelCount > 0)
				{
					// Ceiling division per wizard entry; entries with the same range are not
					// combined for SIL0.
					int numberOfDevices = (deviceEntry.Channels + (device.Io.Capability.DigitalOutputChannelCount - 1)) / device.Io.Capability.DigitalOutputChannelCount;

					for (int number = 0; number < numberOfDevices; number++)
					{
						// Each added device is a separate clone, so selection and errors are
						// tracked per instance.
						Iodb.Lines[0].Devices.Add(new DeviceContainer<Device>(device.Clone() as Device));

						if (Iodb.Lines[0].Devices.Count >= ValidationRules.MaxIoDevicesTotal)
						{
							throw new InvalidOperationException();
						}
					}
				}
			}
		}

		/// <summary>
		/// Create all SIL2 analog Input devices and adds them to the iodb
		/// <param name="ioDevices">List Containing all available Devices</param>
		/// <param name="DiDoDevices">a reference list to be filled with the required devices</param>
		/// <param name="range">the range to add devices for</param>
		/// </summary>
		private static void CreateAnalogSil2Input(Dictionary<string, int> AnalogSil2InputRequirements, List<IoDevice> ioDevices, List<DeviceContainer<IoDevice>> DiDoDevices,
			string range)
		{
			// The analog type derived from the range must equal the device's VoltageAnalogType;
			// the range is converted again for every candidate.
			var outputDevice = ioDevices.Where(d =>
				d.SafetyLevel == Data.Enum.SiLevel.SIL2 &&
				d.Io.Direction == "2" &&
				d.Io.Capability.AnalogInputChannelCount > 0 &&
				d.Io.Configuration.VoltageAnalogType == RangeToAnalogType(range));

			if (outputDevice.Count() > 0)
			{
				IoDevice device = outputDevice.FirstOrDefault();

				if (device.Io.Capability.AnalogInputChannelCount > 0)
				{
					int numberOfDevices = (AnalogSil2InputRequirements[range] + (device.Io.Capability.AnalogInputChannelCount - 1)) / device.Io.Capability.AnalogInputChannelCount;

					for (int number = 0; number < numberOfDevices; number++)
					{
						DiDoDevices.Add(new DeviceContainer<IoDevice>(device.Clone() as IoDevice));

						if (DiDoDevices.Count >= ValidationRules.MaxIoDevicesTotal)
						{
							throw new InvalidOperationException();
						}
					}
				}
			}
		}

		/// <summary>
		/// Create all SIL2 analog output devices, matched like CreateAnalogSil2Input on the output channels
		/// </summary>
		private static void CreateAnalogSil2Output(Dictionary<string, int> AnalogSil2OutputRequirements, List<IoDevice> ioDevices, List<DeviceContainer<IoDevice>> DiDoDevices,
			string range)
		{
			// Same filter on output channels; when no device matches, the count is 0 and nothing
			// is added.
			IoDevice device = ioDevices.FirstOrDefault(d =>
				d.SafetyLevel == Data.Enum.SiLevel.SIL2 &&
				d.Io.Direction == "2" &&
				d.Io.Capability.AnalogOutputChannelCount > 0 &&
				d.Io.Configuration.VoltageAnalogType == RangeToAnalogType(range));

			int numberOfDevices = device == null ? 0 :
				(AnalogSil2OutputRequirements[range] + (device.Io.Capability.AnalogOutputChannelCount - 1)) / device.Io.Capability.AnalogOutputChannelCount;

			for (int number = 0; number < numberOfDevices; number++)
			{
				DiDoDevices.Add(new DeviceContainer<IoDevice>(device.Clone() as IoDevice));

				if (DiDoDevices.Count >= ValidationRules.MaxIoDevicesTotal)
				{
					throw new InvalidOperationException();
				}
			}
		}

		/// <summary>
		/// Create all SIL0 Relay devices and adds them to the iodb
		/// <param name="ioDevices">List Containing all available Devices</param>
		/// <param name="deviceEntry">DeviceWizardEntry containing the required number, type and range</param>
		/// </summary>
		void CreateRelay(List<IoDevice> ioDevices, DeviceWizardEntry deviceEntry)
		{
			// Relay devices are matched only by SIL0, Direction "1" and at least one relay output;
			// the voltage range plays no part.
			var outputDevice = ioDevices.Where(d =>
				d.SafetyLevel == Data.Enum.SiLevel.SIL0 &&
				d.Io.Direction == "1" &&
				d.Io.Capability.RelaisOutputCount > 0);

			if (outputDevice.Count() > 0)
			{
				IoDevice device = outputDevice.FirstOrDefault();

				if (device.Io.Capability.RelaisOutputCount > 0)
				{
					// For example 10 relay channels on a 4-relay device gives (10 + 3) / 4 = 3
					// devices.
					int numberOfDevices = (deviceEntry.Channels + (device.Io.Capability.RelaisOutputCount - 1)) / device.Io.Capability.RelaisOutputCount;

					for (int number = 0; number < numberOfDevices; number++)
					{
						Iodb.Lines[0].Devices.Add(new DeviceContainer<Device>(device.Clone() as Device));

						if (Iodb.Lines[0].Devices.Count >= ValidationRules.MaxIoDevicesTotal)
						{
							throw new InvalidOperationException();
						}
					}
				}
			}
		}

		/// <summary>
		/// Create all SIL0 digital input devices and adds them to the iodb
		/// <param name="ioDevices">List Containing all available Devices</param>
		/// <param name="deviceEntry">DeviceWizardEntry containing the required number, type and range</param>
		/// <param name="min">the minimum Voltage of the range</param>
		/// <param name="max">the maximum Voltage of the range</param>
		/// </summary>
		void CreateDigitalSil0Input(List<IoDevice> ioDevices, DeviceWizardEntry deviceEntry, double min, double max)
		{
			// SIL0 inputs need Direction "0" and a digital input voltage span covering the range.
			var outputDevice = ioDevices.Where(d =>
				d.SafetyLevel == Data.Enum.SiLevel.SIL0 &&
				d.Io.Direction == "0" &&
				d.Io.Capability.DigitalInputChannelCount > 0 &&
				(int)d.Io.Configuration.DigitalInputChannelVoltageMinimum <= (int)min &&
				(int)d.Io.Configuration.DigitalInputChannelVoltageMaximum >= (int)max);

			if (outputDevice.Count() > 0)
			{
				IoDevice device = outputDevice.FirstOrDefault();

				if (device.Io.Capability.DigitalInputChannelCount > 0)
				{
					int numberOfDevices = (deviceEntry.Channels + (device.Io.Capability.DigitalInputChannelCount - 1)) / device.Io.Capability.DigitalInputChannelCount;

					for (int number = 0; number < numberOfDevices; number++)
					{
						Iodb.Lines[0].Devices.Add(new DeviceContainer<Device>(device.Clone() as Device));

						if (Iodb.Lines[0].Devices.Count >= ValidationRules.MaxIoDevicesTotal)
						{
							throw new InvalidOperationException();
						}
					}
				}
			}
		}

		/// <summary>
		/// Create all SIL0 analog output devices and adds them to the iodb
		/// <param name="ioDevices">List Containing all available Devices</param>
		/// <param name="deviceEntry">DeviceWizardEntry containing the required number, type and range</param>
		/// </summary>
		void CreateAnalogSil0Output(List<IoDevice> ioDevices, DeviceWizardEntry deviceEntry)
		{
			// SIL0 analog outputs need Direction "1" and the analog type of the entry's range.
			var outputDevice = ioDevices.Where(d =>
				d.SafetyLevel == Data.Enum.SiLevel.SIL0 &&
				d.Io.Direction == "1" &&
				d.Io.Capability.AnalogOutputChannelCount > 0 &&
				d.Io.Configuration.VoltageAnalogType == RangeToAnalogType(deviceEntry.SelectedRange));
			if (outputDevice.Count() > 0)
			{
				IoDevice device = outputDevice.FirstOrDefault();

				if (device.Io.Capability.AnalogOutputChannelCount > 0)
				{
					int numberOfDevices = (deviceEntry.Channels + (device.Io.Capability.AnalogOutputChannelCount - 1)) / device.Io.Capability.AnalogOutputChannelCount;

					for (int number = 0; number < numberOfDevices; number++)
					{
						Iodb.Lines[0].Devices.Add(new DeviceContainer<Device>(device.Clone() as Device));

						if (Iodb.Lines[0].Devices.Count >= ValidationRules.MaxIoDevicesTotal)
						{
							throw new InvalidOperationException();
						}
					}
				}
			}
		}
		/// <summary>
		/// Create all SIL0 analog input devices and adds them to the iodb
		/// <param name="ioDevices">List Containing all available Devices</param>
		/// <param name="deviceEntry">DeviceWizardEntry containing the required number, type and range</param>
		/// </summary>
		void CreateAnalogSil0Input(List<IoDevice> ioDevices, DeviceWizardEntry deviceEntry)
		{
			// SIL0 analog inputs need Direction "0" and the analog type of the entry's range.
			var outputDevice = ioDevices.Where(d =>
				d.SafetyLevel == Data.Enum.SiLevel.SIL0 &&
				d.Io.Direction == "0" &&
				d.Io.Capability.AnalogInputChannelCount > 0 &&
				d.Io.Configuration.VoltageAnalogType == RangeToAnalogType(deviceEntry.SelectedRange));
			if (outputDevice.Count() > 0)
			{
				IoDevice device = outputDevice.FirstOrDefault();

				if (device.Io.Capability.AnalogInputChannelCount > 0)
				{
					int numberOfDevices = (deviceEntry.Channels + (device.Io.Capability.AnalogInputChannelCount - 1)) / device.Io.Capability.AnalogInputChannelCount;

					for (int number = 0; number < numberOfDevices; number++)
					{
						Iodb.Lines[0].Devices.Add(new DeviceContainer<Device>(device.Clone() as Device));

						if (Iodb.Lines[0].Devices.Count >= ValidationRules.MaxIoDevicesTotal)
						{
							throw new InvalidOperationException();
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds the start coupler, every IoDevice and the end coupler of the line, then takes the
		/// first supply rated strictly above that load; with the list sorted ascending this is the
		/// smallest that fits. For example 2.3 A against 2 A, 4 A and 10 A picks 4 A; at 12 A none
		/// fits and the largest, 10 A, is used.
		/// </summary>
		private void DeterminePowerSupply(List<PowerSupplyDevice> supplies, int lineNumber)
        {
            double powerSupplyCurrent = 0;

            if (Iodb.Lines[lineNumber].StartCoupler != null)
            {
                powerSupplyCurrent += UnitConverter.GetCurrentInAmpere(Iodb.Lines[lineNumber].StartCoupler.Device.General.PowerConsumption.MaxCurrent, Iodb.Lines[lineNumber].StartCoupler.Device.General.PowerConsumption.CurrentUnit);
            }

            foreach(var dev in Iodb.Lines[lineNumber].Devices)
            {
                if (dev.Device is IoDevice)
                {
                    powerSupplyCurrent += UnitConverter.GetCurrentInAmpere(dev.Device.General.PowerConsumption.MaxCurrent, dev.Device.General.PowerConsumption.CurrentUnit);
                }
            }

            if (Iodb.Lines[lineNumber].EndCoupler != null)
            {
                powerSupplyCurrent += UnitConverter.GetCurrentInAmpere(Iodb.Lines[lineNumber].EndCoupler.Device.General.PowerConsumption.MaxCurrent, Iodb.Lines[lineNumber].EndCoupler.Device.General.PowerConsumption.CurrentUnit);
            }

            PowerSupplyDevice powerSupply = null;

            foreach (var candidate in supplies)
            {
                if (powerSupplyCurrent < GetPowerSupplyCurrent(candidate))
                {
                    powerSupply = candidate;
                    break;
                }
            }

            if (powerSupply == null)
            {
                powerSupply = supplies.OrderByDescending(p => GetPowerSupplyCurrent(p)).FirstOrDefault();
            }

            // A clone replaces any earlier start supply, leaving the catalog entry untouched.
            Iodb.Lines[lineNumber].StartPowerSupply = new DeviceContainer<Device>(powerSupply.Clone() as Device);
        }

        /// <summary>
        /// Sizes the supply at deviceIndex for the IoDevices from that index to the end plus the
        /// end coupler, leaving the start coupler out, and replaces that entry with the new choice.
        /// </summary>
        private void DetermineMultiplePowerSupply(List<PowerSupplyDevice> supplies, int lineNumber, int deviceIndex)
        {
            double powerSupplyCurrent = 0;

            for (int index = deviceIndex; index < Iodb.Lines[lineNumber].Devices.Count; index++)
            {
                if (Iodb.Lines[lineNumber].Devices[index].Device is IoDevice)
                {
                    powerSupplyCurrent += UnitConverter.GetCurrentInAmpere(Iodb.Lines[lineNumber].Devices[index].Device.General.PowerConsumption.MaxCurrent, Iodb.Lines[lineNumber].Devices[index].Device.General.PowerConsumption.CurrentUnit);
                }
            }

            if (Iodb.Lines[lineNumber].EndCoupler != null)
            {
                powerSupplyCurrent += UnitConverter.GetCurrentInAmpere(Iodb.Lines[lineNumber].EndCoupler.Device.General.PowerConsumption.MaxCurrent, Iodb.Lines[lineNumber].EndCoupler.Device.General.PowerConsumption.CurrentUnit);
            }

            PowerSupplyDevice powerSupply = null;

            foreach (var candidate in supplies)
            {
                if (powerSupplyCurrent < GetPowerSupplyCurrent(candidate))
                {
                    powerSupply = candidate;
                    break;
                }
            }

            if (powerSupply == null)
            {
                powerSupply = supplies.OrderByDescending(p => GetPowerSupplyCurrent(p)).FirstOrDefault();
            }

            // The entry at deviceIndex is overwritten, so it is expected to be the supply being
            // resized.
            Iodb.Lines[lineNumber].Devices[deviceIndex] = new DeviceContainer<Device>(powerSupply.Clone() as Device);
        }

        /// <summary>
        /// Inserts a supply before deviceIndex, sized for the IoDevices from that index on plus the
        /// end coupler, using the same first-fit-else-largest rule.
        /// </summary>
        private void InsertPowerSupply(List<PowerSupplyDevice> supplies, int lineNumber, int deviceIndex)
        {
            double powerSupplyCurrent = 0;

            for (int index = deviceIndex; index < Iodb.Lines[lineNumber].Devices.Count; index++)
            {
                if (Iodb.Lines[lineNumber].Devices[index].Device is IoDevice)
                {
                    powerSupplyCurrent += UnitConverter.GetCurrentInAmpere(Iodb.Lines[lineNumber].Devices[index].Device.General.PowerConsumption.MaxCurrent, Iodb.Lines[lineNumber].Devices[index].Device.General.PowerConsumption.CurrentUnit);
                }
            }

            if (Iodb.Lines[lineNumber].EndCoupler != null)
            {
                powerSupplyCurrent += UnitConverter.GetCurrentInAmpere(Iodb.Lines[lineNumber].EndCoupler.Device.General.PowerConsumption.MaxCurrent, Iodb.Lines[lineNumber].EndCoupler.Device.General.PowerConsumption.CurrentUnit);
            }

            PowerSupplyDevice powerSupply = null;

            foreach (var candidate in supplies)
            {
                if (powerSupplyCurrent < GetPowerSupplyCurrent(candidate))
                {
                    powerSupply = candidate;
                    break;
                }
            }

            if (powerSupply == null)
            {
                powerSupply = supplies.OrderByDescending(p => GetPowerSupplyCurrent(p)).FirstOrDefault();
            }

            Iodb.Lines[lineNumber].Devices.Insert(deviceIndex, new DeviceContainer<Device>(powerSupply.Clone() as Device));
        }

        /// <summary>
        /// The caller passes this line's own Devices collection, so indexes in diDoDevices match
        /// Iodb.Lines[lineIndex].Devices. Only the first device with errors is handled, by its
        /// first error code; the result is false when an error was found.
        /// </summary>
        private bool ValidLine(DeviceObservableCollection<DeviceContainer<Device>> diDoDevices, List<PowerSupplyDevice> supplies, int lineIndex)
        {
            DeviceContainer<Device> diDo = diDoDevices.FirstOrDefault(d => d.Errors.Count != 0);

            if (diDo != null)
            {
                int diDoIndex = diDoDevices.IndexOf(diDo);

                switch (diDo.Errors.FirstOrDefault())
                {
                    case ValidationErrors.ErrorCodes.InsufficientCurrent:
                    {
                        // Not enough current at that device: a supply goes in front of it, and
                        // then a length overflow caused by the insert is handled.
                        InsertPowerSupply(supplies, lineIndex, diDoIndex);

                        ValidLineMultiplePS(diDoDevices, supplies, lineIndex);

                        break;
                    }
                    case ValidationErrors.ErrorCodes.InvalidLineDeviceCount:
                    {
                        // do nothing
                        // loop is stopped and no movement to next line. overflow is handled elswhere
                        break;
                    }
                    default:
                    {
                        // The last line has no next line to take devices; its errors stay shown.
                        if (lineIndex + 1 >= Iodb.Lines.Count)
                        {
                            break;
                        }

                        // The new containers on the next line wrap the same Device objects;
                        // RemoveRange at that index is then called on this line's collection.
                        for (int index = diDoIndex; index < diDoDevices.Count; index++)
                        {
                            Iodb.Lines[lineIndex + 1].Devices.Add(new DeviceContainer<Device>(diDoDevices[index].Device));
                        }

                        Iodb.Lines[lineIndex].Devices.RemoveRange(diDoIndex);

                        // After the move this line needs an end coupler and, with a new load, a
                        // new start supply.
                        DetermineLineCoupler(Iodb.Lines[lineIndex], "end");

                        DeterminePowerSupply(supplies, lineIndex);

                        // When the end coupler's length error pushed one more device to the next
                        // line, the load changed again and the supply is sized once more.
                        if(!ValidLineWithLineCoupler(Iodb.Lines, lineIndex))
                        {
                            DeterminePowerSupply(supplies, lineIndex);
                        }

                        // Placed after the moves, so the next line's power pass counts its start
                        // coupler too.
                        DetermineLineCoupler(Iodb.Lines[lineIndex + 1], "start");

                        break;
                    }
                }

                return false;
            }

            return true;
        }

        private void ValidLineMultiplePS(DeviceObservableCollection<DeviceContainer<Device>> diDoDevices, List<PowerSupplyDevice> supplies, int lineIndex)
        {
            DeviceContainer<Device> diDo = diDoDevices.FirstOrDefault(d => d.Errors.Count != 0);

            if (diDo != null)
            {
                int diDoIndex = diDoDevices.IndexOf(diDo);

                switch (diDo.Errors.FirstOrDefault())
                {
                    // Only a length overflow is repaired here, and not in the last line. Any other
                    // error is left in place.
                    case ValidationErrors.ErrorCodes.InvalidLineLength when lineIndex + 1 < Iodb.Lines.Count:
                        {
                            for (int index = diDoIndex; index < diDoDevices.Count; index++)
                            {
                                Iodb.Lines[lineIndex + 1].Devices.Add(new DeviceContainer<Device>(diDoDevices[index].Device));
                            }

                            // RemoveRange at that index is called on this line, like the spill in
                            // ValidLine.
                            Iodb.Lines[lineIndex].Devices.RemoveRange(diDoIndex);

                            DetermineLineCoupler(Iodb.Lines[lineIndex], "end");

                            // The last supply still on this line is the one resized when the end
                            // coupler reports a length error.
                            var powerSupply = Iodb.Lines[lineIndex].Devices.LastOrDefault(x => x.Device is PowerSupplyDevice);
                            int powerSupplyIndex = Iodb.Lines[lineIndex].Devices.IndexOf(powerSupply);

                            if (!ValidLineWithLineCoupler(Iodb.Lines, lineIndex))
                            {
                                DetermineMultiplePowerSupply(supplies, lineIndex, powerSupplyIndex);
                            }

                            DetermineLineCoupler(Iodb.Lines[lineIndex + 1], "start");

                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Returns true when the line has no end coupler or its error is settled here.
        /// InsufficientCurrent removes a trailing supply and returns true; InvalidLineLength moves
        /// the last device to the front of the next line and returns false, so the callers size the
        /// supply again.
        /// </summary>
        private bool ValidLineWithLineCoupler(ObservableCollection<LineContainer> lines, int lineIndex)
        {
            if (lines[lineIndex].EndCoupler != null)
            {
                // A count, so lastindex - 1 is the last device of the line.
                int lastindex = lines[lineIndex].Devices.Count;

                switch (lines[lineIndex].EndCoupler.Errors.FirstOrDefault())
                {
                    case ValidationErrors.ErrorCodes.InsufficientCurrent:
                        {
                            // remove the last power supply
                            if(lines[lineIndex].Devices[lastindex-1].Device is PowerSupplyDevice)
                            {
                                Iodb.Lines[lineIndex].Devices.RemoveRange(lastindex-1);
                            }

                            return true;
                        }
                    case ValidationErrors.ErrorCodes.InvalidLineLength:
                        {

                            if (lines[lineIndex + 1].Devices != null)
                            {
                                // move pre to new line
                                Iodb.Lines[lineIndex + 1].Devices.Insert(0, new DeviceContainer<Device>(lines[lineIndex].Devices[lastindex - 1].Device));
                                Iodb.Lines[lineIndex].Devices.RemoveRange(lastindex-1);
                            }
                            else
                            {
                                Iodb.Lines[lineIndex + 1].Devices.Add(new DeviceContainer<Device>(lines[lineIndex].Devices[lastindex - 1].Device));

                            }

                            return false;
                        } 
                }

                return true;
            }

            return true;
        }

        /// <summary>
        /// Reads all line couplers from the catalog on each call and uses the first one; "end" sets
        /// EndCoupler, any other flag sets StartCoupler, replacing what was there.
        /// </summary>
        private void DetermineLineCoupler(LineContainer lineContainer, string flag)
        {
            List<LineCouplerDevice> lcDevices = new List<LineCouplerDevice>();

            ServiceLocator.Instance.Resolve<ILddDataProvider>().GetAllDevices()
                .Where(d => d is LineCouplerDevice)
                .ToList()
                .ForEach(i => lcDevices.Add(i as LineCouplerDevice));

            switch (flag)
            {
                case "end" :
                    {
                        lineContainer.EndCoupler = new DeviceContainer<Device>(lcDevices.FirstOrDefault().Clone() as Device);
                        break;
                    }
                default :
                    {
                        lineContainer.StartCoupler = new DeviceContainer<Device>(lcDevices.FirstOrDefault().Clone() as Device);
                        break;
                    }
            }
        }

        #endregion validate content

        /// <summary>
        /// Cleanup unsubscribes from the file events and releases the iodb
        /// </summary>
        private void Cleanup()
        {
            // The module command and delete subscriptions are not removed here.
            EventAggregator.GetEvent<CloseSelectedFileEvent>().Unsubscribe(OnCloseSelectedFile);
            EventAggregator.GetEvent<CloseAllFilesEvent>().Unsubscribe(OnCloseAllFiles);
            
            EventAggregator.GetEvent<SaveSelectedFileEvent>().Unsubscribe(OnSaveSelectedFile);
            EventAggregator.GetEvent<SaveSelectedFileAsEvent>().Unsubscribe(OnSaveSelectedFileAs);


            // Goes through the Iodb setter, which raises a change notification.
            Iodb = null;
        }

        #region private methods - validate / timing

        /// <summary>
        /// ValidateContent validates the iodb and updates weight, power consumption and line infos
        /// </summary>
        private void ValidateContent()
        {
            // The validator fills the line infos and returns weight and power, which are rounded
            // to two decimals before they are exposed.
            double _weight;
            double _powerConsumption;

            ObservableCollection<LineInfo> _lineInfoCol = new ObservableCollection<LineInfo>();

            IodbConstraintValidator.ValidateContent(Iodb, ref _lineInfoCol, out _weight, out _powerConsumption);

            SystemWeight = Math.Round(_weight,2);
            SystemPowerConsumption = Math.Round(_powerConsumption, 2);
            LineInfos = _lineInfoCol;

            DeviceContainer<Milatix.LionFramework.Data.Model.Device> error = Iodb.DeviceList.FirstOrDefault(d => d.Errors.Count != 0);
            Iodb.IsValid = (Iodb.DeviceList.Count > 0 && Iodb.Lines[0].StartPowerSupply != null && Iodb.Lines[0].StartCoupler != null) ? (error == null) : false;

            OnPropertyChanged("TotalDeviceCount");
            OnPropertyChanged("IoDeviceCount");

            // Content may have removed the selected device, so the selection flag and the delete
            // command's state are refreshed.
            IsDeviceSelected = (Iodb != null && Iodb.DeviceList.Where(d => d.IsSelected).Count() > 0);


        }

        /// <summary>
        /// Resets every toolbox module counter to 0, then gives each IODB entry, and the module
        /// with the same Device.Id, the number of entries of that Id. Three clones of one catalog
        /// device each get 3, and the module shows 3; modules not used stay 0.
        /// </summary>
        private void CalculateDeviceCount()
        {
            if (Iodb != null)
            {
                if(ToolboxViewModel != null)
                {
                    ToolboxViewModel.Modules.ToList().ForEach(m => m.DeviceCount = 0);
                }

                foreach (var deviceContainer in Iodb.DeviceList)
                {
                    deviceContainer.DeviceCount = Iodb.DeviceList.Where(d => d.Device.Id == deviceContainer.Device.Id).Count();

                    if (ToolboxViewModel != null)
                    {
                    DeviceContainer<Device> tmp = ToolboxViewModel.Modules.Where(d => d.Device.Id == deviceContainer.Device.Id).FirstOrDefault();

                    if (tmp != null)
                    {
                            tmp.DeviceCount = deviceContainer.DeviceCount;
                    }
                }
            }
        }
        }

        /// <summary>
        /// Clears every timing flag first, so an invalid IODB shows no timings; a valid one gets
        /// input and output times from the bus coupler cycles, the L-bus delay and each device's
        /// own cycle.
        /// </summary>
        private void CalculateTiming()
        {
            double lBusDelay = 0;

            IEnumerable<DeviceContainer<Device>> ioDeviceContainers = Iodb.DeviceList.Where(d => d.Device is IoDevice);

            ioDeviceContainers.ToList().ForEach(d => { d.IsInputTimingAvailable = d.IsOutputTimingAvailable = false; });

            if (!Iodb.IsValid)
            {
                return;
            }

            BusCouplerDevice busCoupler = Iodb.Lines[0].StartCoupler.Device as BusCouplerDevice;

            double cycleTimeAP1 = UnitConverter.GetTimeInMS(busCoupler.BusCoupler.BCTiming.CycleTimeAP1, busCoupler.BusCoupler.BCTiming.Unit);

            double cycleTimeAP2 = 0;

            if (busCoupler.BusCoupler.BCTiming.CycleTimeAP2Constant > 0)
            {
                cycleTimeAP2 = UnitConverter.GetTimeInMS(busCoupler.BusCoupler.BCTiming.CycleTimeAP2Constant, busCoupler.BusCoupler.BCTiming.Unit);
            }
            else
            {
                // The variable AP2 time is divided by IoDevice count / 4 + 1 in integer division,
                // for example 10 devices give 10 / 4 + 1 = 3, so 6 ms becomes 2 ms.
                cycleTimeAP2 = UnitConverter.GetTimeInMS(busCoupler.BusCoupler.BCTiming.CycleTimeAP2VariableFactor, busCoupler.BusCoupler.BCTiming.Unit) / (ioDeviceContainers.Count()/4+1);
            }

            AppProperties appProperties = ServiceLocator.Instance.Resolve<AppProperties>();

            int sil0HeaderLength = appProperties.Sil0HeaderLength;
            int sil2HeaderLength = appProperties.Sil2HeaderLength;
            double maxLBusTime = appProperties.MaxLBusTime_us;
            double timePerByte = appProperties.LBusTimePerByte_us;
            double lBusFactor = appProperties.LBusFactor;

            int sumOfBits = 0;

            foreach(var deviceContainer in ioDeviceContainers)
            {
                IoDevice device = deviceContainer.Device as IoDevice;

                if (device != null)
                {
                    // SIL0 uses the SIL0 header length and every other level the SIL2 header
                    // length; levels other than SIL0 and SIL2 add no bits in the switch.
                    int headerLength = device.SafetyLevel  == SiLevel.SIL0 ? sil0HeaderLength:sil2HeaderLength;
                    int deviceBitCount = 0;

                    switch(device.SafetyLevel)
                    {
                        case SiLevel.SIL0:
                        {
                            deviceBitCount = device.Io.IoTiming.PEDLength + device.Io.IoTiming.PADLength + device.Io.IoTiming.DEDLength + device.Io.IoTiming.DADLength;                            
                            deviceBitCount += 2 * headerLength;                                        
                            break;
                        }
                        case SiLevel.SIL2:
                        {
                            // SIL2 counts the four payload lengths twice; both levels add two
                            // headers.
                            deviceBitCount = 2*(device.Io.IoTiming.PEDLength + device.Io.IoTiming.PADLength + device.Io.IoTiming.DEDLength + device.Io.IoTiming.DADLength);                                                                        
                            deviceBitCount += 2 * headerLength;                                        
                            break;
                        }
                    }

                    sumOfBits += deviceBitCount;
                }
            }

            // Bus time in microseconds, never below MaxLBusTime_us, converted to milliseconds. For
            // example 400 bits × 1 µs × factor 1 = 400 against a 1000 µs minimum gives 1 ms.
            lBusDelay = Math.Max(lBusFactor*timePerByte*sumOfBits, maxLBusTime)/1000;

            foreach(var deviceContainer in ioDeviceContainers)
            {
                IoDevice device = deviceContainer.Device as IoDevice;

                if (device != null)
                {
                    if (device.Io.IoTiming.IoCycleTimeInput > 0)
                    {
                        double ioCycleTime = UnitConverter.GetTimeInMS(device.Io.IoTiming.IoCycleTimeInput, device.Io.IoTiming.Unit);
                        // For example AP1 2 ms + AP2 2 ms + bus 1 ms + a 3 ms input cycle gives an
                        // input time of 8 ms.
                        double ioDeviceTimeInput = cycleTimeAP1 + cycleTimeAP2 + lBusDelay + ioCycleTime;

                        deviceContainer.IsInputTimingAvailable = true;
                        deviceContainer.InputTiming = ioDeviceTimeInput;
                    }

                    if (device.Io.IoTiming.IoCycleTimeOutput > 0)
                    {
                        double ioCycleTime = UnitConverter.GetTimeInMS(device.Io.IoTiming.IoCycleTimeOutput, device.Io.IoTiming.Unit);
                        double ioDeviceTimeOutput = cycleTimeAP1 + cycleTimeAP2 + lBusDelay + ioCycleTime;

                        deviceContainer.IsOutputTimingAvailable = true;
                        deviceContainer.OutputTiming = ioDeviceTimeOutput;
                    }
                }
            }
        }
        #endregion

        #endregion

        #endregion

        #region logging
        /// <summary>
        /// Static logger for this type, used by the open, save, close and report paths.
        /// </summary>
        private static readonly ILogger log = LoggerProvider.LoggerFor(MethodInfo.GetCurrentMethod().DeclaringType);
        #endregion

    }
}
