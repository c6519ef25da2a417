/*
 * Builds PDF files in memory and parses them with PdfParser; each file is either rendered with
 * MigraDoc or assembled byte by byte with PdfBuilder. The tests check pages, inherited page
 * attributes, cross-reference tables and streams, filters, font encodings, inline images, CID font
 * widths, and the exceptions for damaged and encrypted files. The helpers produce the encodings a
 * PDF needs: a zlib wrapper around Deflate, ASCII85, the PNG Up predictor and fixed-width
 * cross-reference rows. Page content is read as a token stream in which operators and numbers come
 * back as strings and string operands as byte arrays.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.Rendering;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace C1.WPF.PdfViewer.Tests
{
    [TestClass]
    public class PdfParserTests
    {
        [TestMethod]
        public void ParsesReportWrittenByMigraDoc()
        {
            var document = new Document();
            var section = document.AddSection();
            section.AddParagraph("Hello Prüfbericht");
            section.AddPageBreak();
            section.AddParagraph("Second page");
            var renderer = new PdfDocumentRenderer(true) { Document = document };
            renderer.RenderDocument();
            // Set after rendering and before Save, so the content streams are compressed when
            // written; the /Filter check below relies on this.
            renderer.PdfDocument.Options.CompressContentStreams = true;
            var pdf = new MemoryStream();
            renderer.PdfDocument.Save(pdf, false);

            var parser = new PdfParser(new MemoryStream(pdf.ToArray()));

            Assert.AreEqual(2, parser.Pages.Count);
            var page = parser.Pages[0];
            // The page's /Contents is a stream object, and its /Filter shows that the content was
            // Flate-compressed.
            Assert.AreEqual("/FlateDecode", ((PdfObject)page.PdfObject.GetValue("/Contents")).GetString("/Filter"));
            var tokens = ReadTokens(parser, page);
            CollectionAssert.IsSubsetOf(new[] { "BT", "Tf", "ET" }, tokens.OfType<string>().ToList());
            // MigraDoc shows each word on its own
            Assert.AreEqual("HelloPrüfbericht", ShownText(parser, page, tokens));
        }

        [TestMethod]
        public void ParsesXrefStreamWithObjectStreamAndInheritedAttributes()
        {
            var pdf = new PdfBuilder("%PDF-1.5\n");
            // Objects 2 to 4 go into one object stream: the catalog, a page tree carrying the
            // MediaBox and Rotate that the page inherits, and the page itself.
            var objects = new[]
            {
                "<</Type/Catalog/Pages 3 0 R>>",
                "<</Type/Pages/Kids[4 0 R]/Count 1/MediaBox[0 0 200 100]/Rotate -270>>",
                "<</Type/Page/Parent 3 0 R/Contents 5 0 R>>"
            };
            var header = new StringBuilder();
            var body = new StringBuilder();
            for (int i = 0; i < objects.Length; i++)
            {
                // The header lists pairs of object number and offset within the body: for i = 0 it
                // appends "2 0 ", and for i = 1 it appends "3 " followed by the length of the
                // first object plus its newline.
                header.Append(i + 2).Append(' ').Append(body.Length).Append(' ');
                body.Append(objects[i]).Append('\n');
            }
            // /First is the header length, so the offsets in the header count from where the body
            // begins; the object stream itself is object 1.
            int objStm = pdf.AddStream(1, "/Type/ObjStm/N 3/First " + header.Length, Zlib(Encoding.ASCII.GetBytes(header.ToString() + body)), true);
            // "\\051" is a PDF octal escape inside the literal string; the assertion below expects
            // it to decode to a closing parenthesis.
            int content = pdf.AddStream(5, "", Zlib(Encoding.ASCII.GetBytes("BT 10 20 Td (Hi\\051) Tj ET")), true);
            int xref = pdf.Position;
            // One 4-byte row per object 0 to 6, following /W[1 2 1]. Row 0 is the free entry, type
            // 1 rows give a file offset, and type 2 rows give the containing object stream (1) and
            // the index within it (0, 1, 2).
            var rows = new List<byte[]>
            {
                new byte[] { 0, 0, 0, 0 },
                Row(1, objStm, 0), Row(2, 1, 0), Row(2, 1, 1), Row(2, 1, 2), Row(1, content, 0), Row(1, xref, 0)
            };
            // The rows are PNG Up predicted with 4 columns, matching the row width, and then
            // zlib-compressed; /Root 2 0 R points into the object stream.
            pdf.AddStream(6, "/Type/XRef/Size 7/W[1 2 1]/Root 2 0 R/DecodeParms<</Predictor 12/Columns 4>>", Zlib(PngUp(rows)), true);
            // startxref holds the offset of the xref stream object, not of a classic table.
            pdf.Append("startxref\n" + xref + "\n%%EOF\n");

            var parser = new PdfParser(pdf.ToArray());

            Assert.AreEqual(1, parser.Pages.Count);
            var page = parser.Pages[0];
            // Rotate -270 is reported as 90, and the 200-wide MediaBox comes from the parent Pages
            // node, since the page has none.
            Assert.AreEqual(90.0, page.Rotate);
            Assert.AreEqual(200.0, page.PageRectangle.Width);
            var tokens = ReadTokens(parser, page);
            Assert.AreEqual("Hi)", parser.DecodeString(tokens.OfType<byte[]>().Single(), null));
            CollectionAssert.AreEqual(new object[] { "BT", "10", "20", "Td", "Tj", "ET" }, tokens.Where(t => t is string).ToArray());
        }

        [TestMethod]
        public void DamagedFileRaisesParserException()
        {
            // The first file has no PDF header; the second has one, but its startxref offset 999
            // lies beyond the end of the data.
            Assert.ThrowsException<PdfParserException>(() => new PdfParser(Encoding.ASCII.GetBytes("PK\x03\x04 not a pdf")));
            Assert.ThrowsException<PdfParserException>(() => new PdfParser(Encoding.ASCII.GetBytes("%PDF-1.4\n1 0 obj\n<</Type/Pages>>\nendobj\nstartxref\n999\n%%EOF")));
        }

        [TestMethod]
        public void EncryptedFileRaisesPasswordException()
        {
            // The trailer names object 3 as the encryption dictionary for the Standard handler;
            // the parser throws as soon as it is constructed.
            var pdf = ClassicPdf("/Encrypt 3 0 R", "<</Type/Catalog/Pages 2 0 R>>", "<</Type/Pages/Kids[]/Count 0>>", "<</Filter/Standard/V 1/R 2/O<00>/U<00>/P -4>>");

            Assert.ThrowsException<PdfPasswordException>(() => new PdfParser(pdf));
        }

        [TestMethod]
        public void DecodesSimpleFontDifferencesFilterChainAndInlineImage()
        {
            // The inline image is 2 by 1 pixels with 3 RGB components of 8 bits, so 6 data bytes
            // follow ID. These bytes contain "EI" themselves, so the image must end only after all
            // 6 of them, before the real " EI".
            var content = "BT /F1 12 Tf <80E42A> Tj ET BI /W 2 /H 1 /CS /RGB /BPC 8 ID \u0001EI\u00FF\u0000\u0010 EI Q";
            var a85 = Ascii85(Zlib(Encoding.GetEncoding("iso-8859-1").GetBytes(content)));
            var pdf = ClassicPdf("",
                "<</Type/Catalog/Pages 2 0 R>>",
                "<</Type/Pages/Kids[3 0 R]/Count 1>>",
                "<</Type/Page/Parent 2 0 R/MediaBox[0 0 100 100]/Resources<</Font<</F1 4 0 R>>>>/Contents 5 0 R>>",
                "<</Type/Font/Subtype/Type1/BaseFont/Helvetica/Encoding<</Type/Encoding/BaseEncoding/WinAnsiEncoding/Differences[42/bullet/uni263A]>>>>",
                "<</Length " + a85.Length + "/Filter[/ASCII85Decode/FlateDecode]>>\nstream\n" + a85 + "\nendstream");

            var parser = new PdfParser(pdf);
            var page = parser.Pages[0];
            var tokens = ReadTokens(parser, page);

            // Token 4 follows BT, /F1, 12 and Tf; its bytes 0x80, 0xE4 and 0x2A decode to the euro
            // sign, ä and the bullet from Differences.
            Assert.AreEqual("\u20AC\u00E4\u2022", parser.DecodeString((byte[])tokens[4], page.GetFont("/F1")));
            var reader = ReaderAfter(page, "BI");
            var image = page.ReadInlineImage(reader);
            CollectionAssert.AreEqual(new byte[] { 1, (byte)'E', (byte)'I', 0xFF, 0, 0x10 }, image.GetStreamData());
            // After the image, the reader continues with the operator that follows EI.
            Assert.AreEqual("Q", parser.GetObject(reader));
        }

        [TestMethod]
        public void CidFontWidthRangeFormGivesEachCodeItsWidthInAnyCulture()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // German culture uses a comma as the decimal separator, so "500.5" only reads as 500.5
            // if the widths are parsed independently of culture.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                var font = new PdfObject(null, new Dictionary<string, object>
                {
                    { "/Subtype", "/Type0" },
                    { "/DescendantFonts", new List<object> { new PdfObject(null, new Dictionary<string, object>
                        { { "/W", new List<object> { "1", new List<object> { "250", "333" }, "10", "12", "500.5" } } }, null) } }
                }, null);
                var widths = new TextState().CreateFontWidths(font).DicCharIndexWidth;
                Assert.AreEqual(333.0, widths[2]);
                Assert.AreEqual(500.5, widths[10]);
                Assert.AreEqual(500.5, widths[12]);
                Assert.IsFalse(widths.ContainsKey(13));
            }
            finally
            {
                // Restored in finally so the culture does not carry over into later tests on this
                // thread.
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        // a PDF with a classic xref of the given objects (1 = catalog) and extra trailer entries
        private static byte[] ClassicPdf(string trailer, params string[] objects)
        {
            var pdf = new PdfBuilder("%PDF-1.4\n");
            // Objects are numbered from 1 in the given order, and the offset of each is kept for
            // the table.
            var offsets = objects.Select((o, i) => pdf.AddObject(i + 1, o)).ToList();
            int xref = pdf.Position;
            // Each entry is exactly 20 bytes: a 10-digit offset, a space, a 5-digit generation, a
            // space, n, a space and a newline. Entry 0 is the free head with generation 65535, and
            // /Size counts it too, hence objects.Length + 1.
            pdf.Append("xref\n0 " + (objects.Length + 1) + "\n0000000000 65535 f \n" + string.Join("", offsets.Select(o => o.ToString("D10") + " 00000 n \n"))
                + "trailer\n<</Size " + (objects.Length + 1) + "/Root 1 0 R" + trailer + ">>\nstartxref\n" + xref + "\n%%EOF\n");
            return pdf.ToArray();
        }

        private static BinaryReader ReaderAfter(PdfPage page, string keyword)
        {
            var reader = page.GetContent();
            // Reads and discards tokens until the keyword itself has been read, leaving the reader
            // just after it.
            while (!keyword.Equals(page.Parser.GetObject(reader)))
            {
            }
            return reader;
        }

        private static string Ascii85(byte[] data)
        {
            var sb = new StringBuilder();
            // Each group of up to 4 bytes is read as a big-endian number, with missing bytes
            // padded with zeros, and written as 5 base-85 digits starting at '!'.
            for (int i = 0; i < data.Length; i += 4)
            {
                int n = System.Math.Min(4, data.Length - i);
                uint value = 0;
                for (int k = 0; k < 4; k++)
                {
                    value = (value << 8) | (k < n ? data[i + k] : 0u);
                }
                var chars = new char[5];
                for (int k = 4; k >= 0; k--)
                {
                    chars[k] = (char)('!' + value % 85);
                    value /= 85;
                }
                // A short final group of n bytes keeps only n + 1 digits, so one leftover byte
                // gives 2 characters; "~>" then marks the end of the data.
                sb.Append(chars, 0, n + 1);
            }
            return sb.Append("~>").ToString();
        }

        private static List<object> ReadTokens(PdfParser parser, PdfPage page)
        {
            var tokens = new List<object>();
            using (var reader = page.GetContent())
            {
                object token;
                // GetObject returns null at the end of the content, and every token before that,
                // operator or operand, is collected in order.
                while ((token = parser.GetObject(reader)) != null)
                {
                    tokens.Add(token);
                }
            }
            return tokens;
        }

        // the text of Tj/TJ, decoded with the font set by the last Tf
        private static string ShownText(PdfParser parser, PdfPage page, List<object> tokens)
        {
            var text = new StringBuilder();
            PdfObject font = null;
            for (int i = 0; i < tokens.Count; i++)
            {
                if ("Tf".Equals(tokens[i]))
                {
                    // The font name is two tokens before Tf, ahead of the size.
                    font = page.GetFont((string)tokens[i - 2]);
                }
                else if ("Tj".Equals(tokens[i]))
                {
                    text.Append(parser.DecodeString(tokens[i - 1] as byte[], font));
                }
                else if ("TJ".Equals(tokens[i]))
                {
                    // Number entries of a TJ array only adjust spacing; just the string parts add
                    // text.
                    foreach (var part in ((List<object>)tokens[i - 1]).OfType<byte[]>())
                    {
                        text.Append(parser.DecodeString(part, font));
                    }
                }
            }
            return text.ToString();
        }

        private static byte[] Row(int type, int field1, int field2)
        {
            // Matches /W[1 2 1]: one type byte, field1 as two big-endian bytes and field2 as one
            // byte. For example, Row(1, 300, 0) gives 1, 1, 44, 0.
            return new[] { (byte)type, (byte)(field1 >> 8), (byte)field1, (byte)field2 };
        }

        // PNG predictor "Up" (filter byte 2 before each row)
        private static byte[] PngUp(List<byte[]> rows)
        {
            var output = new MemoryStream();
            // The row before the first counts as all zeros, so the first row is written unchanged.
            var prior = new byte[rows[0].Length];
            foreach (var row in rows)
            {
                output.WriteByte(2);
                for (int i = 0; i < row.Length; i++)
                {
                    // Each byte is stored as its difference from the byte above, wrapping modulo
                    // 256; a reader adds the row above back.
                    output.WriteByte((byte)(row[i] - prior[i]));
                }
                prior = row;
            }
            return output.ToArray();
        }

        private static byte[] Zlib(byte[] data)
        {
            var output = new MemoryStream();
            // 0x78 0x9C is the zlib header for Deflate with default compression, which FlateDecode
            // expects in front of the raw Deflate data.
            output.WriteByte(0x78);
            output.WriteByte(0x9C);
            // leaveOpen is true, so disposing the DeflateStream flushes the compressed data but
            // keeps output open for the checksum.
            using (var deflate = new DeflateStream(output, CompressionMode.Compress, true))
            {
                deflate.Write(data, 0, data.Length);
            }
            // Adler-32 over the uncompressed data: a starts at 1 and b at 0, both kept modulo
            // 65521, and they are combined with b in the high and a in the low 16 bits.
            uint a = 1, b = 0;
            foreach (var d in data)
            {
                a = (a + d) % 65521;
                b = (b + a) % 65521;
            }
            uint adler = (b << 16) | a;
            // Written big-endian after the compressed data, completing the zlib stream.
            output.Write(new[] { (byte)(adler >> 24), (byte)(adler >> 16), (byte)(adler >> 8), (byte)adler }, 0, 4);
            return output.ToArray();
        }

        private class PdfBuilder
        {
            private readonly MemoryStream _data = new MemoryStream();

            public PdfBuilder(string header)
            {
                Append(header);
            }

            /// <summary>
            /// The number of bytes written so far, which is the offset where the next object
            /// starts.
            /// </summary>
            public int Position
            {
                get { return (int)_data.Length; }
            }

            public void Append(string text)
            {
                var bytes = Encoding.ASCII.GetBytes(text);
                _data.Write(bytes, 0, bytes.Length);
            }

            public int AddObject(int number, string value)
            {
                int offset = Position;
                // ISO-8859-1 keeps each character below 256 as a single byte, so object text such
                // as "ü" keeps its length in bytes.
                var bytes = Encoding.GetEncoding("iso-8859-1").GetBytes(number + " 0 obj\n" + value + "\nendobj\n");
                _data.Write(bytes, 0, bytes.Length);
                return offset;
            }

            public int AddStream(int number, string entries, byte[] data, bool flate)
            {
                int offset = Position;
                // /Length is the byte count of the data as given, which is already encoded;
                // exactly that many bytes follow the stream keyword.
                Append(number + " 0 obj\n<<" + entries + (flate ? "/Filter/FlateDecode" : "") + "/Length " + data.Length + ">>\nstream\n");
                _data.Write(data, 0, data.Length);
                Append("\nendstream\nendobj\n");
                return offset;
            }

            public byte[] ToArray()
            {
                return _data.ToArray();
            }
        }
    }
}
