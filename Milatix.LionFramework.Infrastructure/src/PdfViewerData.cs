using System.Windows.Media;

namespace Milatix.LionFramework.Infrastructure
{
    /// <summary>
    /// One page image of the PDF viewer window, with its image file and order number.
    /// </summary>
    public class PdfViewerData
    {
        public ImageSource PdfViewerImage { get; set; }
        public string ImagePathFile { get; set; }
        public string OrderNumberStr { get; set; }
    }
}
