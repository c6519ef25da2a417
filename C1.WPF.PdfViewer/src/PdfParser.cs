/*
 * Turns the bytes of a PDF file into a list of pages and resolves objects on demand. The
 * constructor looks for a "%PDF-" header in the first 1024 bytes. It then reads the
 * cross-reference chain backwards from the last startxref, and falls back to a regex scan of the
 * whole file when that throws or gives no catalog. The resulting _xref map is used lazily:
 * GetIndirectObject hands out one cached PdfObject per object number, and LoadIndirectObject reads
 * its content either at a file offset or from a compressed object stream. After an encryption
 * check, the page tree is walked, inherited attributes are copied into each page dictionary, and
 * each leaf becomes a PdfPage. Links are resolved through the catalog's /Dests or name tree and
 * reported by page index or URI through NavigateLink.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace C1.WPF.PdfViewer
{
    /// <summary>
    /// Opens a PDF document (header, xref tables and streams, trailer, object streams, page tree)
    /// and holds the state its page elements share. The content-stream tokens come from
    /// GetObject, the text from DecodeString.
    /// </summary>
    internal partial class PdfParser
    {
        /// <summary>
        /// Only in-use entries are ever stored, because free and unknown entry types are skipped.
        /// For Type 2, Offset is the object number of the object stream, not a byte position.
        /// </summary>
        private struct XrefEntry
        {
            public int Type;          // 1 = at Offset, 2 = in object stream Offset at Index
            public long Offset;
            public int Index;
        }

        /// <summary>
        /// The whole file stays in memory. Every read opens its own MemoryStream over this array,
        /// so concurrent positions never interfere.
        /// </summary>
        private readonly byte[] _data;
        /// <summary>
        /// Keyed by object number only, so generations are not compared. Sections are read newest
        /// first, and an entry already present is never overwritten by an older section.
        /// </summary>
        private readonly Dictionary<int, XrefEntry> _xref = new Dictionary<int, XrefEntry>();
        /// <summary>
        /// Guarantees one PdfObject per object number; RebuildXref clears it along with the xref
        /// map.
        /// </summary>
        private readonly Dictionary<long, PdfObject> _objects = new Dictionary<long, PdfObject>();
        /// <summary>
        /// Per object-stream number, the positions in its decoded data of each contained object,
        /// computed once from the stream header.
        /// </summary>
        private readonly Dictionary<int, int[]> _objectStreamOffsets = new Dictionary<int, int[]>();
        /// <summary>
        /// The key is the dictionary instance, because Dictionary compares by reference, so two
        /// equal-looking direct dictionaries get separate wrappers.
        /// </summary>
        private readonly Dictionary<Dictionary<string, object>, PdfObject> _wrapped = new Dictionary<Dictionary<string, object>, PdfObject>();
        /// <summary>
        /// Merged trailer. It stays null until an xref section or the rebuild supplies one.
        /// </summary>
        private Dictionary<string, object> _trailer;

        /// <summary>
        /// Content operators of the page element's command switch.
        /// </summary>
        public static Dictionary<string, int> Operators = CreateOperators();

        /// <summary>
        /// Reports errors met while drawing (e.g. an embedded font that can't be stored).
        /// </summary>
        public Action<object, ParsingErrorEventArgs> ParsingErrorAction;

        /// <summary>
        /// Raised by OnNavigateLink with the page index a link points to, or its URI.
        /// </summary>
        public event Action<int, string> NavigateLink;

        // per annotation dictionary: the link rectangle / the form field control (or null)
        internal Dictionary<Dictionary<string, object>, object> _dicLinkControl = new Dictionary<Dictionary<string, object>, object>();
        internal Dictionary<Dictionary<string, object>, object> _dicFormFieldControl = new Dictionary<Dictionary<string, object>, object>();

        /// <summary>
        /// The stream is copied into memory from its current position to its end before any
        /// parsing.
        /// </summary>
        public PdfParser(Stream stream)
            : this(ReadAll(stream))
        {
        }

        public PdfParser(byte[] data)
        {
            // A null array becomes empty, which then fails the header check below.
            _data = data ?? new byte[0];
            Pages = new List<PdfPage>();
            // The header may follow leading bytes, but only the first 1024 bytes are searched; in
            // a 500-byte file, all 500 are searched.
            if (IndexOf(_data, "%PDF-", 0, Math.Min(_data.Length, 1024)) < 0)
            {
                throw new PdfParserException("The file is not a PDF document.");
            }
            // Any failure of the normal read, including a FormatException from a malformed number,
            // falls back to scanning the file for objects.
            try
            {
                ReadXref();
            }
            catch (Exception)
            {
                RebuildXref();
            }
            // A chain that reads cleanly can still lack a catalog; that also triggers a rebuild,
            // and RebuildXref throws if it finds none either.
            if (_trailer == null || !(PdfObject.Dereference(GetTrailerValue("/Root")) is Dictionary<string, object>))
            {
                RebuildXref();
            }
            // Encryption is only detected. The check follows any rebuild, so a trailer recovered
            // from an xref stream is checked too.
            if (GetTrailerValue("/Encrypt") != null)
            {
                throw new PdfPasswordException("The PDF document is encrypted.");
            }
            var root = PdfObject.Dereference(GetTrailerValue("/Root")) as Dictionary<string, object>;
            object pages;
            if (root == null || !root.TryGetValue("/Pages", out pages))
            {
                throw new PdfParserException("The PDF document has no page tree.");
            }
            // The walk starts with nothing inherited and an empty visited set that stops cycles in
            // /Kids.
            AddPages(pages, new Dictionary<string, object>(), new HashSet<object>());
        }

        public List<PdfPage> Pages { get; private set; }

        public bool FastMode { get; set; }

        private static byte[] ReadAll(Stream stream)
        {
            var ms = new MemoryStream();
            stream.CopyTo(ms);
            return ms.ToArray();
        }

        /// <summary>
        /// Returns null when there is no trailer or no such key. The value may still be a
        /// reference, so callers dereference it.
        /// </summary>
        private object GetTrailerValue(string key)
        {
            object value = null;
            if (_trailer != null)
            {
                _trailer.TryGetValue(key, out value);
            }
            return value;
        }

        /// <summary>
        /// Each operator's value is its position in this list, counting from 0: "m" is 0, "l" is 1,
        /// "re" is 6. The page element's switch depends on these numbers, so inserting a name
        /// anywhere but at the end shifts every later code.
        /// </summary>
        private static Dictionary<string, int> CreateOperators()
        {
            var names = "m l c v y h re S s f F f* B B* b b* n W W* BT ET Tc Tw Tz TL Tf Tr Ts Td TD Tm T* Tj TJ ' \" "
                + "CS cs SC SCN sc scn G g RG rg K k sh BI Do w J j M gs d ri i d0 d1 q Q cm MP DP BMC BDC EMC BX EX";
            var operators = new Dictionary<string, int>();
            foreach (var name in names.Split(' '))
            {
                operators[name] = operators.Count;
            }
            return operators;
        }

        #region file layer

        /// <summary>
        /// Read-only view over the shared array, with no copy made.
        /// </summary>
        private MemoryStream OpenAt(long position)
        {
            return new MemoryStream(_data, false) { Position = position };
        }

        /// <summary>
        /// Compares bytes with chars, so text must be ASCII. End is exclusive, so a match must lie
        /// wholly before it: with end 10 and "obj", starts 0 to 7 are tried. Returns -1 when
        /// nothing matches.
        /// </summary>
        private static int IndexOf(byte[] data, string text, int start, int end)
        {
            for (int i = Math.Max(0, start); i <= end - text.Length; i++)
            {
                int k = 0;
                while (k < text.Length && data[i + k] == text[k])
                {
                    k++;
                }
                if (k == text.Length)
                {
                    return i;
                }
            }
            return -1;
        }

        private void ReadXref()
        {
            // Only the last 2048 bytes are searched. The loop keeps the last occurrence, so after
            // incremental updates the newest startxref wins.
            int tail = Math.Max(0, _data.Length - 2048);
            int pos = -1;
            for (int p = IndexOf(_data, "startxref", tail, _data.Length); p >= 0; p = IndexOf(_data, "startxref", p + 1, _data.Length))
            {
                pos = p;
            }
            if (pos < 0)
            {
                throw new PdfParserException("startxref not found.");
            }
            // Skips the nine letters of "startxref" and reads the offset token that follows.
            var s = OpenAt(pos + 9);
            long offset = long.Parse((string)PdfLexer.ReadObject(s, null));
            var visited = new HashSet<long>();
            // Follows /Prev from newest to oldest section. The visited set ends loops, and an
            // offset of zero or beyond the file ends the chain.
            while (offset > 0 && offset < _data.Length && visited.Add(offset))
            {
                var section = ReadXrefSection(offset);
                // The newest trailer is taken whole; older trailers only add keys it lacks.
                if (_trailer == null)
                {
                    _trailer = section;
                }
                else
                {
                    foreach (var pair in section)
                    {
                        if (!_trailer.ContainsKey(pair.Key))
                        {
                            _trailer[pair.Key] = pair.Value;
                        }
                    }
                }
                object xrefStm;
                // A hybrid file's table also names an xref stream. Its entries fill gaps, but its
                // dictionary is not merged, and marking it visited first means it is read once.
                if (section.TryGetValue("/XRefStm", out xrefStm) && visited.Add(long.Parse((string)xrefStm)))
                {
                    ReadXrefSection(long.Parse((string)xrefStm));
                }
                object prev;
                // /Prev may be a reference, hence the dereference. A missing /Prev gives 0 and
                // ends the loop.
                offset = section.TryGetValue("/Prev", out prev) ? long.Parse((string)PdfObject.Dereference(prev)) : 0;
            }
        }

        /// <summary>
        /// Reads a classic xref table with its trailer, or an xref stream, at offset. Entries
        /// already known (from newer sections) are kept. Returns the trailer dictionary.
        /// </summary>
        private Dictionary<string, object> ReadXrefSection(long offset)
        {
            var s = OpenAt(offset);
            var first = PdfLexer.ReadObject(s, null) as string;
            // A classic table is a run of "start count" subsections, each followed by count
            // triples of offset, generation and n or f, up to the trailer keyword.
            if (first == "xref")
            {
                while (true)
                {
                    var token = PdfLexer.ReadObject(s, null) as string;
                    if (token == "trailer")
                    {
                        // Only the trailer is read with this parser, so references inside it
                        // become indirect objects; the table tokens are plain strings.
                        var trailer = PdfLexer.ReadObject(s, this) as Dictionary<string, object>;
                        if (trailer == null)
                        {
                            throw new PdfParserException("Invalid trailer.");
                        }
                        return trailer;
                    }
                    if (!PdfLexer.IsInteger(token))
                    {
                        throw new PdfParserException("Invalid xref table.");
                    }
                    int start = int.Parse(token);
                    int count = int.Parse((string)PdfLexer.ReadObject(s, null));
                    for (int i = 0; i < count; i++)
                    {
                        long entryOffset = long.Parse((string)PdfLexer.ReadObject(s, null));
                        // The generation field is read and dropped.
                        PdfLexer.ReadObject(s, null);
                        var type = PdfLexer.ReadObject(s, null) as string;
                        if (type == "n" && !_xref.ContainsKey(start + i))
                        {
                            _xref[start + i] = new XrefEntry { Type = 1, Offset = entryOffset };
                        }
                    }
                }
            }
            // Otherwise the offset must point at "n g obj" of an xref stream.
            if (!PdfLexer.IsInteger(first))
            {
                throw new PdfParserException("Invalid xref offset.");
            }
            object content;
            byte[] raw;
            ReadIndirectAt(offset, out content, out raw);
            // A fresh PdfObject outside the _objects cache, built from the content and raw bytes
            // just read.
            var stream = new PdfObject(this, content, raw);
            var dic = stream.Dictionary;
            if (dic == null || raw == null)
            {
                throw new PdfParserException("Invalid xref stream.");
            }
            ReadXrefStream(stream);
            return dic;
        }

        /// <summary>
        /// Each entry is w0+w1+w2 bytes: with /W [1 2 1], one type byte, a two-byte offset and a
        /// one-byte index. Without /Index, one run covers 0 to /Size.
        /// </summary>
        private void ReadXrefStream(PdfObject stream)
        {
            var w = (List<object>)PdfObject.Dereference(stream.GetValue("/W"));
            int w0 = ToInt(w[0]), w1 = ToInt(w[1]), w2 = ToInt(w[2]);
            var index = PdfObject.Dereference(stream.GetValue("/Index")) as List<object>
                ?? new List<object> { "0", stream.GetString("/Size") };
            var data = stream.GetStreamData();
            int pos = 0;
            for (int k = 0; k + 1 < index.Count; k += 2)
            {
                int start = ToInt(index[k]);
                int count = ToInt(index[k + 1]);
                // Entries stop silently when the decoded data runs out.
                for (int i = 0; i < count && pos + w0 + w1 + w2 <= data.Length; i++)
                {
                    // A zero-width type field means every entry is Type 1.
                    int type = w0 == 0 ? 1 : (int)ReadField(data, ref pos, w0);
                    long f1 = ReadField(data, ref pos, w1);
                    long f2 = ReadField(data, ref pos, w2);
                    // Free entries (type 0) and unknown types are ignored, and entries from newer
                    // sections are kept.
                    if ((type == 1 || type == 2) && !_xref.ContainsKey(start + i))
                    {
                        _xref[start + i] = new XrefEntry { Type = type, Offset = f1, Index = (int)f2 };
                    }
                }
            }
        }

        /// <summary>
        /// Big-endian and unsigned: the bytes 0x01 0x2C at width 2 give 300. Width 0 gives 0
        /// without advancing.
        /// </summary>
        private static long ReadField(byte[] data, ref int pos, int width)
        {
            long value = 0;
            for (int i = 0; i < width; i++)
            {
                value = (value << 8) | data[pos++];
            }
            return value;
        }

        internal static int ToInt(object value)
        {
            // Parsing through double with the invariant culture accepts "3.0" as 3 and truncates
            // "2.7" to 2.
            return (int)double.Parse(PdfObject.Dereference(value).ToString(), System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Scans the file for "n g obj" when its xref can't be read; the last trailer or the
        /// catalog becomes the trailer.
        /// </summary>
        private void RebuildXref()
        {
            // Everything learned from the failed read is discarded, including cached objects that
            // may have been loaded from wrong offsets.
            _xref.Clear();
            _objects.Clear();
            _trailer = null;
            // Latin-1 maps each byte to one char, so string positions equal byte offsets and the
            // regex match indices can serve as file offsets.
            var text = Encoding.GetEncoding("iso-8859-1").GetString(_data);
            // The lookbehind stops a match from starting inside a longer number. When an object
            // number occurs twice, the later match overwrites the earlier one, so the last
            // definition in the file wins.
            foreach (Match m in Regex.Matches(text, @"(?<![0-9])(\d{1,10})\s+(\d{1,5})\s+obj\b"))
            {
                _xref[int.Parse(m.Groups[1].Value)] = new XrefEntry { Type = 1, Offset = m.Index };
            }
            // Reading starts just after the seven letters of the last "trailer" keyword.
            int trailer = text.LastIndexOf("trailer", StringComparison.Ordinal);
            if (trailer >= 0)
            {
                _trailer = PdfLexer.ReadObject(OpenAt(trailer + 7), this) as Dictionary<string, object>;
            }
            if (_trailer == null || !_trailer.ContainsKey("/Root"))
            {
                // Without a usable trailer, every found object is loaded and inspected. The keys
                // are copied first, and objects that fail to load or inspect are skipped by the
                // empty catch.
                foreach (var number in new List<int>(_xref.Keys))
                {
                    var obj = GetIndirectObject(number, 0);
                    try
                    {
                        if (obj.GetString("/Type") == "/Catalog")
                        {
                            // The synthetic trailer holds only /Root, set to the catalog object
                            // itself.
                            _trailer = new Dictionary<string, object> { { "/Root", obj } };
                        }
                        else if (obj.GetString("/Type") == "/XRef" && obj.GetValue("/Encrypt") != null)
                        {
                            // An xref stream that declares /Encrypt supplies the whole trailer, so
                            // the constructor's encryption check sees it.
                            _trailer = obj.Dictionary;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            if (_trailer == null || PdfObject.Dereference(GetTrailerValue("/Root")) == null)
            {
                throw new PdfParserException("The PDF document is damaged: no catalog found.");
            }
        }

        /// <summary>
        /// The object (n g): the same instance every time, its value loaded on first use.
        /// </summary>
        internal PdfObject GetIndirectObject(int number, int generation)
        {
            // The generation is used only when the object is first created; later calls return the
            // cached instance whatever generation they pass.
            PdfObject obj;
            if (!_objects.TryGetValue(number, out obj))
            {
                _objects[number] = obj = new PdfObject(this, number, generation);
            }
            return obj;
        }

        /// <summary>
        /// A stand-in PdfObject for a direct dictionary, one per dictionary.
        /// </summary>
        internal PdfObject Wrap(Dictionary<string, object> dic)
        {
            PdfObject obj;
            if (!_wrapped.TryGetValue(dic, out obj))
            {
                _wrapped[dic] = obj = new PdfObject(this, dic, null);
            }
            return obj;
        }

        /// <summary>
        /// An object number absent from the xref gives null content and raw, not an error.
        /// </summary>
        internal void LoadIndirectObject(PdfObject obj, out object content, out byte[] raw)
        {
            content = null;
            raw = null;
            XrefEntry entry;
            if (!_xref.TryGetValue(obj.Number, out entry))
            {
                return;
            }
            try
            {
                if (entry.Type == 1)
                {
                    ReadIndirectAt(entry.Offset, out content, out raw);
                }
                else
                {
                    // Objects inside object streams carry no stream data, so raw stays null for
                    // them.
                    content = ReadFromObjectStream((int)entry.Offset, entry.Index);
                }
            }
            catch (PdfParserException)
            {
                // Parser errors pass through unchanged, and any other exception is rewrapped with
                // the object number.
                throw;
            }
            catch (Exception ex)
            {
                throw new PdfParserException("Object " + obj.Number + " cannot be read: " + ex.Message);
            }
        }

        private void ReadIndirectAt(long offset, out object content, out byte[] raw)
        {
            raw = null;
            var s = OpenAt(offset);
            // The object and generation numbers are read but not compared with the expected ones.
            PdfLexer.ReadObject(s, null);
            PdfLexer.ReadObject(s, null);
            if (!"obj".Equals(PdfLexer.ReadObject(s, null)))
            {
                throw new PdfParserException("No object at offset " + offset + ".");
            }
            content = PdfLexer.ReadObject(s, this);
            var dic = content as Dictionary<string, object>;
            if (dic == null)
            {
                return;
            }
            // A dictionary with no stream after it leaves the reader just after the dictionary.
            long mark = s.Position;
            if (!"stream".Equals(PdfLexer.ReadObject(s, null)))
            {
                s.Position = mark;
                return;
            }
            // The first byte after "stream" is always skipped, and so is an LF right after a CR.
            // After a lone CR, the byte that followed it is put back.
            int b = s.ReadByte();
            if (b == 13 && s.ReadByte() != 10)
            {
                s.Position--;
            }
            int start = (int)s.Position;
            int length = -1;
            object lengthValue;
            if (dic.TryGetValue("/Length", out lengthValue))
            {
                // /Length may be a reference. If the value is not an integer string, TryParse sets
                // length to 0, so a missing or bad length is only trusted when endstream follows
                // within 20 bytes.
                int.TryParse(PdfObject.Dereference(lengthValue) as string, out length);
            }
            // The declared length counts only if "endstream" begins within 20 bytes after it.
            // Otherwise the data runs to the first "endstream", minus one trailing LF and CR, so
            // "ABC\r\nendstream" gives 3 bytes.
            if (length < 0 || start + length > _data.Length || IndexOf(_data, "endstream", start + length, Math.Min(_data.Length, start + length + 20)) < 0)
            {
                int end = IndexOf(_data, "endstream", start, _data.Length);
                if (end < 0)
                {
                    end = _data.Length;
                }
                if (end > start && _data[end - 1] == 10) end--;
                if (end > start && _data[end - 1] == 13) end--;
                length = end - start;
            }
            raw = new byte[length];
            Array.Copy(_data, start, raw, 0, length);
        }

        /// <summary>
        /// The decoded stream starts with N pairs of object number and relative offset. With /First
        /// 20, the pair "7 15" places its object at 35. Offsets are computed once per stream, and
        /// an index past N throws, which LoadIndirectObject rewraps.
        /// </summary>
        private object ReadFromObjectStream(int streamNumber, int index)
        {
            var stream = GetIndirectObject(streamNumber, 0);
            var data = stream.GetStreamData();
            int[] offsets;
            if (!_objectStreamOffsets.TryGetValue(streamNumber, out offsets))
            {
                int n = ToInt(stream.GetValue("/N"));
                int first = ToInt(stream.GetValue("/First"));
                offsets = new int[n];
                var header = new MemoryStream(data, false);
                for (int i = 0; i < n; i++)
                {
                    // The object number in each pair is skipped, so the slot, not the number,
                    // selects the object.
                    PdfLexer.ReadObject(header, null);
                    offsets[i] = first + int.Parse((string)PdfLexer.ReadObject(header, null));
                }
                _objectStreamOffsets[streamNumber] = offsets;
            }
            return PdfLexer.ReadObject(new MemoryStream(data, false) { Position = offsets[index] }, this);
        }

        /// <summary>
        /// Walks the page tree; each page dictionary gets the inherited /Resources, /MediaBox,
        /// /CropBox and /Rotate it lacks.
        /// </summary>
        private void AddPages(object node, Dictionary<string, object> inherited, HashSet<object> visited)
        {
            var dic = PdfObject.Dereference(node) as Dictionary<string, object>;
            // Visited compares dictionaries by reference: a cycle ends, and a page listed twice is
            // added only once.
            if (dic == null || !visited.Add(dic))
            {
                return;
            }
            object kids;
            // Any dictionary with /Kids is treated as an inner node, whatever its /Type.
            if (dic.TryGetValue("/Kids", out kids))
            {
                // Each branch gets its own copy, so a sibling's values never leak across, and
                // nearer ancestors override farther ones.
                var inheritedHere = new Dictionary<string, object>(inherited);
                foreach (var key in new[] { "/Resources", "/MediaBox", "/CropBox", "/Rotate" })
                {
                    object value;
                    if (dic.TryGetValue(key, out value))
                    {
                        inheritedHere[key] = value;
                    }
                }
                var list = PdfObject.Dereference(kids) as List<object>;
                if (list != null)
                {
                    foreach (var kid in list)
                    {
                        AddPages(kid, inheritedHere, visited);
                    }
                }
                return;
            }
            // A page's own values win. Inherited ones are written into the parsed page dictionary
            // itself.
            foreach (var pair in inherited)
            {
                if (!dic.ContainsKey(pair.Key))
                {
                    dic[pair.Key] = pair.Value;
                }
            }
            // A referenced kid keeps its PdfObject identity, which OnNavigateLink later matches
            // against destinations. A direct dictionary gets a wrapper, and a page's index is its
            // position in Pages.
            var pageObject = node as PdfObject ?? Wrap(dic);
            Pages.Add(new PdfPage(this, pageObject, Pages.Count));
        }

        #endregion

        /// <summary>
        /// The next content-stream token or value; null at the end of the stream.
        /// </summary>
        public object GetObject(BinaryReader br)
        {
            // Reads from the reader's base stream, so the position advances past the token without
            // using the reader's own methods.
            return PdfLexer.ReadObject(br.BaseStream, null);
        }

        /// <summary>
        /// Removes the parentheses around a string written as "(...)".
        /// </summary>
        public static string UnquoteString(string s)
        {
            // Returns null, short or unwrapped strings unchanged: "(ab)" gives "ab", "()" gives
            // "".
            if (s != null && s.Length >= 2 && s[0] == '(' && s[s.Length - 1] == ')')
            {
                return s.Substring(1, s.Length - 2);
            }
            return s;
        }

        /// <summary>
        /// Resolves a link (/Dest or /A: GoTo, URI) and raises NavigateLink.
        /// </summary>
        public void OnNavigateLink(Dictionary<string, object> linkAnnot, List<PdfPage> pages)
        {
            object dest;
            string uri = null;
            // /Dest takes precedence. /A is read only when /Dest is absent, and there /D and /URI
            // are taken whatever the action's /S says.
            linkAnnot.TryGetValue("/Dest", out dest);
            object a;
            if (dest == null && linkAnnot.TryGetValue("/A", out a))
            {
                var action = PdfObject.Dereference(a) as Dictionary<string, object>;
                if (action != null)
                {
                    action.TryGetValue("/D", out dest);
                    object u;
                    if (action.TryGetValue("/URI", out u))
                    {
                        uri = PdfEncoding.GetString(PdfObject.Dereference(u) as byte[]);
                    }
                }
            }
            dest = PdfObject.Dereference(dest);
            // A name or string is looked up as a named destination, whose entry may be a
            // dictionary holding the array under /D.
            if (dest is string || dest is byte[])
            {
                dest = PdfObject.Dereference(FindNamedDestination(dest));
                var destDic = dest as Dictionary<string, object>;
                if (destDic != null && destDic.TryGetValue("/D", out dest))
                {
                    dest = PdfObject.Dereference(dest);
                }
            }
            int pageIndex = -1;
            var array = dest as List<object>;
            // Only the first element of an explicit destination is used. It matches a page by
            // object identity or by its dereferenced content.
            if (array != null && array.Count > 0)
            {
                pageIndex = pages.FindIndex(p => p.PdfObject == array[0] || p.PdfObject.Content == PdfObject.Dereference(array[0]));
            }
            // A URI-only link is raised with index -1. Nothing is raised when neither target
            // resolves or no handler is attached.
            if ((pageIndex >= 0 || uri != null) && NavigateLink != null)
            {
                NavigateLink(pageIndex, uri);
            }
        }

        private object FindNamedDestination(object name)
        {
            var root = PdfObject.Dereference(GetTrailerValue("/Root")) as Dictionary<string, object>;
            object value;
            if (root == null)
            {
                return null;
            }
            // A byte string gets a leading "/" for the catalog /Dests lookup. The name-tree lookup
            // drops that slash, so "Ch1" is sought as "/Ch1" and then as "Ch1".
            var key = name as string ?? "/" + PdfEncoding.GetString((byte[])name);
            if (root.TryGetValue("/Dests", out value) && (PdfObject.Dereference(value) as Dictionary<string, object>)?.TryGetValue(key, out value) == true)
            {
                return value;
            }
            var names = root.TryGetValue("/Names", out value) ? PdfObject.Dereference(value) as Dictionary<string, object> : null;
            return names != null && names.TryGetValue("/Dests", out value) ? FindInNameTree(value, key.Substring(1), 0) : null;
        }

        /// <summary>
        /// Each node's /Names pairs are checked before its /Kids are searched depth-first. /Limits
        /// is ignored, and depth is capped at 32, so a cyclic tree ends with null.
        /// </summary>
        private object FindInNameTree(object node, string name, int depth)
        {
            var dic = PdfObject.Dereference(node) as Dictionary<string, object>;
            object value;
            if (dic == null || depth > 32)
            {
                return null;
            }
            if (dic.TryGetValue("/Names", out value))
            {
                var list = PdfObject.Dereference(value) as List<object>;
                for (int i = 0; list != null && i + 1 < list.Count; i += 2)
                {
                    // Keys are compared after decoding, so a key that is not a byte string decodes
                    // as whatever PdfEncoding returns for null.
                    if (PdfEncoding.GetString(PdfObject.Dereference(list[i]) as byte[]) == name)
                    {
                        return list[i + 1];
                    }
                }
            }
            if (dic.TryGetValue("/Kids", out value))
            {
                foreach (var kid in PdfObject.Dereference(value) as List<object> ?? new List<object>())
                {
                    var found = FindInNameTree(kid, name, depth + 1);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Called for each text block drawn; no text search is kept here.
        /// </summary>
        public void OnTextBlockAdded(TextBlock tb)
        {
        }
    }
}
