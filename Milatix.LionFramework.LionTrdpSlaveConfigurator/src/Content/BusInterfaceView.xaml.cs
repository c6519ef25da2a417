/*
 * Code-behind for the bus interface view: it builds the XAML content, then attaches ViewValidation
 * once the controls exist.
 */
using System.Windows.Controls;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Content;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
    public partial class BusInterfaceView : UserControl
    {
        public BusInterfaceView()
        {
            InitializeComponent();
            ViewValidation.Attach(this);
        }
    }
}
