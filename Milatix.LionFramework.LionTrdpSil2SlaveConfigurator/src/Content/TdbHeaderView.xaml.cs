/*
 * Code-behind for a WPF user control. The constructor only loads the control's XAML; it declares a
 * property-change event but raises it nowhere, and its focus-loss handler does nothing.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Content
{
    /// <summary>
    /// Interaction logic for TdbHeaderView.xaml
    /// </summary>
    public partial class TdbHeaderView : UserControl
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public TdbHeaderView()
        {
            InitializeComponent();
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
        }
    }
}
