/*
 * Holds the report window's bindable state and turns its four commands into events. Each command
 * calls Raise, which calls the event's current handlers with this view model and the View object,
 * or does nothing if no one has subscribed. The setters notify bindings on every assignment, even
 * when the value has not changed.
 */
using System;
using System.Windows.Input;

namespace Milatix.LionFramework.Infrastructure
{
    /// <summary>
    /// The report window's view model: its buttons raise the events the modules handle
    /// (Close → CloseWindow, E-mail → CreateEmail, Refresh → UpdateReport, Sign → SaveSecure).
    /// </summary>
    public class ReportViewModel : BaseViewModel, IReportViewModel
    {
        private Uri _pdfFile;
        private string _title;
        private bool _isInfoBarVisible;
        private string _infoBarText;
        private bool _isRefreshAvail;
        private bool _isSaveSecureAvail;

        public ReportViewModel()
        {
            // The lambdas read the event fields when they run, not when they are created, so
            // handlers added later are still called.
            CloseCommand = new RelayCommand(o => Raise(CloseWindow));
            // E-mail is the only command with a predicate, so it stays disabled until a module
            // subscribes to CreateEmail. RelayCommand checks the predicate again on input or focus
            // changes, so a new subscription enables the button without an explicit raise.
            EmailCommand = new RelayCommand(o => Raise(CreateEmail), o => CreateEmail != null);
            RefreshCommand = new RelayCommand(o => Raise(UpdateReport));
            SignCommand = new RelayCommand(o => Raise(SaveSecure));
        }

        public event Action<IReportViewModel, object> CloseWindow;
        public event Action<IReportViewModel, object> CreateEmail;
        public event Action<IReportViewModel, object> UpdateReport;
        public event Action<IReportViewModel, object> SaveSecure;

        public Uri PdfFile
        {
            get { return _pdfFile; }
            set { _pdfFile = value; OnPropertyChanged(); }
        }

        public string Title
        {
            get { return _title; }
            set { _title = value; OnPropertyChanged(); }
        }

        public bool IsInfoBarVisible
        {
            get { return _isInfoBarVisible; }
            set { _isInfoBarVisible = value; OnPropertyChanged(); }
        }

        public string InfoBarText
        {
            get { return _infoBarText; }
            set { _infoBarText = value; OnPropertyChanged(); }
        }

        public bool IsRefreshAvail
        {
            get { return _isRefreshAvail; }
            set { _isRefreshAvail = value; OnPropertyChanged(); }
        }

        public bool IsSaveSecureAvail
        {
            get { return _isSaveSecureAvail; }
            set { _isSaveSecureAvail = value; OnPropertyChanged(); }
        }

        public object View { get; set; }

        public string CurrentView { get; set; }

        public ICommand CloseCommand { get; private set; }
        public ICommand EmailCommand { get; private set; }
        public ICommand RefreshCommand { get; private set; }
        public ICommand SignCommand { get; private set; }

        /// <summary>
        /// The event is passed in as a parameter, so the null check and the call use the same
        /// delegate even if a handler is removed in between.
        /// </summary>
        private void Raise(Action<IReportViewModel, object> handler)
        {
            if (handler != null)
            {
                handler(this, View);
            }
        }
    }
}
