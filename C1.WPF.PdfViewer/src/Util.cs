/*
 * Static helpers for stream copying, affine matrix product and inverse in WPF's row-vector layout,
 * lenient number parsing, image creation, and copying a TextBlock. CopyFrom and SetReturnRuns
 * share one static TextBlock and a pool of Run objects. Each CopyFrom result is therefore
 * overwritten by the next call, and these helpers must stay on the thread that owns that element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Documents;

namespace C1.WPF.PdfViewer
{
    internal static class Util
    {
        public static void CopyTo(Stream source, Stream destination)
        {
            // Copies in 4 KB chunks until Read returns 0. Neither stream is rewound or flushed.
            byte[] buffer = new byte[4096];
            int read;
            while ((read = source.Read(buffer, 0, buffer.Length)) != 0)
            {
                destination.Write(buffer, 0, read);
            }
        }

        public static Matrix AppendMatrix(Matrix matrix1, Matrix matrix2)
        {
            // Returns matrix1 times matrix2, so a point is transformed by matrix1 first. Example:
            // scale 2 then translate 5 on x gives (2,0,0,2,5,0), which takes (1,1) to (7,2).
            return new Matrix(
                matrix1.M11 * matrix2.M11 + matrix1.M12 * matrix2.M21,
                matrix1.M11 * matrix2.M12 + matrix1.M12 * matrix2.M22,
                matrix1.M21 * matrix2.M11 + matrix1.M22 * matrix2.M21,
                matrix1.M21 * matrix2.M12 + matrix1.M22 * matrix2.M22,
                matrix1.OffsetX * matrix2.M11 + matrix1.OffsetY * matrix2.M21 + matrix2.OffsetX,
                matrix1.OffsetX * matrix2.M12 + matrix1.OffsetY * matrix2.M22 + matrix2.OffsetY);
        }

        public static Matrix GetInverse(this Matrix m)
        {
            // Inverts through the 2x2 determinant and adjugate, mapping the translation back
            // through the inverted linear part.
            double determinant = m.M11 * m.M22 - m.M12 * m.M21;
            double num = 1 / determinant;
            return new Matrix(
                m.M22 * num,
                -m.M12 * num,
                -m.M21 * num,
                m.M11 * num,
                (m.M21 * m.OffsetY - m.OffsetX * m.M22) * num,
                (m.OffsetX * m.M12 - m.M11 * m.OffsetY) * num);
        }

        public static double ParseDouble(object obj)
        {
            double d;
            if (TryParseDouble(obj, out d))
            {
                return d;
            }

            // Throws a plain Exception when TryParseDouble fails.
            throw new Exception("Cannot parse double.");

        }

        public static bool TryParseDouble(object obj, out double d)
        {
            // Boxed float, int and double convert directly. Any other value, long included, is
            // parsed from its string with the invariant culture, so "0.5" parses the same in every
            // locale, and a null obj throws on ToString.
            if (obj is float || obj is int)
            {
                d = Convert.ToDouble(obj);
                return true;
            }
            if (obj is double)
            {
                d = (double)obj;
                return true;
            }
            return double.TryParse(obj.ToString(),
                 System.Globalization.NumberStyles.Any,
                 System.Globalization.CultureInfo.InvariantCulture,
                 out d);
        }

        private static Stack<Run> _runPool = new Stack<Run>();

        /// <summary>
        /// Copies layout and font settings and the text into the shared block and returns it, so
        /// callers always get the same instance. With one inline only Text is copied; otherwise
        /// each Run's Text and FontSize are copied in order, which assumes every inline is a Run.
        /// </summary>
        internal static TextBlock CopyFrom(TextBlock srcTextBlock)
        {
            _textblock.VerticalAlignment = srcTextBlock.VerticalAlignment;
            _textblock.HorizontalAlignment = srcTextBlock.HorizontalAlignment;
            _textblock.RenderTransform = srcTextBlock.RenderTransform;
            _textblock.FontSize = srcTextBlock.FontSize;
            _textblock.FontWeight = srcTextBlock.FontWeight;
            _textblock.FontStyle = srcTextBlock.FontStyle;
            _textblock.FontFamily = srcTextBlock.FontFamily;
            _textblock.FontStretch = srcTextBlock.FontStretch;
            _textblock.LineHeight = srcTextBlock.LineHeight;
            _textblock.LineStackingStrategy = srcTextBlock.LineStackingStrategy;
            SetReturnRuns(srcTextBlock.Inlines.Count);

            if (srcTextBlock.Inlines.Count == 1)
            {
                _textblock.Text = srcTextBlock.Text;
            }
            else
            {
                var srcInlines = srcTextBlock.Inlines.ToArray();
                var dstInlines = _textblock.Inlines.ToArray();
                for (int i = 0; i < srcTextBlock.Inlines.Count; i++)
                {
                    Run srcrun = srcInlines[i] as Run;
                    Run newrun = dstInlines[i] as Run;
                    newrun.Text = srcrun.Text;
                    newrun.FontSize = srcrun.FontSize;
                }
            }


            return _textblock;
        }

        private static void SetReturnRuns(int count)
        {
            // Matches the shared block's run count to count. Extra runs are removed from the end
            // and pushed on the pool, and missing runs are popped from the pool or created.
            if (_textblock.Inlines.Count > count)
            {
                var inlines = _textblock.Inlines.Cast<Run>().ToArray();
                for (int i = _textblock.Inlines.Count - 1; i >= count; i--)
                {
                    var inline = inlines[i];
                    _textblock.Inlines.Remove(inline);
                    _runPool.Push(inline);
                }
            }
            else if (_textblock.Inlines.Count < count)
            {
                for (int i = _textblock.Inlines.Count; i < count; i++)
                {
                    Run newrun = null;
                    if (_runPool.Count > 0)
                    {
                        newrun = _runPool.Pop();
                    }
                    if (newrun == null)
                    {
                        newrun = new Run();
                    }

                    _textblock.Inlines.Add(newrun);
                }
            }
        }

        private static readonly TextBlock _textblock = new TextBlock();

        public static ImageSource CreateImageSource(Stream stream)
        {
            // BeginInit and EndInit bracket the StreamSource assignment, as BitmapImage requires
            // for property changes made during initialization.
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.StreamSource = stream;
            image.EndInit();
            return image;
        }

    }
}
