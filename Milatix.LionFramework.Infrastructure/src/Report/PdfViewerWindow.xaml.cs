/*
 * Window bound to a PDF viewer view model; it registers itself as that model's View and closes
 * when the model raises CloseWindow.
 */
using System;
using System.Windows;

namespace Milatix.LionFramework.Infrastructure
{
    /// <summary>
    /// Shows the page images of an IPdfViewerWindowViewModel; closes when it raises CloseWindow.
    /// </summary>
    public partial class PdfViewerWindow : Window
    {
        public PdfViewerWindow(IPdfViewerWindowViewModel viewModel)
        {
            InitializeComponent();
            ViewModel = viewModel;
            DataContext = viewModel;
            viewModel.View = this;
            viewModel.CloseWindow += ViewModel_CloseWindow;
        }

        public IPdfViewerWindowViewModel ViewModel { get; private set; }

        private void ViewModel_CloseWindow(IPdfViewerWindowViewModel viewModel, object view)
        {
            Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            // Unsubscribing here stops the view model from keeping this closed window alive
            // through its event.
            ViewModel.CloseWindow -= ViewModel_CloseWindow;
            base.OnClosed(e);
        }
    }
}
