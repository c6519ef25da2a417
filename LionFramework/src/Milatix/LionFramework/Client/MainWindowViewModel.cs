using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Milatix.LionFramework.Infrastructure;
using Microsoft.Practices.Prism.Events;

namespace Milatix.LionFramework.Client
{
    /// <summary>
    /// The shell's view model: builds the menus from the modules' menu entry requests and answers the modules'
    /// file protocol (save, save as, close, close all, save requests). The dialogs are handed in by the main
    /// window, so this class holds no WPF type.
    /// </summary>
    public class MainWindowViewModel : BaseViewModel
    {
        #region Attributes
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// The open files by Guid, as last announced by SelectedFilenameChangedEvent
        /// </summary>
        private readonly Dictionary<Guid, SelectedFilenameChangedEvent> _openFiles = new Dictionary<Guid, SelectedFilenameChangedEvent>();

        private SelectedFilenameChangedEvent _selectedFile;

        /// <summary>
        /// The file selected before the current one: a file also announces itself when it is not on view (its
        /// header changes while it is saved or opened), and once that file closes the one before is current again
        /// </summary>
        private Guid? _previousGuid;
        #endregion

        #region Properties
        /// <summary>
        /// Shows an open file dialog with the given filter; returns the chosen file or null
        /// </summary>
        public Func<string, string> OpenFileDialog { get; set; }

        /// <summary>
        /// Shows a save file dialog with the given filter and suggested name; returns the chosen file or null
        /// </summary>
        public Func<string, string, string> SaveFileDialog { get; set; }

        /// <summary>
        /// Asks whether the changes of the named file are saved: true = yes, false = no, null = cancel
        /// </summary>
        public Func<string, bool?> AskSaveChanges { get; set; }

        /// <summary>
        /// Closes the main window
        /// </summary>
        public Action CloseWindow { get; set; }

        public ObservableCollection<LionMenuEntry> MenuEntries { get; private set; }

        public ObservableCollection<LionMenuEntry> ToolbarEntries { get; private set; }

        public LionMenuEntry NewMenu { get; private set; }

        public LionMenuEntry OpenMenu { get; private set; }

        public LionMenuEntry CommandsMenu { get; private set; }

        public LionMenuEntry HelpMenu { get; private set; }

        public ICommand SaveCommand { get; private set; }

        public ICommand SaveAsCommand { get; private set; }

        public ICommand CloseCommand { get; private set; }

        public ICommand CloseAllCommand { get; private set; }

        public ICommand ExitCommand { get; private set; }

        /// <summary>
        /// The selected file, as announced by its module
        /// </summary>
        public SelectedFilenameChangedEvent SelectedFile
        {
            get { return _selectedFile; }
            private set
            {
                _selectedFile = value;
                OnPropertyChanged();
                OnPropertyChanged("Title");
            }
        }

        public string Title
        {
            get
            {
                if (SelectedFile == null)
                    return "LION Framework";
                return "LION Framework - " + SelectedFile.Filename + (SelectedFile.IsDirty ? "*" : "");
            }
        }

        public bool HasOpenFiles
        {
            get { return _openFiles.Count > 0; }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the MainWindowViewModel class and subscribes to the modules' requests;
        /// it must exist before the modules are initialized.
        /// </summary>
        public MainWindowViewModel(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;

            SaveCommand = new RelayCommand(o => Publish(new SaveSelectedFileEvent { Guid = SelectedGuid }));
            SaveAsCommand = new RelayCommand(o => SaveAs(SelectedFile != null ? SelectedFile.SaveFileFilter : null, SelectedFile != null ? SelectedFile.SuggestedName : null));
            CloseCommand = new RelayCommand(o => Publish(new CloseSelectedFileEvent { Guid = SelectedGuid }));
            CloseAllCommand = new RelayCommand(o => CloseAllFiles());
            ExitCommand = new RelayCommand(o => Exit());

            var file = new LionMenuEntry("_File");
            NewMenu = file.Add("_New");
            OpenMenu = file.Add("_Open");
            file.Add(new LionMenuEntry("_Save") { Command = SaveCommand, Gesture = "Ctrl+S", ToolbarHeader = "Save", ToolbarTooltip = "Save the selected file" });
            file.Add(new LionMenuEntry("Save _As...") { Command = SaveAsCommand });
            file.Add(new LionMenuEntry("_Close") { Command = CloseCommand, ToolbarHeader = "Close", ToolbarTooltip = "Close the selected file" });
            file.Add(new LionMenuEntry("Close A_ll") { Command = CloseAllCommand });
            file.Add(new LionMenuEntry("E_xit") { Command = ExitCommand });
            CommandsMenu = new LionMenuEntry("_Commands");
            HelpMenu = new LionMenuEntry("_Help");
            MenuEntries = new ObservableCollection<LionMenuEntry> { file, CommandsMenu, HelpMenu };
            ToolbarEntries = new ObservableCollection<LionMenuEntry>(file.Children.Where(e => e.ToolbarHeader != null));

            _eventAggregator.GetEvent<RequestNewFileMenuEntry>().Subscribe(OnRequestNewFileMenuEntry);
            _eventAggregator.GetEvent<RequestOpenFileMenuEntry>().Subscribe(OnRequestOpenFileMenuEntry);
            _eventAggregator.GetEvent<RequestModuleMenuEntry>().Subscribe(OnRequestModuleMenuEntry);
            _eventAggregator.GetEvent<RequestProcessForMultiProgMenuEntry>().Subscribe(OnRequestProcessForMultiProgMenuEntry);
            _eventAggregator.GetEvent<SelectedFilenameChangedEvent>().Subscribe(OnSelectedFilenameChanged);
            _eventAggregator.GetEvent<FileClosedEvent>().Subscribe(OnFileClosed);
            _eventAggregator.GetEvent<SaveRequest>().Subscribe(OnSaveRequest);
            _eventAggregator.GetEvent<SaveSelectedFileAsRequestEvent>().Subscribe(OnSaveSelectedFileAsRequest);
        }

        #region Methods
        private Guid? SelectedGuid
        {
            get { return SelectedFile != null ? SelectedFile.Guid : null; }
        }

        private void Publish<TEvent>(TEvent payload) where TEvent : CompositePresentationEvent<TEvent>, new()
        {
            _eventAggregator.GetEvent<TEvent>().Publish(payload);
        }

        /// <summary>
        /// Adds a module's entry below the given menu, in the order of the entries' SortId
        /// </summary>
        private void AddMenuEntry(LionMenuEntry menu, RequestMenuEntryEventArgs args, Action<RequestMenuEntryEventArgs> execute)
        {
            var entry = menu.Add(new LionMenuEntry(args.Header)
            {
                Tooltip = args.Tooltip,
                SortId = args.SortId,
                Command = new RelayCommand(o => execute(args))
            });
            int index = menu.Children.Count(e => e != entry && e.SortId <= entry.SortId);
            menu.Children.Move(menu.Children.IndexOf(entry), index);
        }

        private void OnRequestNewFileMenuEntry(RequestMenuEntryEventArgs args)
        {
            AddMenuEntry(NewMenu, args, a => Publish(new NewFileEvent { ModuleId = a.ModuleId }));
        }

        private void OnRequestOpenFileMenuEntry(RequestMenuEntryEventArgs args)
        {
            AddMenuEntry(OpenMenu, args, a =>
            {
                string filename = OpenFileDialog(a.FileFilter);
                if (!string.IsNullOrEmpty(filename))
                    Publish(new OpenFileEvent { ModuleId = a.ModuleId, Filename = filename });
            });
        }

        private void OnRequestModuleMenuEntry(RequestMenuEntryEventArgs args)
        {
            AddMenuEntry(CommandsMenu, args, a => Publish(new ModuleCommandEvent { ModuleId = a.ModuleId, Guid = SelectedGuid, ModuleCommandId = a.ModuleCommandId }));
        }

        private void OnRequestProcessForMultiProgMenuEntry(RequestMenuEntryEventArgs args)
        {
            AddMenuEntry(CommandsMenu, args, a => Publish(new StartProcessForMultiProgEvent { ModuleId = a.ModuleId, Guid = SelectedGuid, ModuleCommandId = a.ModuleCommandId }));
        }

        private void OnSelectedFilenameChanged(SelectedFilenameChangedEvent file)
        {
            if (file.Guid == null)
                return;
            if (SelectedGuid != null && SelectedGuid != file.Guid)
                _previousGuid = SelectedGuid;
            _openFiles[file.Guid.Value] = file;
            SelectedFile = file;
        }

        private void OnFileClosed(FileClosedEvent closed)
        {
            if (closed.Guid != null)
                _openFiles.Remove(closed.Guid.Value);
            SelectedFilenameChangedEvent previous = null;
            if (closed.Guid == SelectedGuid)
                SelectedFile = _previousGuid != null && _openFiles.TryGetValue(_previousGuid.Value, out previous) ? previous : null;
        }

        /// <summary>
        /// A dirty file is to be closed: ask the user, then answer with CloseSelectedFileEvent
        /// </summary>
        private void OnSaveRequest(SaveRequest request)
        {
            bool? save = AskSaveChanges(request.Filename);
            if (save == null)
                return;

            string filename = request.Filename;
            if (save == true && request.IsNewFile)
            {
                SelectedFilenameChangedEvent file;
                string filter = request.SaveAsFilter;
                if (filter == null && request.Guid != null && _openFiles.TryGetValue(request.Guid.Value, out file))
                    filter = file.SaveFileFilter;
                filename = SaveFileDialog(filter, request.SuggestedName);
                if (string.IsNullOrEmpty(filename))
                    return;
            }
            Publish(new CloseSelectedFileEvent { Guid = request.Guid, SaveBeforeClose = save, SaveAsFilename = filename });
        }

        private void OnSaveSelectedFileAsRequest(SaveSelectedFileAsRequestEvent request)
        {
            SaveAs(request.SaveAsFilter, request.SuggestedName);
        }

        private void SaveAs(string filter, string suggestedName)
        {
            if (SelectedGuid == null)
                return;
            string filename = SaveFileDialog(filter, suggestedName);
            if (!string.IsNullOrEmpty(filename))
                Publish(new SaveSelectedFileAsEvent { Guid = SelectedGuid, Filename = filename });
        }

        /// <summary>
        /// Closes all files; returns false when a file stays open (the user cancelled its save)
        /// </summary>
        public bool CloseAllFiles()
        {
            Publish(new CloseAllFilesEvent());
            return !HasOpenFiles;
        }

        private void Exit()
        {
            if (CloseAllFiles() && CloseWindow != null)
                CloseWindow();
        }
        #endregion
    }
}
