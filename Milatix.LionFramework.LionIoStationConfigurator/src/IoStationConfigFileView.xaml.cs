using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Milatix.LionFramework.Data.Model;

namespace Milatix.LionFramework.LionIoStationConfigurator
{
    /// <summary>
    /// Interaction logic for IoStationConfigFileView.xaml
    /// </summary>
    public partial class IoStationConfigFileView : UserControl, INotifyPropertyChanged
    {
        public IoStationConfigFileView(IIoStationConfigFileViewModel viewModel)
        {
            this.DataContext = viewModel;
            InitializeComponent();
        }

        /// <summary>
        /// A device dragged from the toolbox is placed as a copy into the slot it is dropped on;
        /// the line only accepts the device types its slot allows.
        /// </summary>
        private void Slot_Drop(object sender, DragEventArgs e)
        {
            DropDevice(sender, e);
        }

        /// <summary>
        /// The drop itself, also used by the slots of the Safe CCU calculator view.
        /// </summary>
        public static void DropDevice(object sender, DragEventArgs e)
        {
            var source = e.Data.GetData(typeof(DeviceContainer<Device>)) as DeviceContainer<Device>;
            var slot = sender as FrameworkElement;
            var line = slot?.DataContext as LineContainer;

            if (source == null || source.Device == null || line == null)
            {
                return;
            }

            var device = new DeviceContainer<Device>(source.Device.Clone() as Device);

            switch (slot.Tag as string)
            {
                case "StartPowerSupply":
                    line.StartPowerSupply = device;
                    break;
                case "StartCoupler":
                    line.StartCoupler = device;
                    break;
                case "EndCoupler":
                    line.EndCoupler = device;
                    break;
                default:
                    line.Devices.Add(device);
                    break;
            }

            e.Handled = true;
        }

        bool _keepAlive = true;
        public bool KeepAlive
        {
            get { return _keepAlive; }
            set
            {
                _keepAlive = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("KeepAlive"));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
