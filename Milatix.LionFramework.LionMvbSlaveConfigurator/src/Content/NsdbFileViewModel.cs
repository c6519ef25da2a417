/*
 * Backs one open NSDB file tab. It loads a file into an NSDBCollection, keeps the tab header in
 * step with the collection's dirty flag, and saves, closes and reports in answer to
 * application-wide events. Each instance has its own Guid. Most incoming events are matched
 * against that Guid, and it also names the tab's file view and toolbox view in the service
 * locator. Filename loads and SaveFile writes, and each of them also reads or writes a companion
 * XML of signal names. PDF reports are rendered on a pool thread and shown in one ReportWindow per
 * tab. CloseFile tears down the views, the report window and the subscriptions.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionMvbSlaveConfigurator.DataRep;
using Milatix.LionFramework.LionMvbSlaveConfigurator.Results;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Result = Milatix.LionFramework.LionMvbSlaveConfigurator.Results.Result;
using Milatix.LionFramework.LionMvbSlaveConfigurator.Definitions;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator.Content {
    using System.Reflection;

    /// <summary>
    /// One instance per file tab, created with no file. Assigning Filename is what loads a file, or
    /// builds an empty collection when the value is null or empty.
    /// </summary>
    public class NsdbFileViewModel : TabViewModel, INsdbFileViewModel {
        private static readonly Milatix.LionFramework.Infrastructure.Logging.ILogger log =
            Milatix.LionFramework.Infrastructure.Logging.LoggerProvider.LoggerFor(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The loaded collection; whenever one is assigned, the NsdbCollection setter attaches this
        /// tab's dirty and list-change handlers to it.
        /// </summary>
        NSDBCollection _NsdbCollection;
        /// <summary>
        /// Starts true and goes false once in CloseFile, which guards teardown so that it runs only
        /// once.
        /// </summary>
        bool _isActive = true;
        bool _keepAlive = true;
        bool _canClose = true;
        bool _canFloat = true;
        string _filename = string.Empty;
        string _textFilename = string.Empty;

        /// <summary>
        /// Number shown after the new-file tag for an unsaved tab, e.g. tag, a space, 3 and the
        /// extension in suggested save names.
        /// </summary>
        int _newFileId;
        Guid _guid;
        bool _isSelected = false;
        /// <summary>
        /// Dirty state seen at the last header update, so the header is only rebuilt when the dirty
        /// flag actually flips.
        /// </summary>
        bool _bLastDirtyState = false;
        /// <summary>
        /// The report window of this tab, or null when none is open; win_Closing sets it back to
        /// null.
        /// </summary>
        Milatix.LionFramework.Infrastructure.ReportWindow _ReportWindow;
        /// <summary>
        /// Starts true; set by UpdateReport when the collection changes and cleared after a report
        /// is shown. While it is true, focusing the report window regenerates the report.
        /// </summary>
        bool _bReportIsDirty = true;


        /// <summary>
        /// Subscribes to the five events that Cleanup later unsubscribes. The Guid created here
        /// keys the views looked up in IsSelected and CloseFile.
        /// </summary>
        public NsdbFileViewModel() {
            EventAggregator.GetEvent<CloseSelectedFileEvent>().Subscribe(OnCloseSelectedFile);
            EventAggregator.GetEvent<CloseAllFilesEvent>().Subscribe(OnCloseAllFiles);

            EventAggregator.GetEvent<ModuleCommandEvent>().Subscribe(OnModuleCommand);

            Guid = Guid.NewGuid();
            CloseCommand = new RelayCommand(OnCloseCommand);
            EventAggregator.GetEvent<SaveSelectedFileEvent>().Subscribe(OnSaveSelectedFile);
            EventAggregator.GetEvent<SaveSelectedFileAsEvent>().Subscribe(OnSaveSelectedFileAs);

            if (_NsdbCollection != null) {
                _NsdbCollection.IsDirtyChanged += _nsdb_IsDirtyChanged;
            }
        }

        /// <summary>
        /// Runs Cleanup so that the aggregator subscriptions made in the constructor are removed
        /// even when CloseFile never ran.
        /// </summary>
        ~NsdbFileViewModel() {
            System.Diagnostics.Trace.WriteLine(">>>>>>IODB ViewModel terminated Guid" + Guid.ToString());
            Cleanup();
        }

        public ICommand CloseCommand { get; set; }

        /// <summary>
        /// Module whose file this tab is; a module that reuses this view model for its own files
        /// overrides it.
        /// </summary>
        protected virtual int ModuleId { get { return ModuleDefinitions.ModuleId; } }

        /// <summary>Name of an unsaved file of the module (followed by its number); overridden together with ModuleId.</summary>
        protected virtual string NewFileTag { get { return ModuleDefinitions.NewFileTag; } }

        public IRegionManager SubRegionManager { get; set; }

        public INsdbNavigationViewModel NavigationViewModel { get; set; }

        public object NavigationView { get; set; }

        /// <summary>
        /// Result of the last load attempt; it is null until a file name is assigned, and stays
        /// null when loading throws.
        /// </summary>
        public ResultSet OpenResults { get; private set; }

        /// <summary>
        /// Expects a non-null value, since the new collection's events are subscribed
        /// unconditionally. Handlers are detached from the old collection first, so a replaced
        /// collection no longer updates this tab.
        /// </summary>
        public NSDBCollection NsdbCollection {
            get { return _NsdbCollection; }
            set {
                if (_NsdbCollection != null) {
                    _NsdbCollection.IsDirtyChanged -= _nsdb_IsDirtyChanged;
                    _NsdbCollection.NSDBList.CollectionChanged -=
                        _nsdb_CollectionChanged;
                }
                _NsdbCollection = value;
                if (NavigationViewModel != null) {
                    NavigationViewModel.NSDBList = _NsdbCollection.NSDBList;
                }
                _NsdbCollection.IsDirtyChanged += _nsdb_IsDirtyChanged;
                _NsdbCollection.NSDBList.CollectionChanged += _nsdb_CollectionChanged;
            }
        }

        /// <summary>
        /// Setting it also copies the value into KeepAlive, so deactivating a tab stops it from
        /// being kept alive.
        /// </summary>
        public bool IsActive {
            get {
                return _isActive;
            }
            set {
                if (value != _isActive) {
                    _isActive = value;
                    KeepAlive = value;
                    OnPropertyChanged("IsActive");
                }
            }
        }

        public bool KeepAlive {
            get {
                System.Diagnostics.Trace.WriteLine("Get Nsdb VM KeepAlive " + _keepAlive.ToString());
                return _keepAlive;
            }
            set {
                _keepAlive = value;
                System.Diagnostics.Trace.WriteLine("Set Nsdb VM KeepAlive " + _keepAlive.ToString());
                OnPropertyChanged("VM KeepAlive");
            }
        }

        public int NewFileId {
            get {
                return _newFileId;
            }
            set {
                if (value != _newFileId) {
                    _newFileId = value;
                    OnPropertyChanged("NewFileId");
                }
            }
        }

        public bool CanClose {
            get {
                return _canClose;
            }
            set {
                if (value != _canClose) {
                    _canClose = value;
                    OnPropertyChanged("CanClose");
                }
            }
        }

        public bool CanFloat {
            get {
                return _canFloat;
            }
            set {
                if (value != _canFloat) {
                    _canFloat = value;
                    OnPropertyChanged("CanFloat");
                }
            }
        }

        /// <summary>
        /// A null file name (left by a failed load) counts as not new; only the empty string counts
        /// as new.
        /// </summary>
        public bool IsNewFile {
            get {
                if (string.Equals(_filename, null))
                    return false;
                else
                    return _filename.Length == 0;
            }
        }

        public Guid Guid {
            get {
                return _guid;
            }
            set {
                if (value != _guid) {
                    _guid = value;
                    OnPropertyChanged("Guid");
                }
            }
        }

        /// <summary>
        /// Reports false when no collection is loaded; otherwise it forwards the collection's own
        /// flag.
        /// </summary>
        public bool IsDirty {
            get {
                if (_NsdbCollection == null) {
                    return false;
                } else {
                    return _NsdbCollection.IsDirty;
                }
            }
        }

        public bool IsSelected {
            get {
                return _isSelected;
            }

            // Unlike the other setters, the selection logic below runs on every assignment of
            // true, even if the tab was already selected. This re-announces the file and
            // re-activates its toolbox.
            set {
                if (value != _isSelected) {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
                if (_isSelected) {
                    // Tells listeners which file is current. For an unsaved file it sends only the
                    // tag as the name, and the tag, number and extension as the suggested name.
                    EventAggregator.GetEvent<SelectedFilenameChangedEvent>().Publish(
                        new SelectedFilenameChangedEvent {
                            Filename = IsNewFile ? NewFileTag : Filename,
                            IsDirty = IsDirty,
                            Guid = Guid,
                            ModuleID = ModuleId,
                            SaveFileFilter = ModuleDefinitions.FileFilter,
                            SuggestedName = IsNewFile ? NewFileTag + " " + NewFileId.ToString() + ModuleDefinitions.FileExtension : Filename
                        });

                    var mgr = ServiceLocator.Instance.Resolve<IRegionManager>();

                    // The toolbox view is registered under "T" followed by the Guid. It is added
                    // to the Toolbox region the first time and only activated afterwards, and any
                    // failure is traced and ignored.
                    var vTool = ServiceLocator.Instance.Resolve<object>("T" + Guid.ToString());
                    try { if (mgr.Regions["Toolbox"].Views.Contains((vTool)) == false) { mgr.Regions["Toolbox"].Add((vTool)); } else { mgr.Regions["Toolbox"].Activate((vTool)); } } catch (Exception ex) { System.Diagnostics.Trace.WriteLine("Toolbox Navigation failed"); ex.ToString(); }

                    System.Diagnostics.Trace.WriteLine("RequestNavigate NavigationView T" + Guid.ToString());
                }
            }
        }

        public string Filename {
            get {
                return _filename;
            }
            set {
                {
                    // The field is set before loading. A failed load therefore resets it to null
                    // and returns early, which skips the property notifications and the header
                    // update.
                    _filename = value;
                    if (string.IsNullOrEmpty(_filename) == false) {
                        // The file is loaded into a fresh collection, which is only adopted when
                        // the result is not an Error. A failed load leaves the current collection
                        // in place.
                        NSDBCollection nsdb = new NSDBCollection();
                        OpenResults = null;
                        try {
                            OpenResults = nsdb.LoadNSDBFile(_filename);
                            if (OpenResults.Condition != ResultCondition.Error) {
                                NsdbCollection = nsdb;
                                int cnt = 0;
                                if (NsdbCollection != null && NsdbCollection.NSDBList != null) {
                                    // Every port whose SDTv2 reference has a Tguard other than 30
                                    // is set to 30. Its slave is marked dirty and its safety
                                    // checksum marked for recalculation, so the change shows as
                                    // unsaved.
                                    foreach (var slave in NsdbCollection.NSDBList) {
                                        if (slave != null && slave.PC != null && slave.PC.PortList != null)
                                            foreach (var port in slave.PC.PortList) {
                                                // hacky hardcoded fix for old files with wrong Nguard
                                                if (port != null && port.SDTv2Ref != null && port.SDTv2Ref.Tguard != 30) {
                                                    port.SDTv2Ref.Tguard = 30;
                                                    cnt++;
                                                    slave.IsDirty = true;
                                                    slave.IsDirtySafetyCSum = true;
                                                }
                                            }
                                    }
                                }
                                // One message reports how many ports were changed; nothing is
                                // shown when cnt is 0.
                                if (cnt > 0) {
                                    MessageBox.Show(string.Format("Changed Nguard to 30 in {0} Ports.", cnt), "Nguard",
                                        MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                }
                            } else {
                                _filename = null;
                                return;
                            }
                        } catch (Exception) {
                            _filename = null;
                            return;
                        }
                    } else {
                        // A null or empty name starts a new file holding one empty NSDB.
                        NSDBCollection nsdb = new NSDBCollection();
                        nsdb.AddNSDB(NSDBCollection.EmptyNSDB);
                        NsdbCollection = nsdb;
                    }
                    OnPropertyChanged("Filename");
                    OnPropertyChanged("TextFilename");
                    // Signal names are only looked up for a file that came from disk.
                    if (!this.IsNewFile) {
                        loadPVNames(value);
                    }
                    UpdateHeader();
                }
            }
        }

        /// <summary>
        /// Path of a companion file: the file path with its extension replaced by ext, or with ext
        /// appended when that would give the file path itself.
        /// </summary>
        private static string CompanionFile(string filename, string ext) {
            // Example: "cfg.nsdb" with ".xml" gives "cfg.xml", while "cfg.xml" with ".xml" would
            // map to itself and so gives "cfg.xml.xml". The comparison ignores case.
            var f = Path.ChangeExtension(filename, ext);
            return string.Equals(f, filename, StringComparison.OrdinalIgnoreCase) ? filename + ext : f;
        }

        /// <summary>
        /// Restores signal names from the companion XML, whose path is the file path with its
        /// extension replaced by ".xml". If that file is missing, the user may pick one or skip, and skipping
        /// leaves the names as loaded.
        /// </summary>
        private void loadPVNames(string filename) {
            var pvNameFilename = CompanionFile(filename, ".xml");
            if (!File.Exists(pvNameFilename)) {
                if (MessageBox.Show("Mapping name file not be found. Do you want do load it manually?", "No file found", MessageBoxButton.YesNo, MessageBoxImage.Asterisk)
                    == MessageBoxResult.No) {
                    return;
                }
                var dlg = new System.Windows.Forms.OpenFileDialog();
                dlg.Filter = "xml Files|*.xml";
                dlg.Title = "Select the mapping name file.";
                dlg.Multiselect = false;
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                    pvNameFilename = dlg.FileName;
                } else {
                    return;
                }
            }
            // The mapping file is read before the collection is checked, so a chosen file is
            // parsed even when there is nothing to apply it to.
            var dp = new Milatix.LionFramework.Data.Tdb.DataProvider.PVNamesDataProvider();
            var pvNames = dp.Read(pvNameFilename);
            if (_NsdbCollection == null || _NsdbCollection.NSDBList == null) {
                return;
            }
            foreach (var nsdb in _NsdbCollection.NSDBList) {
                if (nsdb.PC != null && nsdb.PC.PortList != null) {
                    foreach (var port in nsdb.PC.PortList) {
                        if (port.PVNames != null) {
                            foreach (var pvName in port.PVNames) {
                                foreach (var pvMapping in pvNames.mappings) {
                                    // The key is the NSDB's LoadedIdent when set, otherwise the
                                    // ident, ", CheckSUM " and the checksum string, the same form
                                    // savePVNames writes. A name is applied only when NSDB, port
                                    // and signal idents all match, and a later matching mapping
                                    // overwrites an earlier one.
                                    if ((nsdb.LoadedIdent ?? nsdb.NSDBIdent + ", CheckSUM " + nsdb.CSumStr) == pvMapping.NSDBIdent &&
                                        port.Ident == pvMapping.PortIdent &&
                                        pvName.Ident == pvMapping.PVNameIdent) {
                                        pvName.Name = pvMapping.PvName;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes one mapping per signal name of every port of every NSDB, keyed by NSDB ident plus
        /// checksum, port ident and signal ident. The file goes next to filename with
        /// CompanionFile, replacing any earlier mapping file.
        /// </summary>
        private void savePVNames(string filename) {
            var pvNameFilename = CompanionFile(filename, ".xml");

            var pvNames = new Data.Tdb.Data.Tdb.PVMappingNames();
            List<Data.Tdb.Data.Tdb.PVMapping> pvMappings = new List<Data.Tdb.Data.Tdb.PVMapping>();
            if (_NsdbCollection == null || _NsdbCollection.NSDBList == null) {
                return;
            }
            foreach (var nsdb in _NsdbCollection.NSDBList) {
                if (nsdb.PC != null && nsdb.PC.PortList != null) {
                    foreach (var port in nsdb.PC.PortList) {
                        if (port.PVNames != null) {
                            foreach (var pvName in port.PVNames) {
                                var pvMapping = new Data.Tdb.Data.Tdb.PVMapping();
                                pvMapping.PvName = pvName.Name;
                                pvMapping.NSDBIdent = nsdb.NSDBIdent + ", CheckSUM " + nsdb.CSumStr;
                                pvMapping.PortIdent = port.Ident;
                                pvMapping.PVNameIdent = pvName.Ident;
                                pvMappings.Add(pvMapping);
                            }
                        }
                    }
                }
            }
            // When no ports have signal names, an empty mappings array is written.
            pvNames.mappings = pvMappings.ToArray();

            var dp = new Milatix.LionFramework.Data.Tdb.DataProvider.PVNamesDataProvider();
            dp.Write(pvNames, pvNameFilename);
            return;
        }

        public string TextFilename {
            get {
                return _textFilename;
            }
            set {
                // Because the check compares against the previous value, assigning the same text
                // again does nothing even if Filename has changed since.
                if (value != _textFilename) {
                    _textFilename = value;
                    // For a file on disk the value passed in is replaced by the file path with
                    // its extension turned into ".txt". For a new file it becomes the new-file tag,
                    // number and extension.
                    if (!IsNewFile) {
                        try {
                            var fntxt = CompanionFile(Filename, ".txt");
                            if (_textFilename.CompareTo(fntxt) != 0) {
                                _textFilename = fntxt;
                            }
                        } catch (Exception) {
                            _textFilename = null;
                            return;
                        }
                    } else {
                        _textFilename = NewFileTag + " " + NewFileId.ToString() + ModuleDefinitions.FileExtension;
                    }
                    OnPropertyChanged("TextFilename");
                }
            }
        }


        /// <summary>
        /// A dirty file is not closed here. A SaveRequest goes out instead, and the close comes
        /// back later through CloseSelectedFileEvent carrying the user's answer.
        /// </summary>
        protected void OnCloseCommand(object obj) {
            if (IsDirty) {
                EventAggregator.GetEvent<SaveRequest>().Publish(new SaveRequest {
                    Guid = Guid,
                    Filename = IsNewFile ? NewFileTag + " " + NewFileId.ToString() : Filename,
                    IsNewFile = IsNewFile,
                    SaveAsFilter = ModuleDefinitions.FileFilter,
                    SuggestedName = IsNewFile ? NewFileTag + " " + NewFileId.ToString() + ModuleDefinitions.FileExtension : Filename
                });
            } else
                CloseFile();
        }

        /// <summary>
        /// Raised by the collection. The header is rebuilt only on a real change of the dirty
        /// state, but every notification marks the report stale.
        /// </summary>
        private void _nsdb_IsDirtyChanged(bool obj) {
            System.Diagnostics.Trace.WriteLine("Nsdb PropertyChanged IsDirty >>>> " + IsDirty.ToString());

            if (IsDirty != _bLastDirtyState) {
                _bLastDirtyState = IsDirty;
                UpdateHeader();
            }
            UpdateReport();
        }

        /// <summary>
        /// Rebuilds the navigation tree whenever NSDBs are added to or removed from the collection.
        /// </summary>
        private void _nsdb_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
            NavigationViewModel.UpdateNsdbTree();
        }

        protected void OnCloseSelectedFile(CloseSelectedFileEvent eventInfo) {
            System.Diagnostics.Trace.WriteLine(Filename + " CloseSelected IsSelected " + IsSelected.ToString());

            // SaveBeforeClose null means the user has not been asked yet, so a SaveRequest is
            // published and nothing closes. True saves and then closes, unless the save failed and
            // left the file dirty, and false closes without saving.
            if (eventInfo.Guid == Guid) {
                if (IsDirty) {
                    if (!eventInfo.SaveBeforeClose.HasValue) {
                        EventAggregator.GetEvent<SaveRequest>().Publish(new SaveRequest {
                            Guid = Guid,
                            Filename = IsNewFile ? NewFileTag + " " + NewFileId.ToString() : Filename,
                            IsNewFile = IsNewFile,
                            SaveAsFilter = ModuleDefinitions.FileFilter,
                            SuggestedName = IsNewFile ? NewFileTag + " " + NewFileId.ToString() + ModuleDefinitions.FileExtension : Filename
                        });
                        return;
                    }
                }

                // A true answer saves even when the file is already clean. After a save that
                // leaves the file dirty, the tab stays open.
                if (eventInfo.SaveBeforeClose == true) {
                    SaveFile(eventInfo.SaveAsFilename);
                    if (IsDirty) {
                        return;
                    }
                }
                CloseFile();
            }
        }

        /// <summary>
        /// There is no Guid filter here, so every open tab reacts. Clean tabs close at once and
        /// dirty ones each publish their own SaveRequest.
        /// </summary>
        protected void OnCloseAllFiles(CloseAllFilesEvent eventInfo) {
            if (IsDirty) {
                EventAggregator.GetEvent<SaveRequest>().Publish(new SaveRequest {
                    Guid = Guid,
                    Filename = IsNewFile ? NewFileTag + " " + NewFileId.ToString() : Filename,
                    IsNewFile = IsNewFile,
                    SaveAsFilter = ModuleDefinitions.FileFilter,
                    SuggestedName = IsNewFile ? NewFileTag + " " + NewFileId.ToString() + ModuleDefinitions.FileExtension : Filename
                });
            } else
                CloseFile();
        }

        /// <summary>
        /// Only command id 0 is handled, and only for this module and this tab; it builds a report
        /// with no follow-up action.
        /// </summary>
        protected void OnModuleCommand(ModuleCommandEvent eventInfo) {
            if (eventInfo.ModuleId == ModuleId) {
                if (eventInfo.Guid == Guid) {
                    if (eventInfo.ModuleCommandId == 0) {
                        CreateReport("Creating report", null);
                    }
                }
            }
        }

        protected void OnSaveSelectedFile(SaveSelectedFileEvent eventInfo) {
            if (eventInfo.Guid == Guid) {
                // A file without a path cannot be saved in place, so a save-as request is
                // published with the new-file name as suggestion.
                if (string.IsNullOrEmpty(Filename)) {
                    EventAggregator.GetEvent<SaveSelectedFileAsRequestEvent>()
                        .Publish(new SaveSelectedFileAsRequestEvent {
                            SaveAsFilter = ModuleDefinitions.FileFilter,
                            SuggestedName = NewFileTag + " " + NewFileId.ToString() + ModuleDefinitions.FileExtension
                        });
                } else {
                    SaveFile(Filename);
                }
            }
        }

        /// <summary>
        /// Saves to the name chosen in the save-as dialog. SaveFile also makes that name the tab's
        /// file name.
        /// </summary>
        protected void OnSaveSelectedFileAs(SaveSelectedFileAsEvent eventInfo) {
            System.Diagnostics.Trace.WriteLine("SaveSelectedAs IsSelected " + IsSelected.ToString());
            if (eventInfo.Guid == Guid) {
                SaveFile(eventInfo.Filename);
            }
        }

        /// <summary>
        /// The header is the file name without its folder, or the new-file tag and number, followed
        /// by "*" when dirty and by a space otherwise. Example: "C:\d\cfg.nsdb" dirty gives
        /// "cfg.nsdb*".
        /// </summary>
        protected void UpdateHeader() {
            System.Diagnostics.Trace.WriteLine("NSDB UpdateHeader Dirty " + IsDirty.ToString());
            if (_filename.Length > 0) {
                Header = Path.GetFileName(_filename) + (IsDirty ? "*" : " ");
            } else {
                Header = NewFileTag + " " + NewFileId.ToString() + (IsDirty ? "*" : " ");
            }

            // Published whether or not this tab is selected, so listeners also learn of dirty
            // changes in background tabs.
            EventAggregator.GetEvent<SelectedFilenameChangedEvent>().Publish(new SelectedFilenameChangedEvent {
                Filename = IsNewFile ? NewFileTag : Filename,
                IsDirty = IsDirty,
                Guid = Guid,
                ModuleID = ModuleId,
                SaveFileFilter = ModuleDefinitions.FileFilter,
                SuggestedName = IsNewFile ? NewFileTag + " " + NewFileId.ToString() + ModuleDefinitions.FileExtension : Filename
            });

            if (_ReportWindow != null) {
                _ReportWindow.Title = "NSDB Report: " + Header;
            }
        }

        /// <summary>
        /// Returns true only when the collection is clean after writing. Because the tab's file
        /// name is replaced before writing, it keeps the new name even when the save fails. The
        /// second argument asks for a secure (signed) save.
        /// </summary>
        protected bool SaveFile(string filename, bool bSaveAsSecureNSDB = false) {
            bool ret = false;
            try {
                _filename = filename;

                ResultSet rs = _NsdbCollection.SaveNSDBFile(Filename, bSaveAsSecureNSDB);
                // The names are keyed by the checksum on disk, so they are only written when the
                // binary was (the collection is clean again).
                if (!IsDirty) {
                    savePVNames(filename);
                }
                log.Info("Nsdb '" + Filename + "' saved with result: " + rs.Condition.ToString());
                UpdateHeader();

                // If the collection is still dirty after saving and there is no SDTv2ConfigDirty
                // load warning, a save-as request is published. Only without the dirty state, the
                // file was written and true is returned.
                if (IsDirty) {
                    if (!rs.Results.ToList().Where(r =>
                        r is Result_NSDB_Load && r.Condition == ResultCondition.Warning && ((Result_NSDB_Load)r).Reason == ResultReason_NSDB_Load.SDTv2ConfigDirty).ToList().Any()) {
                        EventAggregator.GetEvent<SaveSelectedFileAsRequestEvent>().Publish(new SaveSelectedFileAsRequestEvent {
                            SaveAsFilter = ModuleDefinitions.FileFilter,
                            SuggestedName = Filename
                        });
                    }
                } else {
                    ret = true;
                }
            } catch (Exception ex) {
                log.Error("Exception on saving NSDB", ex);
                EventAggregator.GetEvent<SaveSelectedFileAsRequestEvent>().Publish(new SaveSelectedFileAsRequestEvent {
                    SaveAsFilter = ModuleDefinitions.FileFilter,
                    SuggestedName = Filename
                });
                return false;
            }

            return ret;
        }

        /// <summary>
        /// FileClosedEvent is published on every call. The teardown below runs only while the tab
        /// is active, so a repeated call publishes again but changes nothing else.
        /// </summary>
        protected void CloseFile() {
            EventAggregator.GetEvent<FileClosedEvent>().Publish(new FileClosedEvent {
                Guid = Guid,
                IsSelected = IsSelected
            });

            if (IsActive) {
                // The tab's view is registered under the plain Guid string. IsActive is cleared
                // before the regions are touched, so a second call cannot start teardown again.
                var v = ServiceLocator.Instance.Resolve<NsdbFileView>(Guid.ToString());
                var mgr = ServiceLocator.Instance.Resolve<IRegionManager>();
                IsActive = false;
                try {
                    // Missing region or view registrations throw ArgumentException, which is
                    // traced and ignored so that the remaining teardown still runs.
                    mgr.Regions.Remove(NsdbRegionNames.NsdbMainRegion);
                    if (mgr.Regions["File"].Views.Contains(v)) {
                        mgr.Regions["File"].Remove(v);
                    }
                } catch (ArgumentException ex) {
                    ex.ToString();
                    System.Diagnostics.Trace.WriteLine("View was not registered");
                }

                try {
                    var vTool = ServiceLocator.Instance.Resolve<object>("T" + Guid.ToString());
                    if (mgr.Regions["Toolbox"].Views.Contains((vTool))) { mgr.Regions["Toolbox"].Remove((vTool)); }
                } catch (ArgumentException ex) { System.Diagnostics.Trace.WriteLine("Toolbox View was not registered"); ex.ToString(); }

                // An open report closes with its file (its Sign and Refresh act on this file).
                if (_ReportWindow != null) {
                    _ReportWindow.Close();
                }
                // The five aggregator subscriptions go before the view's DataContext is cleared,
                // so a later broadcast no longer reaches this tab.
                Cleanup();
                v.DataContext = null;
                v = null;
                GC.Collect();
            }
        }

        /// <summary>
        /// Makes the File specific report dirty.
        /// </summary>
        private void UpdateReport() {
            _bReportIsDirty = true;
            if (_ReportWindow != null) {
                var vm = _ReportWindow.ViewModel;
                vm.IsRefreshAvail = true;

                if (NsdbCollection.NSDBList.Count != 1) {
                    vm.InfoBarText = "Signing is not available for SumNSDB";
                    vm.IsSaveSecureAvail = false;
                } else if (Filename == string.Empty) {
                    vm.InfoBarText = "Signing is not available for unnamed NSDB";
                    vm.IsSaveSecureAvail = false;
                } else {
                    vm.InfoBarText = "Create NSDB/Report with Safety Checksum";
                    vm.IsSaveSecureAvail = true;
                }
            }
        }

        /// <summary>
        /// GetTempFileName creates an empty file that the worker fills. The optional action
        /// receives that path after a successful render and runs on the pool thread, before the UI
        /// work. Only IOException from the synchronous part is caught here; failures on the worker
        /// are not.
        /// </summary>
        protected void CreateReport(string sCreationReason, Action<string> fileCreatedAction) {
            String tmp;
            try {
                tmp = Path.GetTempFileName();
                WaitForReport.CreateSplashScreen(sCreationReason);

                // Create NSDB report in a threadpool thread. Prevent GUI from freezing up.
                System.Threading.ThreadPool.QueueUserWorkItem(delegate(object foo) {
                    bool created = NsdbPdfReportGenerator.CreateReport(tmp, NsdbCollection, Filename);

                    if (created && fileCreatedAction != null) {
                        fileCreatedAction(tmp);
                    }

                    // Work from here on touches windows and bound view-model state, so it is sent
                    // to the UI thread.
                    Application.Current.Dispatch(() => {
                        // Report Window
                        EventAggregator.GetEvent<SplashScreenCloseEvent>().Publish(new SplashScreenCloseEvent());
                        // A failed report opens or refreshes no window; its empty temporary file goes.
                        if (!created) {
                            File.Delete(tmp);
                            System.Windows.MessageBox.Show("NSDB Report cannot be created.");
                            return;
                        }
                        IReportViewModel vm = null;
                        // A new window and view model are built when none exists or the window is
                        // hidden. Otherwise the open window gets the new PDF and the previous
                        // temporary file is deleted.
                        if (_ReportWindow == null || (_ReportWindow != null && !_ReportWindow.IsVisible)) {
                            vm = ServiceLocator.Instance.Resolve<IReportViewModel>();
                            vm.PdfFile = new Uri(tmp, UriKind.Absolute);
                            vm.Title = "NSDB Report: " + Header;
                            vm.IsInfoBarVisible = true;
                            // Each handler is removed before it is added so that it is attached
                            // only once, even when the resolved view model already carries this
                            // tab's handlers.
                            vm.CloseWindow -= nsdbReportViewModel_CloseWindow;
                            vm.CloseWindow += nsdbReportViewModel_CloseWindow;
                            vm.UpdateReport -= nsdbReportViewModel_UpdateReport;
                            vm.UpdateReport += nsdbReportViewModel_UpdateReport;
                            vm.SaveSecure -= nsdbReportViewModel_SaveSecure;
                            vm.SaveSecure += nsdbReportViewModel_SaveSecure;

                            var v = new ReportView(vm) { Name = "ReportView" };
                            vm.View = v;
                            var win = new ReportWindow(vm, v) { Owner = Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner, ShowInTaskbar = false };
                            win.Closing += win_Closing;
                            win.GotFocus += win_GotFocus;
                            _ReportWindow = win;
                        } else {
                            vm = _ReportWindow.ViewModel;
                            var oldFile = vm.PdfFile.LocalPath;
                            vm.PdfFile = new Uri(tmp, UriKind.Absolute);
                            vm.IsRefreshAvail = false;
                            File.Delete(oldFile);
                        }

                        if (_ReportWindow != null) {
                            _ReportWindow.Show();
                        }

                        // Same rules as in UpdateReport, plus one more case. A clean single NSDB
                        // whose first entry has a non-zero safety checksum is reported as already
                        // signed, and the signing flag is left as it was.
                        if (NsdbCollection.NSDBList.Count != 1) {
                            vm.InfoBarText = "Signing is not available for SumNSDB";
                            vm.IsSaveSecureAvail = false;
                        } else if (Filename == string.Empty) {
                            vm.InfoBarText = "Signing is not available for unnamed NSDB";
                            vm.IsSaveSecureAvail = false;
                        } else if (!NsdbCollection.IsDirty && NsdbCollection.NSDBList.Count > 0 && NsdbCollection.NSDBList[0].SafetyCSum != 0) {
                            vm.InfoBarText = "NSDB/Report with Safety Checksum created and saved.";
                        } else {
                            vm.InfoBarText = "Create NSDB/Report with Safety Checksum";
                            vm.IsSaveSecureAvail = true;
                        }

                        _bReportIsDirty = false;
                        vm.IsRefreshAvail = false;

                        // The text file name is derived from Filename through the TextFilename
                        // setter, which turns it into the ".txt" companion path or the new-file
                        // name.
                        if (!String.IsNullOrEmpty(Filename) && String.IsNullOrEmpty(TextFilename) || !TextFilename.Equals(Filename)) {
                            TextFilename = Filename;
                        }

                        // A text rendering of the collection is written with every shown report.
                        // With no text file name, the generator receives null.
                        if (!String.IsNullOrEmpty(TextFilename)) {
                            NsdbTextGenerator.CreateTextFile(NsdbCollection, TextFilename);
                        } else {
                            NsdbTextGenerator.CreateTextFile(NsdbCollection, null);
                        }
                    });
                });
            } catch (IOException e) {
                log.Error("NSDB Report not created", e);
                System.Windows.MessageBox.Show("NSDB Report cannot be created.");
                return;
            }
        }

        /// <summary>
        /// Focusing the report window regenerates the report only when the collection changed since
        /// the last one was shown.
        /// </summary>
        private void win_GotFocus(object sender, RoutedEventArgs e) {
            if (_bReportIsDirty && _ReportWindow != null) {
                CreateReport("Refreshing report", null);
            }
        }

        /// <summary>
        /// Releases the temporary PDF and the handlers of the closing window. Clearing the field
        /// makes the next CreateReport build a new window.
        /// </summary>
        private void win_Closing(object sender, CancelEventArgs e) {
            if (_ReportWindow.ViewModel != null) {
                nsdbReportViewModel_CloseWindow(_ReportWindow.ViewModel, _ReportWindow.View);
            }
            _ReportWindow = null;
        }

        private void nsdbReportViewModel_UpdateReport(IReportViewModel viewModel, object view) {
            CreateReport("Refreshing report", null);
        }

        /// <summary>
        /// Signs the file in three steps: any earlier signed PDF next to the file is deleted, the
        /// file is saved in secure form, and a new report is copied next to it. Example: "cfg.nsdb"
        /// gets "cfg.nsdb.pdf". A failed delete shows its message and stops before saving.
        /// </summary>
        private void nsdbReportViewModel_SaveSecure(IReportViewModel viewModel, object view) {
            if (File.Exists(Filename + ".pdf")) {
                try {
                    File.Delete(Filename + ".pdf");
                } catch (Exception e) {
                    EventAggregator.GetEvent<SplashScreenCloseEvent>().Publish(new SplashScreenCloseEvent());
                    System.Windows.MessageBox.Show("NSDB/Report with Safety Checksum could not be created : " + e.Message);
                    return;
                }
            }

            // The signed report is generated only when the secure save left the collection clean.
            if (SaveFile(Filename, true)) {
                CreateReport("Generating signed report", tmpPdfReport => {
                    IReportViewModel vm = _ReportWindow.ViewModel;
                    try {
                        // Copies the new report over any existing file of that name. A failed copy
                        // makes signing available again and shows the exception message.
                        File.Copy(tmpPdfReport, Filename + ".pdf", true);
                        vm.IsSaveSecureAvail = false;
                        vm.InfoBarText = "NSDB/Report with Safety Checksum created and saved.";
                    } catch (Exception e) {
                        vm.IsSaveSecureAvail = true;
                        EventAggregator.GetEvent<SplashScreenCloseEvent>().Publish(new SplashScreenCloseEvent());
                        System.Windows.MessageBox.Show("NSDB/Report with Safety Checksum could not be created : " + e.Message);
                    }
                });
            }
        }

        /// <summary>
        /// Deletes the temporary PDF shown in the window and detaches all three handlers, undoing
        /// what CreateReport attached.
        /// </summary>
        private void nsdbReportViewModel_CloseWindow(IReportViewModel viewModel, object view) {
            if (viewModel.PdfFile != null) {
                File.Delete(viewModel.PdfFile.LocalPath);
                viewModel.PdfFile = null;
            }
            viewModel.SaveSecure -= nsdbReportViewModel_SaveSecure;
            viewModel.UpdateReport -= nsdbReportViewModel_UpdateReport;
            viewModel.CloseWindow -= nsdbReportViewModel_CloseWindow;
        }

        /// <summary>
        /// Called from CloseFile and the finalizer. It unsubscribes the five events subscribed in
        /// the constructor and drops the navigation references.
        /// </summary>
        private void Cleanup() {
                EventAggregator.GetEvent<CloseSelectedFileEvent>().Unsubscribe(OnCloseSelectedFile);
                EventAggregator.GetEvent<CloseAllFilesEvent>().Unsubscribe(OnCloseAllFiles);
                EventAggregator.GetEvent<ModuleCommandEvent>().Unsubscribe(OnModuleCommand);
                EventAggregator.GetEvent<SaveSelectedFileEvent>().Unsubscribe(OnSaveSelectedFile);
                EventAggregator.GetEvent<SaveSelectedFileAsEvent>().Unsubscribe(OnSaveSelectedFileAs);
            
            NavigationView = null;
            NavigationViewModel = null;
        }

    }
}
