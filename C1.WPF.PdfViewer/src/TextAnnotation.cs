using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace C1.WPF.PdfViewer
{
    /// <summary>
    /// The note of a /Text or /Highlight annotation: its author (/T) and text (/Contents) shown
    /// as the tooltip of the drawn annotation.
    /// </summary>
    internal class TextAnnotation
    {
        private readonly Dictionary<string, object> _annot;

        public TextAnnotation(Canvas canvas, Dictionary<string, object> annot, Point anchor, PdfPageElement owner)
        {
            _annot = annot;
            Anchor = anchor;
            Owner = owner;
            canvas.ToolTip = Text;
        }

        public Point Anchor { get; private set; }

        public PdfPageElement Owner { get; private set; }

        public string Text
        {
            get
            {
                var author = PdfEncoding.GetString(PdfObject.Dereference(Get("/T")) as byte[]);
                var contents = PdfEncoding.GetString(PdfObject.Dereference(Get("/Contents")) as byte[]);
                return author.Length > 0 ? author + "\n" + contents : contents;
            }
        }

        private object Get(string key)
        {
            object value;
            return _annot.TryGetValue(key, out value) ? value : null;
        }

        /// <summary>
        /// Makes the drawn note icon show its text on hover; the flag says whether it is shown.
        /// </summary>
        public void CreateStickyNode(Canvas stickyNode, bool visible)
        {
            stickyNode.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            stickyNode.Background = Brushes.Transparent;
            stickyNode.Cursor = Cursors.Hand;
            stickyNode.ToolTip = Text;
        }
    }
}
