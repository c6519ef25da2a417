/*
 * Wires the shell view model to this window: the dialogs, the save-changes question and closing
 * are handed to it as delegates before the view is built. Window events go back out: Delete is
 * published to the modules, and closing is cancelled while files stay open.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using Milatix.LionFramework.Infrastructure;
using Microsoft.Practices.Prism.Events;

namespace Milatix.LionFramework.Client
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml: the shell window with the menus and the regions "File" and
    /// "Toolbox"; it hands the view model its dialogs.
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly MainWindowViewModel _viewModel;

        private readonly IEventAggregator _eventAggregator;

        public MainWindow(MainWindowViewModel viewModel, IEventAggregator eventAggregator)
        {
            _viewModel = viewModel;
            _eventAggregator = eventAggregator;
            _viewModel.OpenFileDialog = ShowOpenFileDialog;
            _viewModel.SaveFileDialog = ShowSaveFileDialog;
            _viewModel.AskSaveChanges = AskSaveChanges;
            _viewModel.CloseWindow = Close;
            // Each command opens its dialog modally, owned by this window.
            _viewModel.HelpMenu.Add(new LionMenuEntry("_About") { Command = new RelayCommand(o => new About { Owner = this }.ShowDialog()) });
            _viewModel.HelpMenu.Add(new LionMenuEntry("_EULA") { Command = new RelayCommand(o => new EULA { Owner = this }.ShowDialog()) });
            DataContext = _viewModel;
            InitializeComponent();
        }

        private string ShowOpenFileDialog(string filter)
        {
            var dialog = new OpenFileDialog { Filter = filter };
            // ShowDialog returns a nullable bool, so a cancelled or closed dialog yields null,
            // which the view model's IsNullOrEmpty checks treat as no choice.
            return dialog.ShowDialog(this) == true ? dialog.FileName : null;
        }

        private string ShowSaveFileDialog(string filter, string suggestedName)
        {
            var dialog = new SaveFileDialog { Filter = filter, FileName = suggestedName };
            return dialog.ShowDialog(this) == true ? dialog.FileName : null;
        }

        private bool? AskSaveChanges(string filename)
        {
            // Cancel, or closing the box, falls to the default and yields null; OnSaveRequest then
            // returns without publishing a close.
            switch (MessageBox.Show(this, "Save the changes of " + filename + "?", "LION Framework", MessageBoxButton.YesNoCancel, MessageBoxImage.Question))
            {
                case MessageBoxResult.Yes:
                    return true;
                case MessageBoxResult.No:
                    return false;
                default:
                    return null;
            }
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
                _eventAggregator.GetEvent<DeletePressedEvent>().Publish(new DeletePressedEvent());
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // CloseAllFiles reports false while any file is still open, for example after a
            // cancelled save question, and the window then stays open.
            e.Cancel = !_viewModel.CloseAllFiles();
        }
    }
}
