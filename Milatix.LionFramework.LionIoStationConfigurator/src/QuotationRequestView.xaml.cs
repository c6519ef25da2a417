/*
 * Hosts the quotation request form and binds it to the view model it is given.
 */
using System.Windows.Controls;

namespace Milatix.LionFramework.LionIoStationConfigurator
{
    /// <summary>
    /// Interaction logic for QuotationRequestView.xaml
    /// </summary>
    public partial class QuotationRequestView : UserControl
    {
        public QuotationRequestView(IQuotationRequestViewModel viewModel)
        {
            // Set before InitializeComponent so the bindings resolve against this view model from
            // the start.
            this.DataContext = viewModel;
            InitializeComponent();
        }
    }
}
