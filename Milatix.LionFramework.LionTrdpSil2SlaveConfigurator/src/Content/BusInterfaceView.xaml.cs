/*
 * Code-behind of the bus interface editor: builds the control from its XAML, then registers it
 * with ValidationErrorCounter.
 */
using System.Windows.Controls;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Content
{
    /// <summary>
    /// Interaction logic for BusInterfaceView.xaml
    /// </summary>
    public partial class BusInterfaceView : UserControl
    {
        public BusInterfaceView()
        {
            InitializeComponent();
            ValidationErrorCounter.Attach(this);
        }
    }
}
