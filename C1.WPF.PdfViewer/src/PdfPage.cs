/*
 * Wraps one page object so the renderer can get its geometry and content. The constructor reads
 * the crop box (else the media box, else a 612 by 792 point default) and /Rotate once. GetContent
 * joins the decoded /Contents streams into one reader. GetFont resolves names through
 * PdfObject.GetResource, so pointing PdfObject at a form XObject changes which fonts are found.
 * ReadInlineImage continues in the same content stream after "BI", returns the image as a stream
 * object held in memory and leaves the reader just past "EI".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace C1.WPF.PdfViewer
{
    /// <summary>
    /// One page of a document: its box, rotation, content stream, fonts and inline images.
    /// </summary>
    internal class PdfPage
    {
        internal PdfPage(PdfParser parser, PdfObject pdfObject, int pageIndex)
        {
            Parser = parser;
            PdfObject = pdfObject;
            PageIndex = pageIndex;
            // /CropBox takes precedence over /MediaBox; either may be a reference.
            var box = PdfObject.Dereference(pdfObject.GetValue("/CropBox")) as List<object>
                ?? PdfObject.Dereference(pdfObject.GetValue("/MediaBox")) as List<object>;
            // The default is used when there is no box or it has fewer than four entries.
            double[] v = { 0, 0, 612, 792 };
            if (box != null && box.Count >= 4)
            {
                for (int i = 0; i < 4; i++)
                {
                    v[i] = ParseDouble(box[i]);
                }
            }
            // Building the Rect from two corners orders them, so [0 792 612 0] gives the same
            // rectangle as [0 0 612 792].
            PageRectangle = new Rect(new Point(v[0], v[1]), new Point(v[2], v[3]));
            // The offsets move the box's lower left corner to the origin: a box of [36 36 648 828]
            // gives XOffset = YOffset = -36.
            XOffset = -PageRectangle.X;
            YOffset = -PageRectangle.Y;
            var rotate = pdfObject.GetString("/Rotate");
            int degrees = rotate == null ? 0 : (int)ParseDouble(rotate);
            // Normalizes to 0, 90, 180 or 270: -90 gives (-90 + 360) % 360 = 270, and 100 rounds
            // down through 100 / 90 * 90 = 90.
            Rotate = ((degrees % 360) + 360) % 360 / 90 * 90;
        }

        public PdfParser Parser { get; private set; }

        /// <summary>
        /// The page; while a form XObject is drawn, that form.
        /// </summary>
        public PdfObject PdfObject { get; set; }

        /// <summary>
        /// The crop box (else media box) in PDF points, unrotated.
        /// </summary>
        public Rect PageRectangle { get; private set; }

        public int PageIndex { get; private set; }

        /// <summary>
        /// 0, 90, 180 or 270.
        /// </summary>
        public double Rotate { get; private set; }

        public double XOffset { get; private set; }

        public double YOffset { get; private set; }

        internal static double ParseDouble(object value)
        {
            // Numbers are stored as strings, so they are parsed with the invariant culture to read
            // "12.5" the same in every locale; a non-numeric value makes double.Parse throw.
            return double.Parse(PdfObject.Dereference(value).ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A reader over the decoded /Contents (several streams joined by a line feed).
        /// </summary>
        public BinaryReader GetContent()
        {
            // A missing /Contents entry, or one that is neither a stream nor an array, gives an
            // empty reader.
            var data = GetContentData(PdfObject.GetValue("/Contents")) ?? new byte[0];
            return new BinaryReader(new MemoryStream(data));
        }

        public static byte[] GetContentData(PdfObject stream)
        {
            return GetContentData((object)stream);
        }

        /// <summary>
        /// A stream object yields its decoded bytes. An array, direct or behind a reference, yields
        /// each part's data followed by a line feed, so a token at the end of one stream cannot run
        /// into the next. Parts yielding null are skipped, and any other value gives null.
        /// </summary>
        private static byte[] GetContentData(object contents)
        {
            var stream = contents as PdfObject;
            if (stream != null && stream.IsStream)
            {
                return stream.GetStreamData();
            }
            var list = PdfObject.Dereference(contents) as List<object>;
            if (list == null)
            {
                return null;
            }
            var ms = new MemoryStream();
            foreach (var part in list)
            {
                var data = GetContentData(part);
                if (data != null)
                {
                    ms.Write(data, 0, data.Length);
                    ms.WriteByte(10);
                }
            }
            return ms.ToArray();
        }

        /// <summary>
        /// The font named "/F1" in the current resources, or null for any other token.
        /// </summary>
        public PdfObject GetFont(string resName)
        {
            // GetResource falls back to PageParentForXObject when the current object has no font
            // resources of its own.
            var fonts = PdfObject.GetResource("/Font");
            object font;
            if (fonts == null || resName == null || !fonts.TryGetValue(resName, out font))
            {
                return null;
            }
            // A font dictionary written inline is wrapped into a PdfObject; a reference comes back
            // as the indirect PdfObject itself.
            var dic = font as Dictionary<string, object>;
            return dic != null ? Parser.Wrap(dic) : font as PdfObject;
        }

        /// <summary>
        /// Reads an inline image after "BI": the pairs up to "ID", then the data up to "EI".
        /// Abbreviated keys and names are kept.
        /// </summary>
        public PdfObject ReadInlineImage(BinaryReader br)
        {
            // Pairs are read until the keyword ID. End of stream before ID returns null, and
            // non-string keys or null values are not stored.
            var s = br.BaseStream;
            var dic = new Dictionary<string, object>();
            while (true)
            {
                var key = Parser.GetObject(br);
                if (key == null)
                {
                    return null;
                }
                if ("ID".Equals(key))
                {
                    break;
                }
                var value = Parser.GetObject(br);
                if (key is string && value != null)
                {
                    dic[(string)key] = value;
                }
            }
            // Skips the single whitespace byte after ID; the image data starts at the next byte.
            s.ReadByte();
            long start = s.Position;
            long end = -1;
            // If the unfiltered size can be computed, it is trusted only when "EI" follows after
            // optional whitespace; otherwise the data is scanned.
            int length = GetInlineImageLength(dic);
            if (length > 0 && start + length <= s.Length)
            {
                s.Position = start + length;
                PdfLexer.SkipWhite(s);
                if (s.ReadByte() == 'E' && s.ReadByte() == 'I')
                {
                    end = start + length;
                }
            }
            if (end < 0)
            {
                s.Position = start;
                int prev = -1, b;
                while ((b = s.ReadByte()) >= 0)
                {
                    if (b == 'E' && PdfLexer.IsWhite(prev) && s.ReadByte() == 'I')
                    {
                        int next = s.ReadByte();
                        if (next < 0 || PdfLexer.IsWhite(next) || PdfLexer.IsDelimiter(next))
                        {
                            if (next >= 0) s.Position--;
                            // The position is just past "I", so subtracting 3 excludes "EI" and
                            // the whitespace byte before it.
                            end = s.Position - 3;
                            break;
                        }
                        // Not the end marker: step back so the byte after "I" is examined again.
                        s.Position--;
                    }
                    prev = b;
                }
                if (end < 0)
                {
                    // Without "EI", the rest of the stream is taken as image data.
                    end = s.Length;
                }
            }
            var raw = new byte[Math.Max(0, end - start)];
            // The position is restored after copying, so the content reader continues after "EI".
            var saved = s.Position;
            s.Position = start;
            s.Read(raw, 0, raw.Length);
            s.Position = saved;
            return new PdfObject(Parser, dic, raw);
        }

        /// <summary>
        /// Returns the unfiltered data size, or -1 when it cannot be known: a filter is set, the
        /// color space is unknown or an array, or /W is missing. Example: /W 10 /H 2 /CS /RGB /BPC
        /// 8 gives (10*3*8+7)/8*2 = 30*2 = 60. A missing /H gives 0, which the fast path rejects.
        /// </summary>
        private static int GetInlineImageLength(Dictionary<string, object> dic)
        {
            if (dic.ContainsKey("/F") || dic.ContainsKey("/Filter"))
            {
                return -1;
            }
            object value;
            // Both abbreviated and full keys and names are accepted, and no color space counts as
            // gray. An image mask always has one component of one bit.
            string cs = (dic.TryGetValue("/CS", out value) || dic.TryGetValue("/ColorSpace", out value)) ? value as string : "/G";
            bool mask = dic.TryGetValue("/IM", out value) && "true".Equals(value);
            int colors = mask ? 1 : cs == "/G" || cs == "/DeviceGray" || cs == "/I" || cs == "/Indexed" ? 1
                : cs == "/RGB" || cs == "/DeviceRGB" ? 3 : cs == "/CMYK" || cs == "/DeviceCMYK" ? 4 : -1;
            int bpc = mask ? 1 : dic.TryGetValue("/BPC", out value) ? PdfParser.ToInt(value) : 8;
            if (colors < 0 || !dic.TryGetValue("/W", out value))
            {
                return -1;
            }
            int width = PdfParser.ToInt(value);
            int height = dic.TryGetValue("/H", out value) ? PdfParser.ToInt(value) : 0;
            return (width * colors * bpc + 7) / 8 * height;
        }

        /// <summary>
        /// Null equals only null; otherwise the arrays must match in length and in every byte.
        /// </summary>
        public bool IsEqualBytes(byte[] a, byte[] b)
        {
            if (a == null || b == null)
            {
                return a == b;
            }
            if (a.Length != b.Length)
            {
                return false;
            }
            for (int i = 0; i < a.Length; i++)
            {
                if (a[i] != b[i])
                {
                    return false;
                }
            }
            return true;
        }
    }
}
