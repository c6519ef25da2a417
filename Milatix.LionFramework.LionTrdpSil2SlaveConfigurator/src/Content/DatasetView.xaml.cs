/*
 * Code-behind of the dataset editor: builds the control from XAML and registers it with
 * ValidationErrorCounter.
 */
using System.Windows.Controls;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Content
{
    /// <summary>
    /// Interaction logic for DatasetView.xaml
    /// </summary>
    public partial class DatasetView : UserControl
    {
        public DatasetView()
        {
            InitializeComponent();
            ValidationErrorCounter.Attach(this);
        }
    }
}
