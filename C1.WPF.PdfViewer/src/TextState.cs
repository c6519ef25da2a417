/*
 * Holds PDF text-state parameters (character and word spacing, horizontal scaling, leading, font
 * size, render mode, rise, text and line matrices) and turns them into WPF text elements.
 * GetTextBlock derives weight, style and a comma-separated family fallback list from the font's
 * /BaseFont, and GetRenderTransform maps size, scaling and rise onto the text matrix.
 * CreateFontWidths builds per-font width tables from /Widths or a descendant font's /W and caches
 * them by font object. Embedded font programs are written once to an application-data folder named
 * by their SHA-1 hash, and the resulting families are cached per instance, while the
 * installed-font list is cached once for all instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media;
using System.Runtime.InteropServices;


namespace C1.WPF.PdfViewer
{
	internal class TextState
	{
		public double Tc { get; set; }
		public double Tw { get; set; }
		public double Th { get; set; }
		public double Tl { get; set; }
		public double Tfs { get; set; }
		public int Tr { get; set; }
		public double Trise { get; set; }
		public Matrix Tm { get; set; }
		public Matrix Tlm { get; set; }
		public double Offset { get; set; }
		public PdfObject FontObject { get; set; }
		public Dictionary<PdfObject, FontWidths> FontWidths = new Dictionary<PdfObject, FontWidths>();
		/// <summary>
		/// Elements get this font size and GetRenderTransform divides by it, so a 12-point font is
		/// drawn at 12/1000 of this layout size.
		/// </summary>
		public const double FontFactor = 1000;
		/// <summary>
		/// Shared by all instances and filled on first use: each installed family name maps to the
		/// same name without spaces, compared case-insensitively.
		/// </summary>
		private static Dictionary<string, string> _fonts;
		/// <summary>
		/// Keyed by the hash of fallback list, weight and style. Only non-null fonts are stored.
		/// </summary>
		private Dictionary<int, EmbeddedFont> _embeddedFonts = new Dictionary<int, EmbeddedFont>();

		public TextState()
		{
			// Horizontal scaling is a percentage, and 100 leaves widths unchanged because
			// GetRenderTransform multiplies by Th / 100.
			Th = 100;
		}

		public string GetString(byte[] bytes)
		{
			if (FontObject == null)
			{
				return PdfEncoding.GetString(bytes);
			}
			// Without a font the bytes go through PdfEncoding. Otherwise the font object's own
			// parser decodes them, with the font object passed along.
			return FontObject.Parser.DecodeString(bytes, FontObject);
			
		}

		public TextBlock GetTextBlock()
	 {
		 TextBlock tb = new TextBlock();
		
		 tb.Style = null;
		 tb.HorizontalAlignment = HorizontalAlignment.Left;
		 tb.VerticalAlignment = VerticalAlignment.Top;

		 if (FontObject != null)
		 {
			 string ft = FontObject.GetString("/BaseFont");
			 if (ft != null)
			 {
				 // Drops the leading slash of the PDF name and turns the #20 escape back into a
				 // space.
				 ft = ft.Substring(1).Replace("#20", " ");
				 string baseFontName = ft;
				 if (ft.Contains("Bold") || ft.Contains("-Bd") || ft.Contains("Gras"))
				 {
					 tb.FontWeight = FontWeights.Bold;
				 }
				 // Checked after Bold, so a name containing both Bold and Demi ends up SemiBold.
				 if (ft.Contains("Demi"))
				 {
					 tb.FontWeight = FontWeights.SemiBold;
				 }
				 if (ft.Contains("Italic") || ft.Contains("-It") || ft.Contains("Oblique") || ft.Contains("-Ob") || ft.Contains("Italique"))
				 {
					 tb.FontStyle = FontStyles.Italic;
				 }
				 // Removes a subset tag before the plus sign. The weight and style checks above
				 // still see the full name.
				 int plusIndex = ft.IndexOf('+');
				 if (plusIndex > -1)
				 {
					 ft = ft.Substring(plusIndex + 1);
				 }
				 // A comma suffix such as ",Bold" is cut off, leaving only the family part.
				 string[] strs = ft.Split(',');
				 string ff = strs[0].Trim();
				 string fname = GetFontFamily(ff);
				 if (fname != null)
				 {
					 fname = fname + ',';
				 }
				 else
				 {
					 fname = "";
				 }
				 // Builds the fallback list from the stripped name, the full base name, the
				 // matched installed family and the part before the first hyphen. Example:
				 // /Helvetica-Bold sets Bold and yields
				 // "Helvetica-Bold,Helvetica-Bold,Arial,Helvetica".
				 GetEmbeddedFont(ff + "," + baseFontName + "," + fname + ff.Split('-')[0], tb);
			 }
		 }

		 tb.FontSize = FontFactor;
		 tb.RenderTransform = GetRenderTransform();
		
		 return tb;
	 }

		internal FontWidths CreateFontWidths(PdfObject FontObject)
		{
			// Repeat calls return the cached table. A null result below is not cached, so such
			// fonts are examined again on each call.
			if (this.FontWidths.ContainsKey(FontObject))
			{
				return this.FontWidths[FontObject];
			}

			int firstChar = -1;
			int dw = -1;
			Dictionary<int, double> dicCharIndexWidth = null;
			// A simple font's /Widths may be a direct array or an indirect object whose content is
			// the array.
			List<object> ws = FontObject.GetValue("/Widths") as List<object>;
			if (ws == null)
			{
				var obj = FontObject.GetValue("/Widths") as PdfObject;
				if (obj != null)
				{
					ws = obj.Content as List<object>;
				}
			}

			// With no /Widths, the font is treated as composite, and /W and /DW are read from the
			// first descendant font. That descendant may be an array entry or an object holding an
			// array.
			if (ws == null)
			{
				PdfObject df = null;
				List<object> descendantFonts = FontObject.GetValue("/DescendantFonts") as List<object>;
				if (descendantFonts != null && descendantFonts.Count > 0)
				{
					df = descendantFonts[0] as PdfObject;
				}
				else
				{
					df = FontObject.GetValue("/DescendantFonts") as PdfObject;
				}

				if (df == null)
				{
					// There is neither /Widths nor a descendant font, so no table exists.
					return null;
				}

				List<object> ws2 = null;
				object dw2 = null;

				if (df.Content is List<object>)
				{
					var descendantFontValues = df.Content as List<object>;
					if (descendantFontValues.Count > 0)
					{
						var descendantFont = descendantFontValues[0] as PdfObject;
						var width = descendantFont.GetValue("/W") as PdfObject;
						if (width != null)
						{
							ws2 = width.Content as List<object>;
						}
						dw2 = descendantFont.GetValue("/DW");
					}
				}
				else
				{
					ws2 = df.GetValue("/W") as List<object>;
					dw2 = df.GetValue("/DW");
				}

				if (dw2 != null)
				{
					dw = int.Parse(dw2.ToString());
				}
				if (ws2 != null)
				{
					// A /W array starts with a character code, so its first entry gives
					// FirstIndex.
					firstChar = int.Parse(ws2[0].ToString());
					ws = ws2;
				}

			}
			else
			{
				firstChar = int.Parse(
				FontObject.GetValue("/FirstChar").ToString());
				// Wraps the simple-font widths as [FirstChar, [w...]], the same shape as a /W
				// array, so GetDicWidth handles both. Example: FirstChar 32 with widths 250 and
				// 333 maps 32 to 250 and 33 to 333.
				ws = new List<object>() { firstChar.ToString(), ws };
				// /MissingWidth becomes the default width. It stays -1 when absent, as it does
				// when /DW is absent for composite fonts.
				object a = FontObject.GetValue("/MissingWidth");
				if (a != null)
				{
					dw = int.Parse(a.ToString());
				}
			}

			if (ws != null)
			{
				dicCharIndexWidth = GetDicWidth(ws);
			}

			FontWidths fw = new FontWidths();
			fw.DicCharIndexWidth = dicCharIndexWidth;
			fw.Widths = ws;
			fw.FirstIndex = firstChar;
			fw.DefaultWidth = dw;
			this.FontWidths.Add(FontObject, fw);
			return fw;
		}

		/// <summary>
		/// Walks a /W-style array whose numbers arrive as strings. A start code followed by a list
		/// assigns consecutive codes, and three strings c1 c2 w give every code from c1 to c2 the
		/// width w. Example: ["10", "12", "500"] maps 10, 11 and 12 to 500. Dictionary.Add throws
		/// when a code appears twice.
		/// </summary>
		private Dictionary<int, double> GetDicWidth(List<object> widths)
		{
			Dictionary<int, double> dicCharIndexWidth = new Dictionary<int, double>();
			int currentCharIndex = -1;
			for (int i = 0; i < widths.Count; i++)
			{

				object obj = widths[i];

				if (obj is string)
				{
					currentCharIndex = int.Parse(obj.ToString());
					// The range form needs two more entries and a string right after the start.
					// Otherwise the start code is kept for a list that follows.
					if (i + 2 < widths.Count && widths[i + 1] is string)
					{
						int lastCharIndex = int.Parse(widths[i + 1].ToString());
						var rangeWidth = double.Parse(widths[i + 2].ToString(), System.Globalization.CultureInfo.InvariantCulture);
						for (int c = currentCharIndex; c <= lastCharIndex; c++)
						{
							dicCharIndexWidth.Add(c, rangeWidth);
						}
						// Skips the end code and width that the range has already consumed.
						i += 2;
					}
				}
				else if (obj is List<object>)
				{
					var innerWds = obj as List<object>;
					foreach (object inner in innerWds)
					{

						var d = double.Parse(inner.ToString(), System.Globalization.CultureInfo.InvariantCulture);
						dicCharIndexWidth.Add(currentCharIndex, d);

						currentCharIndex++;
					}
				}
			}
			return dicCharIndexWidth;
		}


		public TextBox GetTextBox()
		{
			TextBox textBox = new TextBox();

			textBox.Style = null;
			textBox.Margin = new Thickness(0);
			textBox.Padding = new Thickness(0);
			textBox.VerticalContentAlignment = VerticalAlignment.Center;
			// With a zero or negative size the WPF default font size is kept.
			if (Tfs > 0)
			{
				textBox.FontSize = Tfs;
			}
			return textBox;
		}

		public TextState Clone()
		{
			// A shallow copy: the clone shares the font object, the FontWidths dictionary and the
			// embedded-font cache with this instance. The numeric fields and the Matrix structs
			// are copied.
			return (TextState)this.MemberwiseClone();
		}

		/// <summary>
		/// Checks whether the current font uses the WMode = 1 encoding.
		/// </summary>
		/// <returns>TRUE if the current font is vertical.</returns>
		internal bool IsVerticalEncoding()
	{
		if (FontObject == null)
		{
			return false;
		}

		// Only a string /Encoding is checked, and a vertical CMap name such as /Identity-V ends in
		// V. Any other encoding value returns false.
		object encoding = FontObject.GetValue("/Encoding");
		if (encoding == null)
		{
			return false;
		}

		var s = encoding as string;
		if (s == null)
		{
			return false;
		}

		return s.EndsWith("V");
	}

		internal Transform GetRenderTransform(double defaultFontSize = 0)
		{
			Matrix matrix;
			matrix = new Matrix();
			// Builds the glyph matrix: horizontal scale is Tfs times Th percent, the y axis is
			// flipped, and the element shifts by Tfs plus rise. Example: Tfs 12, Th 100 and no
			// rise give M11 12, M22 -12 and OffsetY 12. After division by 1000, M11 is 0.012 and
			// M22 is -0.012.
			matrix.M11 = Tfs * (Th / 100);
			matrix.M22 = -Tfs;
			matrix.OffsetY = Tfs + Trise;
			if (IsVerticalEncoding())
			{
				// Vertical fonts move along y by Offset times -Tfs, which replaces the rise-based
				// offset. Horizontal fonts move along x by Offset times the scaled size.
				matrix.OffsetY = Offset * matrix.M22;
			}
			else
			{
				matrix.OffsetX += Offset * matrix.M11;
			}
			// Only the scale entries are divided, by defaultFontSize when given and otherwise by
			// FontFactor, to match the element's font size. The offsets stay in PDF units.
			if (defaultFontSize > 0)
			{
				matrix.M11 /= defaultFontSize;
				matrix.M22 /= defaultFontSize;
			}
			else
			{
				matrix.M11 /= FontFactor;
				matrix.M22 /= FontFactor;
			}
			// The glyph matrix is applied first, then the text matrix.
			matrix = Util.AppendMatrix(matrix, Tm);
			return new MatrixTransform { Matrix = matrix };
		}

		private string GetFontFamily(string ff)
		{
			// Each longer suffix is removed before its shorter prefix (-BoldItalic before -Bold,
			// -Italique before -It, -Oblique before -Ob) so no fragment is left behind. Any
			// remaining hyphens become spaces.
			if (ff.IndexOf('-') > -1)
			{
				ff = ff.Replace("-BoldItalic", string.Empty);
				ff = ff.Replace("-BoldOblique", string.Empty);
				ff = ff.Replace("-Bold", string.Empty);
				ff = ff.Replace("-Bd", string.Empty);
				ff = ff.Replace("-Gras", string.Empty);
				ff = ff.Replace("-Demi", string.Empty);
				ff = ff.Replace("-Italic", string.Empty);
				ff = ff.Replace("-Italique", string.Empty);
				ff = ff.Replace("-It", string.Empty);
				ff = ff.Replace("-Oblique", string.Empty);
				ff = ff.Replace("-Ob", string.Empty);
				ff = ff.Replace('-', ' ');
			}

			// Times names map to Times New Roman, and Helvetica is renamed Arial, before the
			// installed-font lookup.
			if (ff.Contains("Times")) { return "Times New Roman"; }
			if (ff.Contains("Helvetica")) { return ff.Replace("Helvetica", "Arial"); }

			var fonts = GetFonts();

			// Tries the exact name ignoring case first, then the space-free form, then a substring
			// match either way. The first hit in dictionary order wins, or null is returned.
			// Example: "CourierNew" finds "Courier New" when it is installed.
			if (fonts.ContainsKey(ff))
			{
				return ff;
			}

			foreach (var font in fonts.Keys)
			{
				if (fonts[font] == ff)
				{
					return font;
				}
			}

			foreach (var font in fonts.Keys)
			{
				if (ff.Contains(fonts[font]) || fonts[font].Contains(ff))
				{
					return font;
				}
			}

			return null;
		}

		private Dictionary<string, string> GetFonts()
		{
			if (_fonts == null)
			{
				_fonts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				foreach (var font in Fonts.SystemFontFamilies)
				{
					_fonts[font.Source] = font.Source.Replace(" ", string.Empty);
				}
			}

			return _fonts;
		}

		private bool GetEmbeddedFont(string fontName, TextBox tb)
		{
			// The private overload always returns an instance, so this always returns true. The
			// family is applied later through the box's dispatcher, not immediately.
			var h = string.Format("{0}:{1}:{2}", fontName, tb.FontWeight, tb.FontStyle).GetHashCode();
			EmbeddedFont ef = null;
			if (!_embeddedFonts.TryGetValue(h, out ef))
			{
				ef = GetEmbeddedFont(fontName, h);
				if (ef != null)
				{
					_embeddedFonts[h] = ef;
				}
			}

			if (ef != null)
			{
				PlatformIndependent.BeginInvoke(tb.Dispatcher, new Action(() => ef.Apply(tb)));
			}

			return ef != null;
		}

		private bool GetEmbeddedFont(string fontName, TextBlock tb)
		{
			var h = string.Format("{0}:{1}:{2}", fontName, tb.FontWeight, tb.FontStyle).GetHashCode();
			EmbeddedFont ef = null;
			if (!_embeddedFonts.TryGetValue(h, out ef))
			{
				ef = GetEmbeddedFont(fontName, h);
				if (ef != null)
				{
					_embeddedFonts[h] = ef;
				}
			}

			if (ef != null)
			{
				// Unlike the TextBox overload, this sets the family right away.
				ef.Apply(tb);
			}

			return ef != null;
		}

		class EmbeddedFont
		{
			private FontFamily _fontFamily;

			/// <summary>
			/// Starts with the plain fallback list as the family. It tries to replace that with a
			/// cached file only when a font program exists.
			/// </summary>
			public EmbeddedFont(string fontName, int fontID, PdfObject fontFile)
			{
				_fontFamily = new FontFamily(fontName);
				if (fontFile == null)
				{
					return;
				}

				try
				{
					var appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
						appData = Path.Combine(appData, "C1Fonts");

					var data = fontFile.GetStreamData();
					// The SHA-1 hash of the font bytes names the cache folder, so identical font
					// programs share one file and a file already written is reused.
					var uid = BitConverter.ToString(new System.Security.Cryptography.SHA1CryptoServiceProvider().ComputeHash(data));

					fontName = AddFontSourceName(fontName, data);

					var embeddedFont = Path.Combine(appData, uid, "font.ttf");

					var embeddedFontFolder = Path.Combine(appData, uid);

					if (!File.Exists(embeddedFont))
					{
						if (!Directory.Exists(appData))
						{
							Directory.CreateDirectory(appData);
						}

						embeddedFontFolder = Path.Combine(appData, uid);
						if (!Directory.Exists(embeddedFontFolder))
						{
							Directory.CreateDirectory(embeddedFontFolder);
						}

						embeddedFont = Path.Combine(embeddedFontFolder, "font.ttf");

						if (!File.Exists(embeddedFont))
						{
							File.WriteAllBytes(embeddedFont, data);
						}
					}

					// A WPF family URI with a folder and a fragment looks the named families up in
					// that folder's font files. The embedded family name from AddFontSourceName
					// comes first.
					var ff = string.Format("file:///{0}/#{1}", embeddedFontFolder, fontName);
					_fontFamily = new FontFamily(ff);
				}
				catch (System.Security.SecurityException se)
				{
					// Partial trust: raise the ParsingErrorAction event if subscribed.
					if (fontFile != null && fontFile.Parser != null && fontFile.Parser.ParsingErrorAction != null)
						fontFile.Parser.ParsingErrorAction(this, new ParsingErrorEventArgs(se));
				}
				catch (C1.C1Zip.ZLib.ZStreamException ze)
				{
					// As in the security case, the failure is reported when a handler is set and
					// the plain family from the start stays in use. Other exception types are not
					// caught.
					if (fontFile != null && fontFile.Parser != null && fontFile.Parser.ParsingErrorAction != null)
						fontFile.Parser.ParsingErrorAction(this, new ParsingErrorEventArgs(ze));
				}
		   }

			private static string[] _excludeForDefaultFont = new string[]{
				"PalatinoLinotype"
			};

			private static string[] _excludeForWPFDefaultFont = new string[] 
			{
				"SymbolMT"
			};

			public void Apply(TextBlock tb)
			{
				// A family whose source contains a listed name is not applied, and the TextBlock
				// keeps its current family.
				for (int i = 0; i < _excludeForWPFDefaultFont.Length; i++)
				{
					if (_fontFamily.Source.Contains(_excludeForWPFDefaultFont[i])) return;
				}
				tb.FontFamily = _fontFamily;
			}

			public void Apply(TextBox tb)
			{
				// Applies the family without checking the exclusion list.
				tb.FontFamily = _fontFamily;
			}
		}

		private static int Read16(byte[] data, int offset)
		{
			// BigEndian
			return data[offset] << 8 | data[offset + 1];
		}

		/// <summary>
		/// A result of 0x80000000 or more comes out negative, which InRange then rejects as an
		/// offset.
		/// </summary>
		private static int Read32(byte[] data, int offset)
		{
			// BigEndian
			return Read16(data, offset) << 16 | Read16(data, offset + 2);
		}

		private static bool InRange(byte[] data, long offset, long count)
		{
			// Sums in long so that a large offset plus count cannot wrap around before the length
			// check.
			return offset >= 0 && count >= 0 && offset + count <= data.Length;
		}

		private static string ReadTag(byte[] data, int offset, int count)
		{
			// Each byte is taken as one character, which fits the 4-byte ASCII table tags.
			StringBuilder builder = new StringBuilder(count);
			for (int i = 0; i < count; i++)
			{
				builder.Append((char)(data[offset + i]));
			}

			return builder.ToString();
		}

		/// <summary>
		/// Parse TrueType data, add the font source name into return string, then can see the fonts name in the text markup.
		/// Font Source File Name = font source name that embedded in font file + , + fontName.
		/// Like: cmsy10 + , + JSSIGI+CMSY10.
		/// </summary>
		/// <param name="fontName">Font Source File Name Prefix</param>
		/// <param name="data">Embedded Font Data Array</param>
		/// <returns>The font name, prefixed with the embedded family name when one is found.</returns>
		public  static string AddFontSourceName(string fontName, byte[] data)
		{
			// see - http://www.microsoft.com/typography/otspec/otff.htm
			// see - http://developer.apple.com/fonts/ttrefman/RM06/Chap6.html
			// parse fontinfo for the SourceName info

			if (data == null || !InRange(data, 0, 6))
			{
				return fontName;
			}

			// Only sfnt version 0x00010000 is parsed. Any other header returns the name unchanged.
			int type = Read32(data, 0);

			// true type
			if (type == 0x00010000)
			{
				int numTables = Read16(data, 4);
				for (int i = 0; i < numTables; i++)
				{
					// Table records follow the 12-byte header and are 16 bytes each: tag,
					// checksum, offset at +8, then length.
					int tableEntry = 12 + i * 16;
					if (!InRange(data, tableEntry, 16))
					{
						break;
					}

					string tag = ReadTag(data, tableEntry, 4);

					if (tag.Equals("name"))
					{
						int offset = Read32(data, tableEntry + 8);
						if (!InRange(data, offset, 6))
						{
							break;
						}

						// see - http://www.microsoft.com/typography/otspec/name.htm
						int count = Read16(data, offset + 2);
						// The name table header holds format, record count at +2 and string
						// storage offset at +4. Records of 12 bytes follow from +6.
						int stringOffset = Read16(data, offset + 4);
						for (int j = 0; j < count; j++)
						{
							long recordOffsetLong = (long)offset + 6 + (long)j * 12;
							if (!InRange(data, recordOffsetLong, 12))
							{
								break;
							}
							int recordOffset = (int)recordOffsetLong;
							int nameID = Read16(data, recordOffset + 6);

							// Unicode or Windows platform, US English, font family name
							if (nameID == 1)
							{
								int platformID = Read16(data, recordOffset + 0);
								int encodingID = Read16(data, recordOffset + 2);
								int languageID = Read16(data, recordOffset + 4);
								int nameLength = Read16(data, recordOffset + 8);
								int nameOffset = Read16(data, recordOffset + 10);

								// The first family-name record for platform 0 or 3 in US English
								// is decoded as UTF-16 big-endian, trimmed of spaces and NULs, cut
								// at the first line break and put in front. Example: family "Foo"
								// with fontName "Bar,Baz" gives "Foo,Bar,Baz".
								if ((platformID == 0 || platformID == 3) && languageID == 0x0409)
								{
									if (!InRange(data, (long)offset + stringOffset + nameOffset, nameLength))
									{
										continue;
									}
									var newSNAme = Encoding.BigEndianUnicode.GetString(data, offset + stringOffset + nameOffset, nameLength);
									fontName = newSNAme.Trim(' ', '\0').Split(new char[] { '\n', '\r' })[0] + ',' + fontName;
									break;
								}

							}
						}
						// Only the first name table is read.
						break;
					}
				}
			}

			return fontName;
		}

		private EmbeddedFont GetEmbeddedFont(string fontName, int fontID)
		{
			// Needs FontObject set. The descriptor comes from the font itself, or else from the
			// first descendant font that has one.
			var fontDescriptor = FontObject.GetPdfObject("/FontDescriptor");

			if (fontDescriptor == null)
			{
				var descendantFonts = PdfObject.Dereference(FontObject.GetValue("/DescendantFonts")) as List<object>;
				if (descendantFonts != null)
				{
					foreach (var item in descendantFonts)
					{
						if (item is PdfObject)
						{
							fontDescriptor = (item as PdfObject).GetPdfObject("/FontDescriptor");
							if (fontDescriptor != null)
							{
								break;
							}
						}
					}
				}
			}

			PdfObject fontFile = null;
			if (fontDescriptor != null)
			{
				// The first of /FontFile, /FontFile2 and /FontFile3 that is found is used. With
				// none, the EmbeddedFont keeps only the plain names.
				fontFile = fontDescriptor.GetPdfObject("/FontFile")
				 ?? fontDescriptor.GetPdfObject("/FontFile2")
				 ?? fontDescriptor.GetPdfObject("/FontFile3");
			}

			return new EmbeddedFont(fontName, fontID, fontFile);
		}


	}
}
