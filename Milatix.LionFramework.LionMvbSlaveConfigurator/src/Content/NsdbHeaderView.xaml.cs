/*
 * WPF user control whose list box items swallow single mouse presses and only let double-clicks
 * through.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator.Content
{
    public partial class NsdbHeaderView : UserControl
    {
        public NsdbHeaderView()
        {
            InitializeComponent();
        }

        private void ListBoxItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A ClickCount of 1 is marked handled here in the tunneling phase, so a single press
            // never reaches the item's own mouse-down handling.
            if (e.ClickCount < 2)
                e.Handled = true;
        }
    }
}
