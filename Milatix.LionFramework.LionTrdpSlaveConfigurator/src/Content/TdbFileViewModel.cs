using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows;
using Microsoft.Practices.Prism.Regions;
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.DataProviders.Trdp;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.Infrastructure.Logging;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Container;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Definitions;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
    /// <summary>
    /// View model of one open TRDP slave file shown as a document tab. It loads and saves the
    /// device XML, answers the shell's file events for its own Guid, exports the TDB and shows the
    /// PDF report.
    /// </summary>
    public class TdbFileViewModel : TabViewModel, ITdbFileViewModel
    {
        private static readonly ILogger log = LoggerProvider.LoggerFor(MethodBase.GetCurrentMethod().DeclaringType);

        private DeviceContainer _deviceContainer;
        private string _filename = string.Empty;
        private bool _isSelected;
        private bool _isActive = true;
        private bool _lastDirtyState;
        private ReportWindow _reportWindow;
        private bool _reportIsDirty = true;

        public TdbFileViewModel()
        {
            Guid = Guid.NewGuid();
            EventAggregator.GetEvent<CloseSelectedFileEvent>().Subscribe(OnCloseSelectedFile);
            EventAggregator.GetEvent<CloseAllFilesEvent>().Subscribe(OnCloseAllFiles);
            EventAggregator.GetEvent<SaveSelectedFileEvent>().Subscribe(OnSaveSelectedFile);
            EventAggregator.GetEvent<SaveSelectedFileAsEvent>().Subscribe(OnSaveSelectedFileAs);
            EventAggregator.GetEvent<ModuleCommandEvent>().Subscribe(OnModuleCommand);
            EventAggregator.GetEvent<ExportTdbEvent>().Subscribe(OnExportTdb);
        }

        #region Properties

        public ITdbNavigationViewModel NavigationViewModel { get; set; }

        public object NavigationView { get; set; }

        public IRegionManager SubRegionManager { get; set; }

        public Guid Guid { get; private set; }

        public bool CanClose => true;

        public bool CanFloat => true;

        public bool IsActive => _isActive;

        public int NewFileId { get; set; }

        public ResultSet OpenResults { get; private set; }

        public DeviceContainer DeviceContainer
        {
            get { return _deviceContainer; }
            private set
            {
                if (_deviceContainer != null)
                {
                    _deviceContainer.IsDirtyChanged -= OnDeviceIsDirtyChanged;
                    _deviceContainer.ContentChanged -= OnDeviceIsDirtyChanged;
                }
                _deviceContainer = value;
                _deviceContainer.IsDirtyChanged += OnDeviceIsDirtyChanged;
                _deviceContainer.ContentChanged += OnDeviceIsDirtyChanged;
                OnPropertyChanged("DeviceContainer");
            }
        }

        public bool IsNewFile => _filename != null && _filename.Length == 0;

        public bool IsDirty => _deviceContainer != null && _deviceContainer.IsDirty;

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (value != _isSelected)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
                // Publishing on every selection keeps the shell's current file and the toolbox
                // view in step with this tab.
                if (_isSelected)
                {
                    PublishSelectedFilename();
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
                _filename = value;
                Device device;
                if (string.IsNullOrEmpty(_filename))
                {
                    device = CreateNewDevice();
                }
                else
                {
                    OpenResults = new ResultSet();
                    device = ReadDevice(_filename, OpenResults);
                    if (device == null)
                    {
                        _filename = null;
                        Cleanup();
                        return;
                    }
                }

                try
                {
                    DeviceContainer = new DeviceContainer(device);
                }
                catch (Exception ex)
                {
                    log.Error("TRDP device not loaded", ex);
                    OpenResults = OpenResults ?? new ResultSet();
                    OpenResults.Add(new Result_TRDP_Load(ResultCondition.Error, ResultReason_TRDP_Load.ErrorFileRead, _filename, (ex.InnerException ?? ex).Message));
                    _filename = null;
                    Cleanup();
                    return;
                }
                if (NavigationViewModel != null)
                    NavigationViewModel.DeviceContainer = DeviceContainer;

                OnPropertyChanged("Filename");
                UpdateHeader();
            }
        }

        #endregion

        #region Load and save

        /// <summary>
        /// A new TRDP slave device: version 1.0, no data sets, bus interfaces or telegrams.
        /// </summary>
        public static Device CreateNewDevice()
        {
            return new Device
            {
                TargetDeviceType = new TargetDeviceType { Type = TargetDevice.SIL0 },
                BusInterfaces = new BusInterface[0],
                DataSets = new DataSet[0],
                ComParameters = new ComParameter[0],
                LBus2Config = new LBus2Config
                {
                    TdbVersion = new TdbVersion { MajorVersion = 1, MinorVersion = 0, ConfigurationName = string.Empty },
                    FileProtection = new FileProtection(),
                },
            };
        }

        private static Device ReadDevice(string filename, ResultSet results)
        {
            if (!File.Exists(filename))
            {
                results.Add(new Result_TRDP_Load(ResultCondition.Error, ResultReason_TRDP_Load.CantOpenFile, filename, "file not found"));
                return null;
            }
            try
            {
                var provider = ServiceLocator.Instance.Resolve<IDeviceDataProvider>() ?? new DeviceDataProvider();
                Device device = provider.Read(filename);
                if (device == null)
                    results.Add(new Result_TRDP_Load(ResultCondition.Error, ResultReason_TRDP_Load.ErrorFileRead, filename, "no TRDP device found"));
                return device;
            }
            catch (Exception ex)
            {
                log.Info("TRDP file " + filename + " not loaded: " + ex.Message);
                results.Add(new Result_TRDP_Load(ResultCondition.Error, ResultReason_TRDP_Load.ErrorFileRead, filename, (ex.InnerException ?? ex).Message));
                return null;
            }
        }

        /// <summary>
        /// A configuration beyond the limits of the target is saved all the same, after a warning.
        /// </summary>
        protected void SaveFile(string filename)
        {
            if (string.IsNullOrEmpty(filename))
                return;

            string limitMessage = DatasetsHelper.checkConfigurationSettings(DeviceContainer);
            if (!string.IsNullOrEmpty(limitMessage))
                MessageBox.Show(limitMessage, "Configuration limits", MessageBoxButton.OK, MessageBoxImage.Warning);

            DeviceContainer.SaveDevice(filename);
            if (IsDirty)
            {
                MessageBox.Show("Can't save TRDP file " + filename, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            _filename = filename;
            log.Info("TRDP file " + filename + " saved");
            OnPropertyChanged("Filename");
            UpdateHeader();
        }

        #endregion

        #region Shell file protocol

        private string DisplayName => IsNewFile ? ModuleDefinitions.NewFileTag + " " + NewFileId.ToString() : _filename;

        private string SuggestedName => IsNewFile ? DisplayName + ModuleDefinitions.FileExtension : _filename;

        private void PublishSelectedFilename()
        {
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

        private void OnDeviceIsDirtyChanged(bool dirty)
        {
            _reportIsDirty = true;
            if (_reportWindow != null)
                _reportWindow.ViewModel.IsRefreshAvail = true;
            if (IsDirty != _lastDirtyState)
                UpdateHeader();
        }

        /// <summary>
        /// The tab header is the file name, or the new-file tag with its number, and a trailing
        /// "*" while unsaved changes exist.
        /// </summary>
        protected void UpdateHeader()
        {
            _lastDirtyState = IsDirty;
            string name = IsNewFile ? DisplayName : Path.GetFileName(_filename);
            Header = name + (IsDirty ? "*" : " ");
            if (IsSelected)
                PublishSelectedFilename();
            if (_reportWindow != null)
                _reportWindow.Title = "TRDP Report: " + Header;
        }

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
                SaveFile(string.IsNullOrEmpty(eventInfo.SaveAsFilename) ? _filename : eventInfo.SaveAsFilename);
                // A save that failed leaves the device dirty, and the file stays open.
                if (IsDirty)
                    return;
            }
            CloseFile();
        }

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
            if (eventInfo.Guid == Guid)
                SaveFile(eventInfo.Filename);
        }

        protected void OnModuleCommand(ModuleCommandEvent eventInfo)
        {
            // Module command 0 shows the PDF report of this file.
            if (eventInfo.ModuleId == ModuleDefinitions.ModuleId && eventInfo.Guid == Guid && eventInfo.ModuleCommandId == 0)
                CreateReport("Creating report");
        }

        protected void CloseFile()
        {
            EventAggregator.GetEvent<FileClosedEvent>().Publish(new FileClosedEvent { Guid = Guid, IsSelected = IsSelected });

            // IsActive guards the teardown, so a second close does nothing.
            if (!_isActive)
                return;
            _isActive = false;

            var mgr = ServiceLocator.Instance.Resolve<IRegionManager>();
            var fileView = ServiceLocator.Instance.Resolve<TdbFileView>(Guid.ToString());
            var vTool = ServiceLocator.Instance.Resolve<object>("T" + Guid.ToString());
            try
            {
                if (fileView != null && mgr.Regions["File"].Views.Contains(fileView))
                    mgr.Regions["File"].Remove(fileView);
                if (vTool != null && mgr.Regions["Toolbox"].Views.Contains(vTool))
                    mgr.Regions["Toolbox"].Remove(vTool);
            }
            catch (ArgumentException ex)
            {
                System.Diagnostics.Trace.WriteLine("View was not registered " + ex.Message);
            }
            if (_reportWindow != null)
                _reportWindow.Close();
            Cleanup();
        }

        private void Cleanup()
        {
            EventAggregator.GetEvent<CloseSelectedFileEvent>().Unsubscribe(OnCloseSelectedFile);
            EventAggregator.GetEvent<CloseAllFilesEvent>().Unsubscribe(OnCloseAllFiles);
            EventAggregator.GetEvent<SaveSelectedFileEvent>().Unsubscribe(OnSaveSelectedFile);
            EventAggregator.GetEvent<SaveSelectedFileAsEvent>().Unsubscribe(OnSaveSelectedFileAs);
            EventAggregator.GetEvent<ModuleCommandEvent>().Unsubscribe(OnModuleCommand);
            EventAggregator.GetEvent<ExportTdbEvent>().Unsubscribe(OnExportTdb);
            NavigationView = null;
            NavigationViewModel = null;
        }

        #endregion

        #region Export TDB

        /// <summary>
        /// The header view publishes the event without naming the file, so only the selected tab
        /// answers it.
        /// </summary>
        protected void OnExportTdb(ExportTdbEvent eventInfo)
        {
            if (!IsSelected || !_isActive)
                return;

            var dlg = new Microsoft.Win32.SaveFileDialog
            {
                Filter = ModuleDefinitions.TdbFileFilter,
                DefaultExt = ".tdb",
                FileName = Path.GetFileNameWithoutExtension(IsNewFile ? DisplayName : _filename) + ".tdb"
            };
            if (dlg.ShowDialog() != true)
                return;

            try
            {
                string limitMessage = TdbExportHandler.Export(DeviceContainer, dlg.FileName);
                if (!string.IsNullOrEmpty(limitMessage))
                    MessageBox.Show(limitMessage, "Configuration limits", MessageBoxButton.OK, MessageBoxImage.Error);
                else
                    MessageBox.Show("TDB file " + dlg.FileName + " exported.", "Export TDB", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                log.Error("TDB export to " + dlg.FileName + " failed", ex);
                MessageBox.Show("TDB file could not be exported: " + ex.Message, "Export TDB", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion

        #region Report

        /// <summary>
        /// Writes the report of the current state to a temp file on a pool thread and shows it in
        /// this file's report window.
        /// </summary>
        protected void CreateReport(string reason)
        {
            string tmp = Path.GetTempFileName();
            DeviceContainer.ApplyAllChangesKeepDirty();
            Device device = DeviceContainer.Entity;
            string source = IsNewFile ? DisplayName : _filename;
            WaitForReport.CreateSplashScreen(reason);

            System.Threading.ThreadPool.QueueUserWorkItem(delegate
            {
                Exception error = null;
                try
                {
                    TrdpPdfReportGenerator.CreateReport(tmp, device, source);
                }
                catch (Exception ex)
                {
                    error = ex;
                }

                Application.Current.Dispatch(() =>
                {
                    EventAggregator.GetEvent<SplashScreenCloseEvent>().Publish(new SplashScreenCloseEvent());
                    if (error != null)
                    {
                        log.Error("TRDP report not created", error);
                        MessageBox.Show("TRDP Report cannot be created: " + error.Message);
                        return;
                    }
                    ShowReport(tmp);
                });
            });
        }

        private void ShowReport(string pdf)
        {
            IReportViewModel vm;
            if (_reportWindow == null || !_reportWindow.IsVisible)
            {
                vm = ServiceLocator.Instance.Resolve<IReportViewModel>();
                vm.PdfFile = new Uri(pdf, UriKind.Absolute);
                vm.Title = "TRDP Report: " + Header;
                vm.IsInfoBarVisible = false;
                vm.CloseWindow -= ReportViewModel_CloseWindow;
                vm.CloseWindow += ReportViewModel_CloseWindow;
                vm.UpdateReport -= ReportViewModel_UpdateReport;
                vm.UpdateReport += ReportViewModel_UpdateReport;
                var v = new ReportView(vm) { Name = "ReportView" };
                vm.View = v;
                _reportWindow = new ReportWindow(vm, v) { Owner = Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner, ShowInTaskbar = false };
                _reportWindow.Closing += ReportWindow_Closing;
                _reportWindow.GotFocus += ReportWindow_GotFocus;
            }
            else
            {
                vm = _reportWindow.ViewModel;
                var oldFile = vm.PdfFile.LocalPath;
                vm.PdfFile = new Uri(pdf, UriKind.Absolute);
                File.Delete(oldFile);
            }
            _reportIsDirty = false;
            vm.IsRefreshAvail = false;
            _reportWindow.Show();
        }

        private void ReportWindow_GotFocus(object sender, RoutedEventArgs e)
        {
            // An outdated report is made again as soon as its window gets the focus.
            if (_reportIsDirty && _reportWindow != null)
                CreateReport("Refreshing report");
        }

        private void ReportWindow_Closing(object sender, CancelEventArgs e)
        {
            if (_reportWindow.ViewModel != null)
                ReportViewModel_CloseWindow(_reportWindow.ViewModel, _reportWindow.View);
            _reportWindow = null;
        }

        private void ReportViewModel_UpdateReport(IReportViewModel viewModel, object view)
        {
            CreateReport("Refreshing report");
        }

        private void ReportViewModel_CloseWindow(IReportViewModel viewModel, object view)
        {
            if (viewModel.PdfFile != null)
            {
                File.Delete(viewModel.PdfFile.LocalPath);
                viewModel.PdfFile = null;
            }
            viewModel.UpdateReport -= ReportViewModel_UpdateReport;
            viewModel.CloseWindow -= ReportViewModel_CloseWindow;
        }

        #endregion
    }
}
