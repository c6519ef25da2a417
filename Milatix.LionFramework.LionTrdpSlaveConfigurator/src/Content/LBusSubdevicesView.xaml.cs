/*
 * Loads the XAML and attaches ViewValidation, which counts binding errors in the view model's
 * ErrorCounter.
 */
using System.Windows.Controls;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
    public partial class LBusSubdevicesView : UserControl
    {
        public LBusSubdevicesView()
        {
            InitializeComponent();
            ViewValidation.Attach(this);
        }
    }
}
