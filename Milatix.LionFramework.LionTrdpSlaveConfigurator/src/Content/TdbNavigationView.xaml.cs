/*
 * Hosts a navigation tree view model and, through Prism's IRegionMemberLifetime, tells its region
 * whether to keep the view while it is deactivated.
 */
using System.ComponentModel;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Regions;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
    /// <summary>
    /// The navigation tree of one TRDP slave file, shown in the shell's "Toolbox" region.
    /// </summary>
    public partial class TdbNavigationView : UserControl, IRegionMemberLifetime, INotifyPropertyChanged
    {
        private bool _keepAlive = true;

        /// <summary>
        /// DataContext is set before InitializeComponent, so bindings resolve against the view
        /// model as the XAML loads.
        /// </summary>
        public TdbNavigationView(ITdbNavigationViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }

        /// <summary>
        /// Setting this to false lets the region remove the view once it is deactivated; every
        /// change is announced through PropertyChanged.
        /// </summary>
        public bool KeepAlive
        {
            get { return _keepAlive; }
            set
            {
                _keepAlive = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("KeepAlive"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
