/*
 * Code-behind of the data set view: after loading its XAML it attaches ViewValidation to itself.
 */
using System.Windows.Controls;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Content;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Views
{
    public partial class DatasetView : UserControl
    {
        public DatasetView()
        {
            InitializeComponent();
            ViewValidation.Attach(this);
        }
    }
}
