using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Milatix.LionFramework.Infrastructure
{
    /// <summary>
    /// Contract for the PDF viewer window, so modules can open it without depending on its
    /// implementation.
    /// </summary>
    public interface IPdfViewerWindowViewModel
    {
        /// <summary>
        /// Typed as object, so this contract needs no reference to a concrete view type.
        /// </summary>
        object View { get; set; }


        /// <summary>
        /// Angabe der PDF-Datei (im relativen Pfad)
        /// </summary>
        System.Uri PdfFile { get; set; }

        /// <summary>
        /// Dateiname Pdf mit pfad
        /// </summary>   
        string PathPdfFile { get; set; }

        PdfViewerData Selected_PdfViewerObj { get; set; }

        List<PdfViewerData> PdfViewerImageColl { get; set; }

        string Title { get; set; }

        /// <summary>
        /// Maximale Höhe des Viewers
        /// </summary>
        double MaxHeight { get; set; }

        //Methoden
        void CreatePdfViewer(string path, string orderNumber = null);

        /// <summary>
        /// Raised with the view model itself as first argument, so one handler can serve several
        /// viewer windows.
        /// </summary>
        event Action<IPdfViewerWindowViewModel, object> CloseWindow;

        ICommand CloseCommand { get; set; }

    }
}
