using System.Collections.Generic;
using System.Windows.Media;

namespace C1.WPF.PdfViewer
{
    /// <summary>
    /// An object of a PDF file. An indirect object loads its value on first use; a stream keeps
    /// its encoded bytes and decodes them once. Values: names and numbers are strings ("/Name",
    /// "12.5"), strings are byte[], arrays List&lt;object&gt;, dictionaries keyed by "/Name",
    /// references PdfObject.
    /// </summary>
    internal class PdfObject
    {
        private object _content;
        private byte[] _rawStream;
        private byte[] _streamData;
        private bool _loaded;
        // object, not ImageSource, so the class loads where WPF is missing
        private object _imageSource;
        private Dictionary<string, PdfObject> _wrappers;

        internal PdfObject(PdfParser parser, int number, int generation)
        {
            Parser = parser;
            Number = number;
            Generation = generation;
        }

        internal PdfObject(PdfParser parser, object content, byte[] rawStream)
        {
            Parser = parser;
            Number = -1;
            _content = content;
            _rawStream = rawStream;
            _loaded = true;
        }

        public PdfParser Parser { get; private set; }
        internal int Number { get; private set; }
        internal int Generation { get; private set; }

        /// <summary>
        /// The value of the object; for a stream its dictionary.
        /// </summary>
        public object Content
        {
            get
            {
                EnsureLoaded();
                return _content;
            }
        }

        /// <summary>
        /// The dictionary (or stream dictionary), the same instance on every call; else null.
        /// </summary>
        public Dictionary<string, object> Dictionary
        {
            get { return Content as Dictionary<string, object>; }
        }

        internal bool IsStream
        {
            get
            {
                EnsureLoaded();
                return _rawStream != null;
            }
        }

        public ImageSource ImageSource
        {
            get { return _imageSource as ImageSource; }
            set { _imageSource = value; }
        }

        /// <summary>
        /// The object whose resources a form, pattern or appearance stream without its own uses.
        /// </summary>
        public PdfObject PageParentForXObject { get; set; }

        private void EnsureLoaded()
        {
            if (!_loaded)
            {
                _loaded = true;
                Parser.LoadIndirectObject(this, out _content, out _rawStream);
            }
        }

        /// <summary>
        /// The value under key as stored (a reference stays a PdfObject), or null.
        /// </summary>
        public object GetValue(string key)
        {
            var dic = Dictionary;
            object value;
            if (dic != null && key != null && dic.TryGetValue(key, out value))
            {
                return value;
            }
            return null;
        }

        /// <summary>
        /// The dereferenced value under key as text: names keep their "/", numbers as written.
        /// </summary>
        public string GetString(string key)
        {
            var value = Dereference(GetValue(key));
            var bytes = value as byte[];
            if (bytes != null)
            {
                return PdfEncoding.GetString(bytes);
            }
            return value as string;
        }

        public PdfObject GetPdfObject(string key)
        {
            var value = GetValue(key);
            var dic = value as Dictionary<string, object>;
            if (dic == null)
            {
                return value as PdfObject;
            }
            if (_wrappers == null)
            {
                _wrappers = new Dictionary<string, PdfObject>();
            }
            PdfObject wrapper;
            if (!_wrappers.TryGetValue(key, out wrapper))
            {
                _wrappers[key] = wrapper = Parser.Wrap(dic);
            }
            return wrapper;
        }

        /// <summary>
        /// One category ("/Font", "/XObject"...) of the resources; a form without it uses those of
        /// PageParentForXObject. Pages carry their inherited /Resources (see PdfParser).
        /// </summary>
        public Dictionary<string, object> GetResource(string category)
        {
            var resources = Dereference(GetValue("/Resources")) as Dictionary<string, object>;
            object value;
            if (resources != null && resources.TryGetValue(category, out value))
            {
                return Dereference(value) as Dictionary<string, object>;
            }
            if (PageParentForXObject != null && PageParentForXObject != this)
            {
                return PageParentForXObject.GetResource(category);
            }
            return null;
        }

        /// <summary>
        /// The decoded stream bytes. Image codecs (DCT, JPX, CCITT, JBIG2) are left undone for
        /// the image decoder. Null for a non-stream.
        /// </summary>
        public byte[] GetStreamData()
        {
            if (_streamData == null && IsStream)
            {
                _streamData = PdfFilters.Decode(_rawStream, Dictionary);
            }
            return _streamData;
        }

        /// <summary>
        /// Follows references to the value they stand for.
        /// </summary>
        public static object Dereference(object o)
        {
            for (int i = 0; i < 32 && o is PdfObject; i++)
            {
                o = ((PdfObject)o).Content;
            }
            return o;
        }
    }
}
