/*
 * Code-behind that only loads the port list XAML and sets no DataContext.
 */
using System.Windows.Controls;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator.Content
{
    public partial class NsdbPortListView : UserControl
    {
        public NsdbPortListView()
        {
            InitializeComponent();
        }
    }
}
