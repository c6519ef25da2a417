/*
 * Code-behind for a Prism navigation view that gets its view model through the constructor and
 * uses it as its DataContext. Through IRegionMemberLifetime, KeepAlive tells Prism whether to keep
 * the view in its region after navigating away. Each read or write of KeepAlive is traced, and the
 * finalizer traces when the view is collected.
 */
using System.ComponentModel;
using System.Diagnostics;
using Microsoft.Practices.Prism.Regions;

using System.Windows.Controls;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Content
{
    /// <summary>
    /// Interaction logic for TdbSil2NavigationView.xaml
    /// </summary>
    public partial class TdbSil2NavigationView : UserControl, IRegionMemberLifetime, INotifyPropertyChanged
    {
        private bool _keepAlive = true;

        public TdbSil2NavigationView(ITdbSil2NavigationViewModel viewModel)
        {
            this.DataContext = viewModel;
            InitializeComponent();
            // No handler can be attached yet, so this assignment only traces.
            KeepAlive = true;
        }

        ~TdbSil2NavigationView()
        {
            Trace.WriteLine("TrdpNavigationView terminated");
        }

        public bool KeepAlive
        {
            get
            {
                Trace.WriteLine("View Get KeepAlive " + _keepAlive.ToString());
                return _keepAlive;
            }
            set
            {
                _keepAlive = value;
                // The event is null when nothing has subscribed.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("KeepAlive"));
                }
                Trace.WriteLine("View Set KeepAlive " + _keepAlive.ToString());
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
