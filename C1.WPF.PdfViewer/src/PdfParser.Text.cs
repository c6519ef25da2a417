/*
 * Turns the bytes of a shown text string into characters for one font. A decoder is built per font
 * object on first use and cached in _fontDecoders. Each decoder fixes the code width (two bytes
 * for Type0 fonts, one otherwise), an optional table from a simple font's base encoding and
 * /Differences, and an optional code-to-char map read from the font's ToUnicode CMap with
 * PdfLexer. DecodeString tries the CMap map first, then the table, then the code itself as the
 * character.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace C1.WPF.PdfViewer
{
    internal partial class PdfParser
    {
        /// <summary>
        /// How one font turns codes into characters.
        /// </summary>
        private class FontDecoder
        {
            /// <summary>
            /// Set to 2 only for /Type0 fonts.
            /// </summary>
            public int CodeLength = 1;
            /// <summary>
            /// Indexed by the low byte of the code; stays null for Type0 fonts.
            /// </summary>
            public char[] Simple;
            public Dictionary<int, char> ToUnicode;
        }

        /// <summary>
        /// Keyed by the font PdfObject instance. PdfObject has no Equals override here, so lookups
        /// match by reference.
        /// </summary>
        private readonly Dictionary<PdfObject, FontDecoder> _fontDecoders = new Dictionary<PdfObject, FontDecoder>();

        /// <summary>
        /// The text of a shown string, one character per character code: ToUnicode first, then
        /// Identity-H/V (the CID as character) or the simple font's encoding. "" for null.
        /// </summary>
        public string DecodeString(byte[] bytes, PdfObject font)
        {
            if (bytes == null)
            {
                return "";
            }
            if (font == null)
            {
                return PdfEncoding.GetString(bytes);
            }
            FontDecoder decoder;
            if (!_fontDecoders.TryGetValue(font, out decoder))
            {
                _fontDecoders[font] = decoder = CreateFontDecoder(font);
            }
            var sb = new StringBuilder(bytes.Length);
            // Two-byte codes are big-endian: 0x4E 0x2D gives 0x4E2D. A lone trailing byte is used
            // by itself as the code.
            for (int i = 0; i < bytes.Length; i += decoder.CodeLength)
            {
                int code = bytes[i];
                if (decoder.CodeLength == 2 && i + 1 < bytes.Length)
                {
                    code = (code << 8) | bytes[i + 1];
                }
                char c;
                if (decoder.ToUnicode != null && decoder.ToUnicode.TryGetValue(code, out c))
                {
                    sb.Append(c);
                }
                else
                {
                    // With no table (Type0), the code itself becomes the char, e.g. 0x4E2D gives
                    // (char)0x4E2D.
                    sb.Append(decoder.Simple != null ? decoder.Simple[code & 0xFF] : (char)code);
                }
            }
            return sb.ToString();
        }

        private FontDecoder CreateFontDecoder(PdfObject font)
        {
            var decoder = new FontDecoder();
            if (font.GetString("/Subtype") == "/Type0")
            {
                decoder.CodeLength = 2;
            }
            else
            {
                // /Encoding may be a name or a dictionary. For a dictionary its /BaseEncoding name
                // is used, for a name that name, otherwise null.
                var encoding = PdfObject.Dereference(font.GetValue("/Encoding"));
                var dic = encoding as Dictionary<string, object>;
                decoder.Simple = PdfEncoding.GetBaseEncoding(dic != null ? PdfObject.Dereference(GetValue(dic, "/BaseEncoding")) as string : encoding as string);
                var differences = dic != null ? PdfObject.Dereference(GetValue(dic, "/Differences")) as List<object> : null;
                int code = 0;
                // A number sets the current code, and each following name fills that code and
                // moves to the next one: [32 /space /exclam 65 /A] fills 32, 33 and 65. Unknown
                // glyph names still advance the code, and non-string items are skipped.
                foreach (var item in differences ?? new List<object>())
                {
                    var name = PdfObject.Dereference(item) as string;
                    if (name == null)
                    {
                        continue;
                    }
                    if (!name.StartsWith("/"))
                    {
                        int.TryParse(name, out code);
                        continue;
                    }
                    var c = PdfEncoding.GetGlyph(name);
                    if (c.HasValue && code >= 0 && code < 256)
                    {
                        decoder.Simple[code] = c.Value;
                    }
                    code++;
                }
            }
            var toUnicode = font.GetPdfObject("/ToUnicode");
            if (toUnicode != null && toUnicode.IsStream)
            {
                // An IOException while reading the CMap leaves ToUnicode null, so decoding uses
                // the encoding alone.
                try
                {
                    decoder.ToUnicode = ReadToUnicode(toUnicode.GetStreamData());
                }
                catch (IOException)
                {
                }
            }
            return decoder;
        }

        private static object GetValue(Dictionary<string, object> dic, string key)
        {
            object value;
            return dic.TryGetValue(key, out value) ? value : null;
        }

        /// <summary>
        /// Reads the bfchar and bfrange sections of a ToUnicode CMap (targets in UTF-16BE).
        /// </summary>
        private static Dictionary<int, char> ReadToUnicode(byte[] cmap)
        {
            // Tokens are read without a parser, so "n g R" stays as plain tokens. Only bfchar and
            // bfrange sections are used. Each section ends at the first value that is not a string
            // body; normally this is the end keyword, which the lexer returns as a string.
            var map = new Dictionary<int, char>();
            var s = new MemoryStream(cmap, false);
            object token;
            while ((token = PdfLexer.ReadObject(s, null)) != null)
            {
                if ("beginbfchar".Equals(token))
                {
                    while (true)
                    {
                        var source = PdfLexer.ReadObject(s, null) as byte[];
                        if (source == null)
                        {
                            break;
                        }
                        AddTarget(map, ToCode(source), PdfLexer.ReadObject(s, null), 0);
                    }
                }
                else if ("beginbfrange".Equals(token))
                {
                    while (true)
                    {
                        var low = PdfLexer.ReadObject(s, null) as byte[];
                        if (low == null)
                        {
                            break;
                        }
                        // A missing high bound makes the range a single code.
                        var high = PdfLexer.ReadObject(s, null) as byte[];
                        var target = PdfLexer.ReadObject(s, null);
                        int first = ToCode(low);
                        int last = high == null ? first : ToCode(high);
                        var list = target as List<object>;
                        // An array target gives one destination per code. Otherwise the first
                        // destination is raised by the offset: <0003> <0005> <0041> maps 3, 4 and
                        // 5 to A, B and C. A range covers at most 0x10000 codes.
                        for (int code = first; code <= last && code - first < 0x10000; code++)
                        {
                            if (list != null)
                            {
                                if (code - first < list.Count)
                                {
                                    AddTarget(map, code, list[code - first], 0);
                                }
                            }
                            else
                            {
                                AddTarget(map, code, target, code - first);
                            }
                        }
                    }
                }
            }
            return map;
        }

        /// <summary>
        /// Big-endian: &lt;0102&gt; gives 0x0102. Beyond four bytes, the leading bytes are shifted
        /// out.
        /// </summary>
        private static int ToCode(byte[] bytes)
        {
            int code = 0;
            foreach (var b in bytes)
            {
                code = (code << 8) | b;
            }
            return code;
        }

        /// <summary>
        /// Only the first UTF-16 unit of a string target is kept, and an odd trailing byte is
        /// ignored. A one-byte target is taken as the char itself. A name target goes through the
        /// glyph lookup, and its increment is ignored.
        /// </summary>
        private static void AddTarget(Dictionary<int, char> map, int code, object target, int increment)
        {
            var bytes = target as byte[];
            if (bytes != null && bytes.Length >= 2)
            {
                var text = Encoding.BigEndianUnicode.GetString(bytes, 0, bytes.Length & ~1);
                map[code] = (char)(text[0] + increment);
            }
            else if (bytes != null && bytes.Length == 1)
            {
                map[code] = (char)(bytes[0] + increment);
            }
            else if (target is string)
            {
                var c = PdfEncoding.GetGlyph((string)target);
                if (c.HasValue)
                {
                    map[code] = c.Value;
                }
            }
        }
    }
}
