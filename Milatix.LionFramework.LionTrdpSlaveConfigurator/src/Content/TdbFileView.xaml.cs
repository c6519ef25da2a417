using System.ComponentModel;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Regions;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
    /// <summary>
    /// The document tab of one TRDP slave file. It hosts the file's own "TdbMainRegion", in which
    /// the navigation tree shows the editor of the selected entry.
    /// </summary>
    public partial class TdbFileView : UserControl, IRegionMemberLifetime, INotifyPropertyChanged
    {
        private bool _keepAlive = true;

        public TdbFileView(ITdbFileViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }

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
