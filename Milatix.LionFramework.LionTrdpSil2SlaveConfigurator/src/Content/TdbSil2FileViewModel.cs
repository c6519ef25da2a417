/*
 * Holds one open device as a document tab and ties it to the shell through events. Assigning
 * Filename reads the file (or builds an empty device), wraps it in a DeviceContainer and hands
 * that to the navigation view model. Dirty and content changes from the container redraw the tab
 * header, which republishes the file state to the shell while the tab is selected. The shell
 * events subscribed in the constructor are mostly filtered by this tab's Guid, and Cleanup
 * unsubscribes all of them once the tab closes or a load fails. Saving, closing, TDB export and
 * MULTIPROG output all pass through the device container, and the last two refuse to run on a file
 * with unsaved changes.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using System.Windows;
using Microsoft.Practices.Prism.Regions;
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Data.TrdpToTdb;
using Milatix.LionFramework.DataProviders.Tdb;
using Milatix.LionFramework.DataProviders.Trdp;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.Infrastructure.Logging;
using Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container;
using Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Definitions;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Content
{
    /// <summary>
    /// View model of one open TRDP device file shown as a document tab. It loads and saves the
    /// device XML, answers the shell's file events for its own Guid, exports the TDB and writes
    /// the MULTIPROG files.
    /// </summary>
    public class TdbSil2FileViewModel : TabViewModel, ITdbSil2FileViewModel
    {
        private static readonly ILogger log = LoggerProvider.LoggerFor(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// File names of the MULTIPROG files, written beside the device file.
        /// </summary>
        public const string TybFileName = "TRDPDataIdType.TYB";
        public const string NodePropertiesFileName = "NodeProperties.xml";

        /// <summary>
        /// Set by the DeviceContainer property, which attaches the dirty, content and collection
        /// handlers to it.
        /// </summary>
        private DeviceContainer _deviceContainer;
        /// <summary>
        /// Empty means a new, never saved device; null means the last load failed; otherwise it is
        /// the path the device was read from or last saved to.
        /// </summary>
        private string _filename = string.Empty;
        private bool _isSelected;
        /// <summary>
        /// Cleared by the first CloseFile, after which the teardown is not repeated and TDB export
        /// is refused.
        /// </summary>
        private bool _isActive = true;
        /// <summary>
        /// The dirty state at the last header build, so the header is only rebuilt when that state
        /// flips.
        /// </summary>
        private bool _lastDirtyState;

        public TdbSil2FileViewModel()
        {
            // The Guid tells this tab apart in shell events and is also the key under which its
            // file view ("Guid") and toolbox view ("T" + Guid) are resolved.
            Guid = Guid.NewGuid();
            // These six subscriptions last until Cleanup, which removes exactly the same six.
            EventAggregator.GetEvent<CloseSelectedFileEvent>().Subscribe(OnCloseSelectedFile);
            EventAggregator.GetEvent<CloseAllFilesEvent>().Subscribe(OnCloseAllFiles);
            EventAggregator.GetEvent<SaveSelectedFileEvent>().Subscribe(OnSaveSelectedFile);
            EventAggregator.GetEvent<SaveSelectedFileAsEvent>().Subscribe(OnSaveSelectedFileAs);
            EventAggregator.GetEvent<ExportTdbEvent>().Subscribe(OnExportTdb);
            EventAggregator.GetEvent<StartProcessForMultiProgEvent>().Subscribe(OnStartProcessForMultiProg);
        }

        #region Properties

        public ITdbSil2NavigationViewModel NavigationViewModel { get; set; }

        public object NavigationView { get; set; }

        public IRegionManager SubRegionManager { get; set; }

        public Guid Guid { get; private set; }

        public bool CanClose { get { return true; } }

        public bool CanFloat { get { return true; } }

        public bool IsActive { get { return _isActive; } }

        public int NewFileId { get; set; }

        public ResultSet OpenResults { get; private set; }

        public DeviceContainer DeviceContainer
        {
            get { return _deviceContainer; }
            private set
            {
                // Only the dirty and content handlers are moved off the old container.
                if (_deviceContainer != null)
                {
                    _deviceContainer.IsDirtyChanged -= OnDeviceIsDirtyChanged;
                    _deviceContainer.ContentChanged -= OnDeviceIsDirtyChanged;
                }
                _deviceContainer = value;
                // The value must not be null, as it is subscribed to right away. Both events go to
                // one handler, which ignores its argument and compares IsDirty with the last
                // header state.
                _deviceContainer.IsDirtyChanged += OnDeviceIsDirtyChanged;
                _deviceContainer.ContentChanged += OnDeviceIsDirtyChanged;
                _deviceContainer.BusInterfaces.CollectionChanged += OnBusInterfacesChanged;
                // Telegram collections that already exist are hooked here; ones that arrive later
                // are hooked in OnBusInterfacesChanged.
                foreach (var bi in _deviceContainer.BusInterfaces)
                    bi.Telegrams.CollectionChanged += OnTelegramsChanged;
                OnPropertyChanged("DeviceContainer");
            }
        }

        /// <summary>
        /// A replaced bus interface comes with new telegram containers, so the tree is rebuilt: its
        /// telegram entries would otherwise edit the replaced ones.
        /// </summary>
        private void OnBusInterfacesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // NewItems is null for Remove and Reset, so only added or replacing interfaces get
            // their telegram collections hooked.
            if (e.NewItems != null)
                foreach (BusInterfaceContainer bi in e.NewItems)
                    bi.Telegrams.CollectionChanged += OnTelegramsChanged;
            if (e.Action == NotifyCollectionChangedAction.Replace)
                OnTelegramsChanged(sender, e);
        }

        /// <summary>
        /// A telegram added, replaced or removed gets its navigation entry through a rebuild of the
        /// tree, which keeps the selection.
        /// </summary>
        private void OnTelegramsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Before a navigation view model is assigned, and after Cleanup, telegram changes are
            // ignored.
            if (NavigationViewModel != null)
                NavigationViewModel.UpdateTdbTree();
        }

        public bool IsNewFile
        {
            // A null filename, left after a failed load, does not count as a new file.
            get { return _filename != null && _filename.Length == 0; }
        }

        public bool IsDirty
        {
            // With no device loaded the tab is never dirty.
            get { return _deviceContainer != null && _deviceContainer.IsDirty; }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // The property change is only raised on a real change, but the publishing below
                // runs on every assignment of true.
                if (value != _isSelected)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
                // Publishing on every selection keeps the shell's current file and toolbox view in
                // step with this tab.
                if (_isSelected)
                {
                    PublishSelectedFilename();

                    // The first selection adds the toolbox view to its region and later ones only
                    // activate it. A missing region or view is traced so that selection still
                    // completes.
                    var mgr = ServiceLocator.Instance.Resolve<IRegionManager>();
                    var vTool = ServiceLocator.Instance.Resolve<object>("T" + Guid.ToString());
                    try
                    {
                        if (mgr != null && vTool != null)
                        {
                            if (!mgr.Regions["Toolbox"].Views.Contains(vTool))
                                mgr.Regions["Toolbox"].Add(vTool);
                            else
                                mgr.Regions["Toolbox"].Activate(vTool);
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Trace.WriteLine("Toolbox Navigation failed " + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Assigning a path loads the device file; an empty string creates a new device. After a
        /// failed load the filename is null, OpenResults holds the reason and the view model no
        /// longer answers file events (it stays marked selected and would otherwise answer the TDB export).
        /// </summary>
        public string Filename
        {
            get { return _filename; }
            set
            {
                // The path is stored before loading because ReadDevice takes it from the field.
                _filename = value;
                Device device;
                if (string.IsNullOrEmpty(_filename))
                {
                    device = CreateNewDevice();
                }
                else
                {
                    // A new result set is made for each file load, so OpenResults only holds the
                    // reasons for the latest attempt.
                    OpenResults = new ResultSet();
                    device = ReadDevice(_filename, OpenResults);
                    if (device == null)
                    {
                        // The failed view model drops its event subscriptions and navigation
                        // references, so it takes no part in later shell events.
                        _filename = null;
                        Cleanup();
                        return;
                    }
                }

                // A device the containers or the navigation tree cannot take fails as a failed read.
                try
                {
                    DeviceContainer = new DeviceContainer(device);
                    if (NavigationViewModel != null)
                        NavigationViewModel.DeviceContainer = DeviceContainer;
                }
                catch (Exception ex)
                {
                    log.Error("TRDP device not loaded", ex);
                    // A new device never creates OpenResults, so one is made here if the container
                    // or tree fails on it.
                    OpenResults = OpenResults ?? new ResultSet();
                    OpenResults.Add(new Result_TRDP_Load(ResultCondition.Error, ResultReason_TRDP_Load.ErrorFileRead, _filename, (ex.InnerException ?? ex).Message));
                    _filename = null;
                    Cleanup();
                    return;
                }

                // The notification and the header update happen only after a successful load.
                OnPropertyChanged("Filename");
                UpdateHeader();
            }
        }

        #endregion

        #region Load and save

        /// <summary>
        /// A new SIL2 slave device: version 1.0, no datasets, bus interfaces or telegrams.
        /// </summary>
        public static Device CreateNewDevice()
        {
            // Bus interfaces and datasets start as empty arrays rather than null, and the target
            // type marks the device as a LionSil2_BC.
            return new Device
            {
                TargetDeviceType = new TargetDeviceType { Type = TargetDevice.LionSil2_BC },
                DeviceConfiguration = new DeviceConfiguration(),
                BusInterfaces = new BusInterface[0],
                DataSets = new DataSet[0],
                LBus2Config = new LBus2Config
                {
                    TdbVersion = new TdbVersion { MajorVersion = 1, MinorVersion = 0, ConfigurationName = string.Empty },
                    FileProtection = new FileProtection(),
                },
            };
        }

        /// <summary>
        /// Returns null on every failure, and each failure adds exactly one load result naming the
        /// file: missing file, nothing read, or an exception.
        /// </summary>
        private static Device ReadDevice(string filename, ResultSet results)
        {
            if (!File.Exists(filename))
            {
                results.Add(new Result_TRDP_Load(ResultCondition.Error, ResultReason_TRDP_Load.CantOpenFile, filename, "file not found"));
                return null;
            }

            try
            {
                // A registered provider is used if there is one; otherwise a DeviceDataProvider is
                // created.
                var provider = ServiceLocator.Instance.Resolve<IDeviceDataProvider>() ?? new DeviceDataProvider();
                Device device = provider.Read(filename);
                if (device == null)
                    results.Add(new Result_TRDP_Load(ResultCondition.Error, ResultReason_TRDP_Load.ErrorFileRead, filename, "no TRDP device found"));
                return device;
            }
            catch (Exception ex)
            {
                log.InfoFormat("TRDP file {0} not loaded: {1}", filename, ex.Message);
                // The message of the inner exception is reported when there is one, else that of
                // the exception itself.
                results.Add(new Result_TRDP_Load(ResultCondition.Error, ResultReason_TRDP_Load.ErrorFileRead, filename, (ex.InnerException ?? ex).Message));
                return null;
            }
        }

        /// <summary>
        /// An empty or null name returns without saving or any message.
        /// </summary>
        protected void SaveFile(string filename)
        {
            if (string.IsNullOrEmpty(filename))
                return;

            // Limit breaches only warn here and the save still goes ahead, whereas CheckLimits
            // stops export and MULTIPROG output.
            string limitMessage = DatasetsHelper.checkConfigurationSettings(DeviceContainer);
            if (!string.IsNullOrEmpty(limitMessage))
                MessageBox.Show(limitMessage, "Configuration limits", MessageBoxButton.OK, MessageBoxImage.Warning);

            // Diagnostic datasets are written into the device model before saving, so they are
            // part of the file.
            DeviceContainer.ApplyDiagnosticDatasets();
            DeviceContainer.SaveDevice(filename);
            // Failure is detected by the container still being dirty after SaveDevice; the path
            // and header then stay as they were.
            if (IsDirty)
            {
                MessageBox.Show("Can't save TRDP file " + filename, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // Taking the new path here is what moves the tab to a save-as target, for example from
            // "New 2" to the chosen file.
            _filename = filename;
            log.InfoFormat("TRDP file {0} saved", filename);

            OnPropertyChanged("Filename");
            UpdateHeader();
        }

        #endregion

        #region Shell file protocol

        private string DisplayName
        {
            // For NewFileId 3 this is the new-file tag, a space and "3"; for a saved file it is
            // the full path.
            get { return IsNewFile ? ModuleDefinitions.NewFileTag + " " + NewFileId.ToString() : _filename; }
        }

        private string SuggestedName
        {
            get { return IsNewFile ? DisplayName + ModuleDefinitions.FileExtension : _filename; }
        }

        private void PublishSelectedFilename()
        {
            // A new file is reported with the bare tag, without its number.
            EventAggregator.GetEvent<SelectedFilenameChangedEvent>().Publish(new SelectedFilenameChangedEvent
            {
                Filename = IsNewFile ? ModuleDefinitions.NewFileTag : Filename,
                IsDirty = IsDirty,
                Guid = Guid,
                ModuleID = ModuleDefinitions.ModuleId,
                SaveFileFilter = ModuleDefinitions.FileFilter,
                SuggestedName = SuggestedName
            });
        }

        private void PublishSaveRequest()
        {
            EventAggregator.GetEvent<SaveRequest>().Publish(new SaveRequest
            {
                Guid = Guid,
                Filename = DisplayName,
                IsNewFile = IsNewFile,
                SaveAsFilter = ModuleDefinitions.FileFilter,
                SuggestedName = SuggestedName
            });
        }

        /// <summary>
        /// Content changes that leave the dirty flag as it was cause no header rebuild.
        /// </summary>
        private void OnDeviceIsDirtyChanged(bool dirty)
        {
            if (IsDirty != _lastDirtyState)
                UpdateHeader();
        }

        /// <summary>
        /// The tab header is the file name, or the new-file tag with its number, and a trailing "*"
        /// while unsaved changes exist.
        /// </summary>
        protected void UpdateHeader()
        {
            // The state is stored first so the next dirty notification compares against what this
            // header shows.
            _lastDirtyState = IsDirty;
            // A saved file shows only its file name, e.g. "brake.xml" for "C:\cfg\brake.xml",
            // becoming "brake.xml*" while dirty.
            string name = IsNewFile ? DisplayName : Path.GetFileName(_filename);
            Header = name + (IsDirty ? "*" : " ");
            if (IsSelected)
                PublishSelectedFilename();
        }

        /// <summary>
        /// Three cases of SaveBeforeClose: null asks the shell (only when dirty), true saves and
        /// then closes, false closes without saving.
        /// </summary>
        protected void OnCloseSelectedFile(CloseSelectedFileEvent eventInfo)
        {
            if (eventInfo.Guid != Guid)
                return;

            // SaveBeforeClose null: the user was not asked yet, so the shell is asked to.
            if (IsDirty && !eventInfo.SaveBeforeClose.HasValue)
            {
                PublishSaveRequest();
                return;
            }

            if (eventInfo.SaveBeforeClose == true)
            {
                // A save-as name from the shell takes precedence over the current path.
                SaveFile(string.IsNullOrEmpty(eventInfo.SaveAsFilename) ? _filename : eventInfo.SaveAsFilename);
                // A save that failed leaves the device dirty, and the file stays open.
                if (IsDirty)
                    return;
            }
            CloseFile();
        }

        /// <summary>
        /// Not filtered by Guid: every open tab answers, clean tabs close at once and dirty ones
        /// ask the shell first.
        /// </summary>
        protected void OnCloseAllFiles(CloseAllFilesEvent eventInfo)
        {
            if (IsDirty)
                PublishSaveRequest();
            else
                CloseFile();
        }

        protected void OnSaveSelectedFile(SaveSelectedFileEvent eventInfo)
        {
            if (eventInfo.Guid != Guid)
                return;

            // A new file has no path yet, so the shell is asked for a name.
            if (string.IsNullOrEmpty(_filename))
                EventAggregator.GetEvent<SaveSelectedFileAsRequestEvent>().Publish(new SaveSelectedFileAsRequestEvent
                {
                    SaveAsFilter = ModuleDefinitions.FileFilter,
                    SuggestedName = SuggestedName
                });
            else
                SaveFile(_filename);
        }

        protected void OnSaveSelectedFileAs(SaveSelectedFileAsEvent eventInfo)
        {
            // Other tabs ignore the event; the name is passed on to SaveFile unchecked.
            if (eventInfo.Guid == Guid)
                SaveFile(eventInfo.Filename);
        }

        protected void CloseFile()
        {
            // The closed event goes out on every call, before the guard below.
            EventAggregator.GetEvent<FileClosedEvent>().Publish(new FileClosedEvent { Guid = Guid, IsSelected = IsSelected });

            // IsActive guards the teardown, so a second close does nothing.
            if (!_isActive)
                return;
            _isActive = false;

            var mgr = ServiceLocator.Instance.Resolve<IRegionManager>();
            var fileView = ServiceLocator.Instance.Resolve<TdbSil2FileView>(Guid.ToString());
            var vTool = ServiceLocator.Instance.Resolve<object>("T" + Guid.ToString());
            try
            {
                // Views are only removed if they are still in their regions; an unregistered view
                // raises ArgumentException, which is traced and ignored.
                if (fileView != null && mgr.Regions["File"].Views.Contains(fileView))
                    mgr.Regions["File"].Remove(fileView);
                if (vTool != null && mgr.Regions["Toolbox"].Views.Contains(vTool))
                    mgr.Regions["Toolbox"].Remove(vTool);
            }
            catch (ArgumentException ex)
            {
                System.Diagnostics.Trace.WriteLine("View was not registered " + ex.Message);
            }

            // Cleanup runs after the views are gone, so the closed tab answers no further events.
            Cleanup();
        }

        private void Cleanup()
        {
            EventAggregator.GetEvent<CloseSelectedFileEvent>().Unsubscribe(OnCloseSelectedFile);
            EventAggregator.GetEvent<CloseAllFilesEvent>().Unsubscribe(OnCloseAllFiles);
            EventAggregator.GetEvent<SaveSelectedFileEvent>().Unsubscribe(OnSaveSelectedFile);
            EventAggregator.GetEvent<SaveSelectedFileAsEvent>().Unsubscribe(OnSaveSelectedFileAs);
            EventAggregator.GetEvent<ExportTdbEvent>().Unsubscribe(OnExportTdb);
            EventAggregator.GetEvent<StartProcessForMultiProgEvent>().Unsubscribe(OnStartProcessForMultiProg);
            // Clearing the navigation view model also stops OnTelegramsChanged from rebuilding the
            // tree.
            NavigationView = null;
            NavigationViewModel = null;
        }

        #endregion

        #region Export TDB and MULTIPROG files

        /// <summary>
        /// The header view publishes the event without naming the file, so only the selected tab
        /// answers it.
        /// </summary>
        protected void OnExportTdb(ExportTdbEvent eventInfo)
        {
            // A closed tab that still reads as selected is kept out by the active check.
            if (!IsSelected || !_isActive)
                return;

            // The export writes all edits into the device, so unsaved edits are saved first.
            if (IsDirty)
            {
                MessageBox.Show("Please save the TRDP file before exporting the TDB.", "Export TDB", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // Unlike saving, an exceeded limit blocks the export.
            if (!CheckLimits())
                return;

            var dlg = new Microsoft.Win32.SaveFileDialog
            {
                Filter = "TDB Files (*.tdb)|*.tdb|All Files (*.*)|*.*",
                DefaultExt = ".tdb",
                FileName = Path.GetFileNameWithoutExtension(IsNewFile ? DisplayName : _filename) + ".tdb"
            };
            // ShowDialog returns a nullable bool, so both cancel (false) and null abort.
            if (dlg.ShowDialog() != true)
                return;

            try
            {
                // Errors from applying, converting or writing surface here and are shown instead
                // of propagating.
                ExportTdb(DeviceContainer, dlg.FileName);
                MessageBox.Show("TDB file " + dlg.FileName + " exported.", "Export TDB", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                log.InfoFormat("TDB export to {0} failed: {1}", dlg.FileName, ex.Message);
                MessageBox.Show("TDB file could not be exported: " + ex.Message, "Export TDB", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Applies all edits to the device and writes it as TDB through the TRDP to TDB converter.
        /// </summary>
        public static void ExportTdb(DeviceContainer device, string path)
        {
            // Diagnostic datasets are applied first, then the device and its children, so
            // device.Entity carries every edit when it is converted.
            device.ApplyDiagnosticDatasets();
            device.ApplyChanges();
            device.ApplyChangesForChildren();
            var content = TrdpTdbConverter.Convert(device.Entity);
            // A registered TDB provider is used if there is one; otherwise a TdbDataProvider is
            // created. Write errors propagate to the caller.
            var provider = ServiceLocator.Instance.Resolve<ITdbDataProvider>() ?? new TdbDataProvider();
            provider.Write(content, path);
        }

        /// <summary>
        /// Writes the MULTIPROG type file and the node properties beside the saved device file.
        /// </summary>
        protected void OnStartProcessForMultiProg(StartProcessForMultiProgEvent eventInfo)
        {
            // The event also carries a module id, so both it and the Guid must match before this
            // tab acts.
            if (eventInfo.ModuleId != ModuleDefinitions.ModuleId || eventInfo.Guid != Guid)
                return;

            // The output files are built from the device and placed beside the saved file, so a
            // new or modified file is refused first.
            if (string.IsNullOrEmpty(_filename) || IsDirty)
            {
                MessageBox.Show("Please save the TRDP file first.", "MULTIPROG", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            if (!CheckLimits())
                return;

            // GetFullPath resolves a relative path against the current directory before its folder
            // is taken.
            string dir = Path.GetDirectoryName(Path.GetFullPath(_filename));
            // The node properties file is written first and takes the tab Guid; the type file is
            // then built from the device container.
            TrdpDataIdTypeTextGenerator.GreateNodePropsFileStructure(Path.Combine(dir, NodePropertiesFileName), Guid);
            TrdpDataIdTypeTextGenerator.GreateTYBFileStructure(Path.Combine(dir, TybFileName), DeviceContainer);
        }

        private bool CheckLimits()
        {
            // A null or empty message means every limit holds; any other text is shown as an error
            // and blocks the caller.
            string limitMessage = DatasetsHelper.checkConfigurationSettings(DeviceContainer);
            if (string.IsNullOrEmpty(limitMessage))
                return true;
            MessageBox.Show(limitMessage, "Configuration limits", MessageBoxButton.OK, MessageBoxImage.Error);
            return false;
        }

        #endregion
    }
}
