using System.Windows.Controls;
using System.Windows.Input;
using Milatix.LionFramework.LionIoStationConfigurator;

namespace Milatix.LionFramework.LionSafeCcuCalculator
{
    /// <summary>
    /// Interaction logic for SafeCcuCalculatorToolboxView.xaml
    /// </summary>
    public partial class SafeCcuCalculatorToolboxView : UserControl
    {
        public SafeCcuCalculatorToolboxView(ISafeCcuCalculatorToolboxViewModel viewModel)
        {
            this.DataContext = viewModel;
            InitializeComponent();
        }

        /// <summary>
        /// Starts dragging the device under the mouse while the left button is held.
        /// </summary>
        private void Device_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            IoStationConfiguratorToolboxView.DragDevice(sender, e);
        }
    }
}
