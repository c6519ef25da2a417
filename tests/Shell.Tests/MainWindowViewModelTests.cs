using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Prism.Events;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Milatix.LionFramework.Infrastructure;

namespace Milatix.LionFramework.Client.Tests
{
    [TestClass]
    public class MainWindowViewModelTests
    {
        private EventAggregator _eventAggregator;
        private MainWindowViewModel _shell;
        /// <summary>
        /// Events are kept in publish order, and the tests check them by index.
        /// </summary>
        private readonly List<object> _published = new List<object>();

        [TestInitialize]
        public void Init()
        {
            // Each test gets a new aggregator and shell, so subscriptions and menu state from one
            // test never reach another.
            _eventAggregator = new EventAggregator();
            _shell = new MainWindowViewModel(_eventAggregator);
            _eventAggregator.GetEvent<NewFileEvent>().Subscribe(Record);
            _eventAggregator.GetEvent<OpenFileEvent>().Subscribe(Record);
            _eventAggregator.GetEvent<ModuleCommandEvent>().Subscribe(Record);
            _eventAggregator.GetEvent<CloseSelectedFileEvent>().Subscribe(Record);
        }

        private void Record(NewFileEvent e) { _published.Add(e); }
        private void Record(OpenFileEvent e) { _published.Add(e); }
        private void Record(ModuleCommandEvent e) { _published.Add(e); }
        private void Record(CloseSelectedFileEvent e) { _published.Add(e); }

        [TestMethod]
        public void ModuleMenuAnnouncementsBecomeEntriesThatPublishTheModulesEvents()
        {
            var file = new System.Guid?(System.Guid.NewGuid());
            // The file on view is announced with module 3 before the menu entries, and the module
            // command later carries its Guid.
            _eventAggregator.GetEvent<SelectedFilenameChangedEvent>().Publish(new SelectedFilenameChangedEvent { Guid = file, ModuleID = 3, Filename = "a.iodb" });
            _eventAggregator.GetEvent<RequestNewFileMenuEntry>().Publish(new RequestMenuEntryEventArgs { ModuleId = 3, Header = "New Calculator", SortId = 2 });
            _eventAggregator.GetEvent<RequestNewFileMenuEntry>().Publish(new RequestMenuEntryEventArgs { ModuleId = 0, Header = "New IODB", SortId = 1 });
            _eventAggregator.GetEvent<RequestOpenFileMenuEntry>().Publish(new RequestMenuEntryEventArgs { ModuleId = 3, Header = "Open Calculator", FileFilter = "IODB Files (*.iodb)|*.iodb" });
            _eventAggregator.GetEvent<RequestModuleMenuEntry>().Publish(new RequestMenuEntryEventArgs { ModuleId = 3, ModuleCommandId = 1, Header = "Delete all" });
            string askedFilter = null;
            _shell.OpenFileDialog = filter => { askedFilter = filter; return "b.iodb"; };

            // Entries are ordered by SortId, not by arrival. "New IODB" (1) comes first although
            // it was published after "New Calculator" (2).
            CollectionAssert.AreEqual(new[] { "New IODB", "New Calculator" }, _shell.NewMenu.Children.Select(e => e.Header).ToList());
            // Index 1 is "New Calculator", so the published NewFileEvent has module 3.
            _shell.NewMenu.Children[1].Command.Execute(null);
            // The open entry passes its FileFilter to the dialog and publishes the name the dialog
            // returns.
            _shell.OpenMenu.Children[0].Command.Execute(null);
            _shell.CommandsMenu.Children[0].Command.Execute(null);

            Assert.AreEqual(3, ((NewFileEvent)_published[0]).ModuleId);
            Assert.AreEqual("IODB Files (*.iodb)|*.iodb", askedFilter);
            var open = (OpenFileEvent)_published[1];
            Assert.AreEqual(3, open.ModuleId);
            Assert.AreEqual("b.iodb", open.Filename);
            var command = (ModuleCommandEvent)_published[2];
            Assert.AreEqual(1, command.ModuleCommandId);
            Assert.AreEqual(file, command.Guid);
        }

        [TestMethod]
        public void SaveRequestIsAnsweredWithTheUsersChoice()
        {
            var file = new System.Guid?(System.Guid.NewGuid());
            _shell.SaveFileDialog = (filter, name) => filter == "IODB Files (*.iodb)|*.iodb" && name == "New IODB 1.iodb" ? "/tmp/x.iodb" : null;

            // A null answer is cancel, so nothing is published and the file stays open.
            _shell.AskSaveChanges = name => null;
            _eventAggregator.GetEvent<SaveRequest>().Publish(new SaveRequest { Guid = file, Filename = "New IODB 1", IsNewFile = true, SaveAsFilter = "IODB Files (*.iodb)|*.iodb", SuggestedName = "New IODB 1.iodb" });
            Assert.AreEqual(0, _published.Count, "cancel leaves the file open");

            // For a new file, true goes through the save dialog. The stub returns a path only for
            // the exact SaveAsFilter and SuggestedName.
            _shell.AskSaveChanges = name => true;
            _eventAggregator.GetEvent<SaveRequest>().Publish(new SaveRequest { Guid = file, Filename = "New IODB 1", IsNewFile = true, SaveAsFilter = "IODB Files (*.iodb)|*.iodb", SuggestedName = "New IODB 1.iodb" });
            // False closes without saving, so no dialog is involved.
            _shell.AskSaveChanges = name => false;
            _eventAggregator.GetEvent<SaveRequest>().Publish(new SaveRequest { Guid = file, Filename = "/tmp/y.iodb" });

            var saved = (CloseSelectedFileEvent)_published[0];
            Assert.AreEqual(file, saved.Guid);
            Assert.AreEqual(true, saved.SaveBeforeClose);
            Assert.AreEqual("/tmp/x.iodb", saved.SaveAsFilename);
            Assert.AreEqual(false, ((CloseSelectedFileEvent)_published[1]).SaveBeforeClose);
        }

        [TestMethod]
        public void ClosingAFileNotOnViewLeavesTheFileOnViewCurrent()
        {
            // b announces itself while a is on view (b is saved while all files close), then b closes.
            var a = new System.Guid?(System.Guid.NewGuid());
            var b = new System.Guid?(System.Guid.NewGuid());
            _eventAggregator.GetEvent<SelectedFilenameChangedEvent>().Publish(new SelectedFilenameChangedEvent { Guid = a, Filename = "a.iodb" });
            _eventAggregator.GetEvent<SelectedFilenameChangedEvent>().Publish(new SelectedFilenameChangedEvent { Guid = b, Filename = "b.iodb" });
            _eventAggregator.GetEvent<FileClosedEvent>().Publish(new FileClosedEvent { Guid = b });

            // Close acts on a, which is still on view after b's announcement and closing.
            _shell.CloseCommand.Execute(null);
            Assert.AreEqual(a, ((CloseSelectedFileEvent)_published.Single()).Guid);
        }
    }
}
