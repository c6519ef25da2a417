/*
 * Once the XAML is loaded, ViewValidation is attached so that invalid bindings keep the view
 * model's commands disabled.
 */
using System.Windows.Controls;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Content;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
    public partial class TelegramsView : UserControl
    {
        public TelegramsView()
        {
            InitializeComponent();
            ViewValidation.Attach(this);
        }
    }
}
