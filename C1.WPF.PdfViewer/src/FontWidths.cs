/*
 * Holds a font's width table: characters map through DicCharIndex to glyph IDs, and
 * DicCharIndexWidth maps those IDs to widths.
 */
using System.Collections.Generic;

namespace C1.WPF.PdfViewer
{
    internal class FontWidths
    {
		public List<object> Widths { get; set; }
        public int FirstIndex { get; set; }
        public int DefaultWidth { get; set; }

        /// <summary>
        /// Returns -1 when the character has no CharIndex entry, the width table is null, or the
        /// glyph ID has no width, so callers must treat -1 as no width.
        /// </summary>
        internal double GetWidthbyChar(char c)
        {
            if (this.DicCharIndex.ContainsKey(c))
            {
                CharIndex charIndex = this.DicCharIndex[c];
                int charID = charIndex.CharID;
                if ( this.DicCharIndexWidth == null || !this.DicCharIndexWidth.ContainsKey(charID))
                {
                    return -1;
                }
                return this.DicCharIndexWidth[charID];                
            }
            return -1;
        }

        public Dictionary<char, CharIndex> DicCharIndex = new Dictionary<char, CharIndex>();
        public Dictionary<int, double> DicCharIndexWidth = new Dictionary<int, double>();

    }
    internal class CharIndex
    {
        public int CharID { get; set; }
        public char CharCode { get; set; }
    }
}
