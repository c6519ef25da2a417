using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Milatix.LionFramework.LionIoStationConfigurator;


namespace Milatix.LionFramework.LionSafeCcuCalculator
{
    /// <summary>
    /// Interaction logic for SafeCcuCalculatorView.xaml
    /// </summary>
    public partial class SafeCcuCalculatorView : UserControl, INotifyPropertyChanged
    {

        public SafeCcuCalculatorView(ISafeCcuCalculatorViewModel viewModel)
        {
            // The view model is assigned before InitializeComponent so the XAML elements inherit
            // it as their DataContext as soon as they are created.
            this.DataContext = viewModel;
            InitializeComponent();
        }

        ~SafeCcuCalculatorView()
        {
            System.Diagnostics.Trace.WriteLine("SafeCcuCalculatorView View terminated");
        }

        private void ListBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Leaving the preview event unhandled lets the ListBox still process the key itself.
            e.Handled = false;
        }

        /// <summary>
        /// A device dragged from the toolbox is placed as a copy into the slot it is dropped on,
        /// as in the IO station view.
        /// </summary>
        private void Slot_Drop(object sender, DragEventArgs e)
        {
            IoStationConfigFileView.DropDevice(sender, e);
        }

#region IView

        bool _keepAlive = true;
        /// <summary>
        /// Starts true. Every set raises PropertyChanged, even when the value is unchanged.
        /// </summary>
        public bool KeepAlive
        {
            get
            {
                System.Diagnostics.Trace.WriteLine("View Get KeepAlive " + _keepAlive);
                return _keepAlive;
            }
            set
            {
                _keepAlive = value;
                // The event is null while nothing is subscribed.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("KeepAlive"));
                }
                System.Diagnostics.Trace.WriteLine("View Set KeepAlive " + _keepAlive);
            }
        }

        #endregion IView

#region NotifyPropertyChanged

        /// <summary>
        /// Implementation of INotifyPropertyChanged interface
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
