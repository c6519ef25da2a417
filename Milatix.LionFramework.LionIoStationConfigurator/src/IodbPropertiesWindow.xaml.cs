/*
 * Opens the properties dialog for one Iodb container: resolves the view model from the service
 * locator, gives it the container, closes the window when the view model raises CloseWindow, and
 * places a view bound to that view model in the window's content region.
 */
using System.Windows;
using Milatix.LionFramework.Infrastructure;

namespace Milatix.LionFramework.LionIoStationConfigurator
{
    /// <summary>
    /// Interaction logic for IodbPropertiesWindow.xaml
    /// </summary>
    public partial class IodbPropertiesWindow : Window
    {
        public IodbPropertiesWindow(IodbContainer iodb)
        {
            InitializeComponent();

            ViewModel = ServiceLocator.Instance.Resolve<IIodbPropertiesViewModel>();
            ViewModel.Iodb = iodb;
            ViewModel.CloseWindow += new System.Action(ViewModel_CloseWindow);
            View = new IodbPropertiesView(ViewModel);

            InitializeComponent();
            this.iodbPropertiesRegion.Content = View;
        }

        private void ViewModel_CloseWindow()
        {
            this.Close();
        }

        public IIodbPropertiesViewModel ViewModel { get; set; }
        public IodbPropertiesView View { get; set; }
    }
}
