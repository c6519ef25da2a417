/*
 * Shows an L-Bus station; NsdbEditorViews sets its DataContext to an EAStationVM.
 */
using System.Windows.Controls;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator.Content
{
    public partial class EAStationView : UserControl
    {
        public EAStationView()
        {
            InitializeComponent();
        }
    }
}
