/*
 * Hosts the quotation request view in a window, placing it in the qrRegion content control once
 * InitializeComponent has created that control. The window closes when the view model raises
 * CloseWindow. That close is cancelled and the window only hidden, so the same window, view model
 * and view stay in use for the next showing.
 */
using Milatix.LionFramework.Infrastructure;
using System.ComponentModel;
using System.Windows;

namespace Milatix.LionFramework.LionIoStationConfigurator
{
    /// <summary>
    /// Interaction logic for QuotationRequestWindow.xaml
    /// </summary>
    public partial class QuotationRequestWindow : Window
    {
        public QuotationRequestWindow()
        {
            ViewModel = ServiceLocator.Instance.Resolve<IQuotationRequestViewModel>();
            ViewModel.CloseWindow += ViewModel_CloseWindow;
            View = new QuotationRequestView(ViewModel);

            InitializeComponent();

            qrRegion.Content = View;
        }

        public QuotationRequestWindow(IQuotationRequestViewModel viewModel, QuotationRequestView view)
        {
            ViewModel = viewModel;
            View = view;
            // Only this constructor sets the window's DataContext to the view model; the
            // parameterless one does not.
            base.DataContext = ViewModel;
            ViewModel.CloseWindow += ViewModel_CloseWindow;
            InitializeComponent();

            qrRegion.Content = View;
        }

        /// <summary>
        /// Every close request, including the one from ViewModel_CloseWindow, passes through here
        /// and is cancelled.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Hide the window when it's closed for fast availability again
            e.Cancel = true;
            this.Hide();
        }

        private void ViewModel_CloseWindow()
        {
            // Close raises Closing, which turns this into a hide.
            this.Close();
        }

        public IQuotationRequestViewModel ViewModel { get; set; }
        public QuotationRequestView View { get; set; }
    }
}
