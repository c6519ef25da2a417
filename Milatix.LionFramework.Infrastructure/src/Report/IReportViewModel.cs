using System;
using System.Windows.Input;

namespace Milatix.LionFramework.Infrastructure
{
    /// <summary>
    /// Contract of the report window: the PDF to show, its title, the info bar and the actions
    /// the window offers. The events carry the view model and its view.
    /// </summary>
    public interface IReportViewModel
    {
        Uri PdfFile { get; set; }

        string Title { get; set; }

        bool IsInfoBarVisible { get; set; }

        string InfoBarText { get; set; }

        bool IsRefreshAvail { get; set; }

        bool IsSaveSecureAvail { get; set; }

        object View { get; set; }

        /// <summary>
        /// Name of the file view the report belongs to.
        /// </summary>
        string CurrentView { get; set; }

        /// <summary>
        /// Raises CloseWindow.
        /// </summary>
        ICommand CloseCommand { get; }

        event Action<IReportViewModel, object> CloseWindow;

        event Action<IReportViewModel, object> CreateEmail;

        event Action<IReportViewModel, object> UpdateReport;

        event Action<IReportViewModel, object> SaveSecure;
    }
}
