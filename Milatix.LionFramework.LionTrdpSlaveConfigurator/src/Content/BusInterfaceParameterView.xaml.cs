/*
 * Code-behind for the bus interface parameter view: it builds the XAML content, then attaches
 * ViewValidation once the controls exist.
 */
using System.Windows.Controls;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Content;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
    public partial class BusInterfaceParameterView : UserControl
    {
        public BusInterfaceParameterView()
        {
            InitializeComponent();
            ViewValidation.Attach(this);
        }
    }
}
