/*
 * Code-behind for the com parameter view: it builds the XAML content, then attaches ViewValidation
 * once the controls exist.
 */
using System.Windows.Controls;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Content;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
    public partial class ComParameterView : UserControl
    {
        public ComParameterView()
        {
            InitializeComponent();
            ViewValidation.Attach(this);
        }
    }
}
