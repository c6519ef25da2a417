/*
 * View model that turns a PDF file into a list of page images for the viewer window.
 * CreatePdfViewer opens the file and renders each page through PdfPageRenderer into a
 * PdfViewerData entry. It then replaces the bound list and selects the first page, and its setters
 * raise change notifications so bindings refresh. CloseCommand hands the View that the window
 * stored to the CloseWindow handlers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Input;
using C1.WPF.PdfViewer;

namespace Milatix.LionFramework.Infrastructure
{
    /// <summary>
    /// View model of the PDF viewer window: the pages of a PDF document as images.
    /// </summary>
    public class PdfViewerWindowViewModel : BaseViewModel, IPdfViewerWindowViewModel
    {
        private List<PdfViewerData> _pdfViewerImageColl;
        private PdfViewerData _selectedPdfViewerObj;
        private string _title;
        /// <summary>
        /// Positive infinity means there is no height limit until a caller sets one.
        /// </summary>
        private double _maxHeight = double.PositiveInfinity;

        public PdfViewerWindowViewModel()
        {
            // An empty page entry and an empty list give the bindings objects to show before
            // CreatePdfViewer runs.
            Selected_PdfViewerObj = new PdfViewerData();
            PdfViewerImageColl = new List<PdfViewerData>();
            CloseCommand = new RelayCommand(o =>
            {
                // If nothing has subscribed, the command does nothing.
                if (CloseWindow != null)
                {
                    CloseWindow(this, View);
                }
            });
        }

        public event Action<IPdfViewerWindowViewModel, object> CloseWindow;

        public object View { get; set; }

        public Uri PdfFile { get; set; }

        public string PathPdfFile { get; set; }

        public PdfViewerData Selected_PdfViewerObj
        {
            get { return _selectedPdfViewerObj; }
            set { _selectedPdfViewerObj = value; OnPropertyChanged(); }
        }

        public List<PdfViewerData> PdfViewerImageColl
        {
            get { return _pdfViewerImageColl; }
            set { _pdfViewerImageColl = value; OnPropertyChanged(); }
        }

        public string Title
        {
            get { return _title; }
            set { _title = value; OnPropertyChanged(); }
        }

        public double MaxHeight
        {
            get { return _maxHeight; }
            set { _maxHeight = value; OnPropertyChanged(); }
        }

        public ICommand CloseCommand { get; set; }

        /// <summary>
        /// Renders every page of the PDF at path into PdfViewerImageColl and selects the first.
        /// </summary>
        public void CreatePdfViewer(string path, string orderNumber = null)
        {
            PathPdfFile = path;
            // GetFullPath turns a relative path into an absolute one, which the absolute Uri
            // requires.
            PdfFile = new Uri(Path.GetFullPath(path), UriKind.Absolute);
            Title = Path.GetFileName(path);
            var pages = new List<PdfViewerData>();
            using (var stream = File.OpenRead(path))
            {
                foreach (var image in PdfPageRenderer.RenderPages(stream))
                {
                    pages.Add(new PdfViewerData { PdfViewerImage = image, ImagePathFile = path, OrderNumberStr = orderNumber });
                }
            }
            // A List raises no change events, so the pages are collected first and the property is
            // replaced once, which notifies the bindings.
            PdfViewerImageColl = pages;
            // An empty document leaves the previous selection in place.
            if (pages.Count > 0)
            {
                Selected_PdfViewerObj = pages[0];
            }
        }
    }
}
