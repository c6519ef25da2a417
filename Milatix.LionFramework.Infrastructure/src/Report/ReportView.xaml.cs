using System.Windows.Controls;

namespace Milatix.LionFramework.Infrastructure
{
    /// <summary>
    /// Shows the report PDF of an IReportViewModel with its info bar and buttons.
    /// </summary>
    public partial class ReportView : UserControl
    {
        public ReportView(IReportViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
