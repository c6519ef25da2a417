using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace C1.WPF.PdfViewer
{
    /// <summary>
    /// Shows the pages of a PDF document one below the other in a scrolling view. Source is the
    /// file (any extension); it is read into memory, so the file may be deleted or replaced while
    /// shown. Setting Source again reloads.
    /// </summary>
    public class PdfDocumentViewer : ScrollViewer
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
            "Source", typeof(Uri), typeof(PdfDocumentViewer), new PropertyMetadata(null, (d, e) => ((PdfDocumentViewer)d).LoadDocument()));

        public PdfDocumentViewer()
        {
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            Background = Brushes.Gray;
        }

        public Uri Source
        {
            get { return (Uri)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        private void LoadDocument()
        {
            var panel = new StackPanel { HorizontalAlignment = HorizontalAlignment.Center };
            Content = panel;
            if (Source == null)
            {
                return;
            }
            try
            {
                var parser = new PdfParser(File.ReadAllBytes(Source.LocalPath));
                parser.NavigateLink += (pageIndex, uri) =>
                {
                    if (pageIndex >= 0 && pageIndex < panel.Children.Count)
                    {
                        ((FrameworkElement)panel.Children[pageIndex]).BringIntoView();
                    }
                };
                foreach (var page in parser.Pages)
                {
                    var host = PdfPageRenderer.CreatePageHost(page);
                    host.Margin = new Thickness(8);
                    panel.Children.Add(host);
                }
            }
            catch (Exception ex)
            {
                panel.Children.Add(new TextBlock { Text = ex.Message, Foreground = Brushes.White, Margin = new Thickness(8) });
            }
        }
    }

    /// <summary>
    /// Renders the pages of a PDF document to bitmaps.
    /// </summary>
    public static class PdfPageRenderer
    {
        public static int GetPageCount(Stream pdf)
        {
            return new PdfParser(pdf).Pages.Count;
        }

        /// <summary>
        /// One frozen bitmap per page at 96 dpi × scale. Runs on the calling thread if it is an
        /// STA thread, else on a new one.
        /// </summary>
        public static IList<BitmapSource> RenderPages(Stream pdf, double scale = 1.0)
        {
            var data = new MemoryStream();
            pdf.CopyTo(data);
            if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA)
            {
                return Render(data.ToArray(), scale);
            }
            IList<BitmapSource> result = null;
            Exception error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    result = Render(data.ToArray(), scale);
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null)
            {
                throw error;
            }
            return result;
        }

        private static IList<BitmapSource> Render(byte[] data, double scale)
        {
            var bitmaps = new List<BitmapSource>();
            foreach (var page in new PdfParser(data).Pages)
            {
                var host = CreatePageHost(page);
                var size = new Size(host.Width, host.Height);
                host.Measure(size);
                host.Arrange(new Rect(size));
                host.UpdateLayout();
                var bitmap = new RenderTargetBitmap((int)Math.Ceiling(size.Width * scale), (int)Math.Ceiling(size.Height * scale), 96 * scale, 96 * scale, PixelFormats.Pbgra32);
                bitmap.Render(host);
                bitmap.Freeze();
                bitmaps.Add(bitmap);
            }
            return bitmaps;
        }

        /// <summary>
        /// A white canvas of the (rotated) page size holding the drawn page.
        /// </summary>
        internal static Canvas CreatePageHost(PdfPage page)
        {
            var element = new PdfPageElement(page);
            element.LoadHeader();
            try
            {
                element.ContinueLoadingCommands(TimeSpan.Zero);
                element.LoadAnnotations();
            }
            catch (Exception ex)
            {
                // a broken content stream keeps what was drawn up to the fault
                if (page.Parser.ParsingErrorAction != null)
                {
                    page.Parser.ParsingErrorAction(element, new ParsingErrorEventArgs(ex));
                }
            }
            element.IsFullyLoaded = true;
            bool turned = page.Rotate == 90 || page.Rotate == 270;
            var host = new Canvas
            {
                Width = turned ? element.Height : element.Width,
                Height = turned ? element.Width : element.Height,
                Background = Brushes.White,
                ClipToBounds = true
            };
            host.Children.Add(element);
            return host;
        }
    }
}
