using System;
using System.ComponentModel;
using System.Windows;

namespace Milatix.LionFramework.Infrastructure
{
    /// <summary>
    /// The window around a ReportView. It closes when the view model raises CloseWindow; closed
    /// by its title bar it runs the view model's CloseCommand first, so the owner cleans up.
    /// </summary>
    public partial class ReportWindow : Window
    {
        private bool _closing;

        public ReportWindow(IReportViewModel viewModel, ReportView view)
        {
            InitializeComponent();
            ViewModel = viewModel;
            View = view;
            DataContext = viewModel;
            Content = view;
            viewModel.CloseWindow += ViewModel_CloseWindow;
        }

        public IReportViewModel ViewModel { get; private set; }

        public ReportView View { get; private set; }

        private void ViewModel_CloseWindow(IReportViewModel viewModel, object view)
        {
            if (!_closing)
            {
                _closing = true;
                Close();
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (!_closing)
            {
                _closing = true;
                ViewModel.CloseCommand.Execute(null);
            }
            base.OnClosing(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            ViewModel.CloseWindow -= ViewModel_CloseWindow;
            base.OnClosed(e);
        }
    }
}
