/*
 * After the XAML is loaded, ViewValidation is attached so that binding errors raise the view
 * model's ErrorCounter.
 */
using System.Windows.Controls;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Content;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
    public partial class TdbHeaderView : UserControl
    {
        public TdbHeaderView()
        {
            InitializeComponent();
            ViewValidation.Attach(this);
        }
    }
}
