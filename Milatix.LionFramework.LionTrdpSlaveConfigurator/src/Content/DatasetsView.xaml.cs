/*
 * Loads the view's XAML, then attaches ViewValidation so binding errors are counted in the view
 * model's ErrorCounter.
 */
using System.Windows.Controls;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Content;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
    public partial class DatasetsView : UserControl
    {
        public DatasetsView()
        {
            InitializeComponent();
            ViewValidation.Attach(this);
        }
    }
}
