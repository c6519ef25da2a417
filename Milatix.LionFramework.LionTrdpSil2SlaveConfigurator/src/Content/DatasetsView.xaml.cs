/*
 * Code-behind of the datasets view: it builds the XAML-defined content, then attaches a validation
 * error counter to this control.
 */
using System.Windows.Controls;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Content
{
    /// <summary>
    /// Interaction logic for DatasetsView.xaml
    /// </summary>
    public partial class DatasetsView : UserControl
    {
        public DatasetsView()
        {
            InitializeComponent();
            ValidationErrorCounter.Attach(this);
        }
    }
}
