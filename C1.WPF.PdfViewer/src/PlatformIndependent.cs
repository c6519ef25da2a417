using System;
using System.Windows.Markup;
using System.Windows.Threading;

namespace C1.WPF.PdfViewer
{
    /// <summary>
    /// Platform helpers of the page element: the points-to-pixels factor, XAML loading and
    /// dispatching.
    /// </summary>
    internal static class PlatformIndependent
    {
        /// <summary>
        /// Device-independent pixels per PDF point.
        /// </summary>
        public const double DPI = 96.0 / 72.0;

        /// <summary>
        /// Parses a XAML string; null when it can't be loaded.
        /// </summary>
        public static T C1LoadXaml<T>(string xaml) where T : class
        {
            try
            {
                return XamlReader.Parse(xaml) as T;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static void BeginInvoke(Dispatcher dispatcher, Delegate action)
        {
            dispatcher.BeginInvoke(action);
        }
    }

    /// <summary>
    /// Carries an error met while a document is shown.
    /// </summary>
    public class ParsingErrorEventArgs : EventArgs
    {
        public ParsingErrorEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
    }
}
