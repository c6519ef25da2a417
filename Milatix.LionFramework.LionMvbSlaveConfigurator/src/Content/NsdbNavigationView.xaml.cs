/*
 * Code-behind of the navigation tree; the view model becomes the DataContext before the XAML
 * loads.
 */
using System.Windows.Controls;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator.Content
{
    public partial class NsdbNavigationView : UserControl
    {
        public NsdbNavigationView(INsdbNavigationViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
