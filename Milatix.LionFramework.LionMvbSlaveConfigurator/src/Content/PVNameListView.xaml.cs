/*
 * Code-behind that only loads the PV name list XAML, setting no DataContext.
 */
using System.Windows.Controls;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator.Content
{
    public partial class PVNameListView : UserControl
    {
        public PVNameListView()
        {
            InitializeComponent();
        }
    }
}
