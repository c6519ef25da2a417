/*
 * Turns raw PDF bytes into plain .NET values one token at a time, reading straight from a seekable
 * stream. Whenever it reads a byte that belongs to the next token, it steps back one position.
 * ReadObject is the entry point: it skips whitespace and comments, dispatches on the first byte to
 * the literal, hex, array and dictionary readers, and otherwise reads a bare run of regular bytes.
 * Given a parser, it looks ahead for "n g R" and hands the pair to that parser, restoring the
 * position when the pattern does not match. Names and numbers come back as strings, string bodies
 * as byte arrays.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace C1.WPF.PdfViewer
{
    /// <summary>
    /// Reads PDF values byte by byte from a stream (ISO 32000-1 7.2/7.3), for file objects and
    /// content streams alike. It leaves the stream right after the value read.
    /// </summary>
    internal static class PdfLexer
    {
        /// <summary>
        /// The six PDF whitespace bytes are NUL, tab, line feed, form feed, carriage return and
        /// space.
        /// </summary>
        internal static bool IsWhite(int b)
        {
            return b == 0 || b == 9 || b == 10 || b == 12 || b == 13 || b == 32;
        }

        /// <summary>
        /// These are the bytes that end a regular token; ReadRegular stops before any of them, so
        /// "/A/B" reads as two names.
        /// </summary>
        internal static bool IsDelimiter(int b)
        {
            return b == '(' || b == ')' || b == '<' || b == '>' || b == '[' || b == ']' || b == '{' || b == '}' || b == '/' || b == '%';
        }

        /// <summary>
        /// Stops on the first byte that is neither whitespace nor inside a % comment. A comment
        /// runs up to the next CR or LF, and the outer loop then skips that byte as whitespace. At
        /// end of stream the position is left at the end.
        /// </summary>
        internal static void SkipWhite(Stream s)
        {
            int b;
            while ((b = s.ReadByte()) >= 0)
            {
                if (b == '%')
                {
                    while ((b = s.ReadByte()) >= 0 && b != 10 && b != 13)
                    {
                    }
                }
                else if (!IsWhite(b))
                {
                    // Step back so the caller reads this byte again as the start of a token.
                    s.Position--;
                    return;
                }
            }
        }

        /// <summary>
        /// Returns the next byte without consuming it, or -1 at end; at end nothing was read, so
        /// the position is not moved back.
        /// </summary>
        private static int Peek(Stream s)
        {
            int b = s.ReadByte();
            if (b >= 0)
            {
                s.Position--;
            }
            return b;
        }

        /// <summary>
        /// The next value, or null at the end. With resolve set, "n g R" becomes the parser's
        /// object. Stray ")" "]" ">>" "{" "}" come back as strings.
        /// </summary>
        internal static object ReadObject(Stream s, PdfParser resolve)
        {
            SkipWhite(s);
            int b = s.ReadByte();
            switch (b)
            {
                case -1:
                    return null;
                case '(':
                    return ReadLiteral(s);
                case '<':
                    // "<<" opens a dictionary (the second "<" is consumed here); a single "<"
                    // starts a hex string.
                    if (Peek(s) == '<')
                    {
                        s.ReadByte();
                        return ReadDictionary(s, resolve);
                    }
                    return ReadHex(s);
                case '[':
                    var list = new List<object>();
                    // Elements are read recursively until "]". End of stream inside the array ends
                    // it with the elements read so far instead of returning null.
                    while (true)
                    {
                        SkipWhite(s);
                        int c = Peek(s);
                        if (c == ']')
                        {
                            s.ReadByte();
                            break;
                        }
                        var item = ReadObject(s, resolve);
                        if (item == null)
                        {
                            break;
                        }
                        list.Add(item);
                    }
                    return list;
                // ">>" is returned as a marker, so ReadDictionary can tell that a key had no value
                // before the closing brackets.
                case '>':
                    if (Peek(s) == '>')
                    {
                        s.ReadByte();
                        return ">>";
                    }
                    return ">";
                case ')':
                case ']':
                case '{':
                case '}':
                    return ((char)b).ToString();
                // A name keeps its leading slash. Because ReadRegular stops at the next delimiter,
                // "/Type/Page" yields "/Type" here and leaves "/Page" unread.
                case '/':
                    return "/" + ReadRegular(s);
            }
            // Any other byte starts a number or keyword such as true, null or obj. Stepping back
            // lets ReadRegular include that first byte.
            s.Position--;
            var token = ReadRegular(s);
            // Reference lookahead: for "12 0 R" the token is "12", gen is "0" and the next token
            // is "R", giving resolve.GetIndirectObject(12, 0). For "12 0 obj" or "3 4 ]" the third
            // token is not "R", so the position goes back to mark and "12" is returned as a
            // number.
            if (resolve != null && IsInteger(token))
            {
                // mark sits just after the first integer, so a failed match re-reads the following
                // tokens normally.
                long mark = s.Position;
                SkipWhite(s);
                var gen = ReadRegular(s);
                if (IsInteger(gen))
                {
                    SkipWhite(s);
                    if (ReadRegular(s) == "R")
                    {
                        return resolve.GetIndirectObject(int.Parse(token), int.Parse(gen));
                    }
                }
                s.Position = mark;
            }
            return token;
        }

        /// <summary>
        /// Reads key/value pairs after "&lt;&lt;" until "&gt;" (a second "&gt;" is consumed only if
        /// present). Entries whose key lacks a leading "/" or whose value is the keyword null are
        /// dropped, so lookups later see them as missing.
        /// </summary>
        private static Dictionary<string, object> ReadDictionary(Stream s, PdfParser resolve)
        {
            var dic = new Dictionary<string, object>();
            while (true)
            {
                SkipWhite(s);
                if (Peek(s) == '>')
                {
                    s.ReadByte();
                    if (Peek(s) == '>')
                    {
                        s.ReadByte();
                    }
                    break;
                }
                // A key that is not a string (a byte array, list or dictionary), or end of stream,
                // ends the dictionary.
                var key = ReadObject(s, resolve) as string;
                if (key == null)
                {
                    break;
                }
                var value = ReadObject(s, resolve);
                // A missing value before ">>", or end of stream, closes the dictionary without
                // storing the pending key.
                if (value == null || ">>".Equals(value))
                {
                    break;
                }
                if (key.StartsWith("/") && !"null".Equals(value))
                {
                    dic[key] = value;
                }
            }
            return dic;
        }

        /// <summary>
        /// Collects bytes up to the next whitespace or delimiter and leaves that byte unread; each
        /// byte becomes one char as is. Returns "" at end of stream or when already on a delimiter.
        /// </summary>
        private static string ReadRegular(Stream s)
        {
            var sb = new StringBuilder();
            int b;
            while ((b = s.ReadByte()) >= 0)
            {
                if (IsWhite(b) || IsDelimiter(b))
                {
                    s.Position--;
                    break;
                }
                sb.Append((char)b);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Accepts only unsigned decimal digits, at most ten of them: "12" and "0" pass, while
        /// "-1", "1.5", "" and null fail.
        /// </summary>
        internal static bool IsInteger(string token)
        {
            if (string.IsNullOrEmpty(token) || token.Length > 10)
            {
                return false;
            }
            foreach (char c in token)
            {
                if (c < '0' || c > '9')
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Called after "(", so depth starts at 1 and balanced inner parentheses stay in the data:
        /// "(a(b)c)" yields a(b)c. At end of stream, what was read so far is returned.
        /// </summary>
        private static byte[] ReadLiteral(Stream s)
        {
            var ms = new MemoryStream();
            int depth = 1;
            int b;
            while ((b = s.ReadByte()) >= 0)
            {
                if (b == '(')
                {
                    depth++;
                }
                else if (b == ')')
                {
                    if (--depth == 0)
                    {
                        break;
                    }
                }
                else if (b == '\\')
                {
                    // \n \r \t \b \f become control bytes. A backslash before CR, LF or CR LF is a
                    // line continuation and writes nothing. Any other escaped byte, such as \( \)
                    // or \\, is written as itself.
                    b = s.ReadByte();
                    switch (b)
                    {
                        case 'n': b = 10; break;
                        case 'r': b = 13; break;
                        case 't': b = 9; break;
                        case 'b': b = 8; break;
                        case 'f': b = 12; break;
                        case 13:
                            if (Peek(s) == 10)
                            {
                                s.ReadByte();
                            }
                            continue;
                        case 10:
                            continue;
                        default:
                            // Up to three octal digits are read: "\101" gives 1, then 1*8+0=8,
                            // then 8*8+1=65 ('A'). The & 0xFF keeps "\777" (511) within one byte.
                            if (b >= '0' && b <= '7')
                            {
                                int v = b - '0';
                                for (int i = 0; i < 2; i++)
                                {
                                    int d = Peek(s);
                                    if (d < '0' || d > '7')
                                    {
                                        break;
                                    }
                                    s.ReadByte();
                                    v = v * 8 + d - '0';
                                }
                                b = v & 0xFF;
                            }
                            break;
                    }
                    // A backslash as the last byte of the stream ends the string.
                    if (b < 0)
                    {
                        break;
                    }
                }
                else if (b == 13)
                {
                    // An unescaped CR or CR LF inside the string becomes a single LF.
                    if (Peek(s) == 10)
                    {
                        s.ReadByte();
                    }
                    b = 10;
                }
                ms.WriteByte((byte)b);
            }
            return ms.ToArray();
        }

        /// <summary>
        /// Called after "&lt;". Reads hex digits up to "&gt;", skipping whitespace and any other
        /// non-hex byte. An odd final digit is padded with zero: "&lt;901FA&gt;" gives 0x90 0x1F
        /// 0xA0.
        /// </summary>
        private static byte[] ReadHex(Stream s)
        {
            var ms = new MemoryStream();
            int high = -1;
            int b;
            while ((b = s.ReadByte()) >= 0 && b != '>')
            {
                int v = HexValue(b);
                if (v < 0)
                {
                    continue;
                }
                if (high < 0)
                {
                    high = v;
                }
                else
                {
                    ms.WriteByte((byte)(high * 16 + v));
                    high = -1;
                }
            }
            if (high >= 0)
            {
                ms.WriteByte((byte)(high * 16));
            }
            return ms.ToArray();
        }

        /// <summary>
        /// Returns -1 for a non-hex byte, which ReadHex then skips.
        /// </summary>
        internal static int HexValue(int b)
        {
            if (b >= '0' && b <= '9') return b - '0';
            if (b >= 'a' && b <= 'f') return b - 'a' + 10;
            if (b >= 'A' && b <= 'F') return b - 'A' + 10;
            return -1;
        }
    }
}
