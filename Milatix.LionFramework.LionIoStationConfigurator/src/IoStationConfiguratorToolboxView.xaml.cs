using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Milatix.LionFramework.Data.Model;

namespace Milatix.LionFramework.LionIoStationConfigurator
{
    /// <summary>
    /// Interaction logic for IoStationConfiguratorToolboxView.xaml
    /// </summary>
    public partial class IoStationConfiguratorToolboxView : UserControl
    {
        public IoStationConfiguratorToolboxView(IIoStationConfiguratorToolboxViewModel viewModel)
        {
            this.DataContext = viewModel;
            InitializeComponent();
        }

        /// <summary>
        /// Starts dragging the device under the mouse while the left button is held.
        /// </summary>
        private void Device_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            DragDevice(sender, e);
        }

        /// <summary>
        /// The drag itself, also used by the Safe CCU calculator toolbox.
        /// </summary>
        public static void DragDevice(object sender, MouseEventArgs e)
        {
            var device = (e.OriginalSource as FrameworkElement)?.DataContext as DeviceContainer<Device>;

            if (e.LeftButton == MouseButtonState.Pressed && device != null)
            {
                DragDrop.DoDragDrop((DependencyObject)sender, device, DragDropEffects.Copy);
            }
        }
    }
}
