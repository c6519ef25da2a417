using System.ComponentModel;
using System.Windows;
using Milatix.LionFramework.Infrastructure;

namespace Milatix.LionFramework.LionIoStationConfigurator
{
    /// <summary>
    /// Interaction logic for DeviceWizardWindow.xaml. One window is kept per file and shown again
    /// for every wizard run, so closing only hides it.
    /// </summary>
    public partial class DeviceWizardWindow : Window
    {
        public DeviceWizardWindow()
        {
            ViewModel = ServiceLocator.Instance.Resolve<IDeviceWizardViewModel>();
            ViewModel.CloseWindow += ViewModel_CloseWindow;
            View = new DeviceWizardView(ViewModel);
            InitializeComponent();
            wizardRegion.Content = View;
        }

        public IDeviceWizardViewModel ViewModel { get; set; }

        public DeviceWizardView View { get; set; }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            this.Hide();
        }

        private void ViewModel_CloseWindow()
        {
            this.Close();
        }
    }
}
