/*
 * Builds the Iodb properties control from its markup and sets the supplied view model as its data
 * context, so the markup's bindings resolve against it.
 */
using System.Windows.Controls;

namespace Milatix.LionFramework.LionIoStationConfigurator
{
    /// <summary>
    /// Interaction logic for IodbPropertiesView.xaml
    /// </summary>
    public partial class IodbPropertiesView : UserControl
    {
        public IodbPropertiesView(IIodbPropertiesViewModel viewModel)
        {
            this.InitializeComponent();
            this.DataContext = viewModel;
        }
    }
}
