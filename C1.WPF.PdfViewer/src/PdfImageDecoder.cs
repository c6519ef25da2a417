using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace C1.WPF.PdfViewer
{
    /// <summary>
    /// Turns image XObjects and inline images into bitmaps: JPEG goes to WPF, other samples
    /// (1-16 bits, Gray/RGB/CMYK/Indexed/ICCBased, /Decode) become Bgra32. Stencil masks and soft
    /// masks carry their samples in the alpha channel.
    /// </summary>
    internal static class PdfImageDecoder
    {
        /// <summary>
        /// Created on first use and then shared. All four bytes are zero, so this is one fully
        /// transparent Bgra32 pixel.
        /// </summary>
        private static ImageSource _imageNotAvailable;

        public static ImageSource ImageNotAvailable
        {
            get
            {
                if (_imageNotAvailable == null)
                {
                    var bitmap = BitmapSource.Create(1, 1, 96, 96, PixelFormats.Bgra32, null, new byte[4], 4);
                    // Frozen so the one instance can be used from any thread and by any number of
                    // visuals.
                    bitmap.Freeze();
                    _imageNotAvailable = bitmap;
                }
                return _imageNotAvailable;
            }
        }

        /// <summary>
        /// Tries the full key, then the abbreviation used inside inline images, and follows
        /// references.
        /// </summary>
        private static object Get(PdfObject image, string key, string shortKey)
        {
            return PdfObject.Dereference(image.GetValue(key) ?? image.GetValue(shortKey));
        }

        public static ImageSource GetImage(Dictionary<string, object> colorSpaceResources, PdfObject image)
        {
            List<object> parms;
            // GetStreamData has already undone every filter but a final image codec, so only the
            // last filter decides how the bytes are read.
            var filters = PdfFilters.GetFilters(image.Dictionary, out parms);
            var last = filters.Count > 0 ? filters[filters.Count - 1] : null;
            if (last == "/DCTDecode" || last == "/DCT")
            {
                // What remains is the complete JPEG file, which WPF decodes itself.
                return Util.CreateImageSource(new MemoryStream(image.GetStreamData()));
            }
            if (Array.IndexOf(PdfFilters.ImageFilters, last) >= 0)
            {
                // No pixels are produced for the other image codecs (JPX, CCITT, JBIG2).
                return null;
            }
            int width = PdfParser.ToInt(Get(image, "/Width", "/W"));
            int height = PdfParser.ToInt(Get(image, "/Height", "/H"));
            var data = image.GetStreamData();
            var decode = Get(image, "/Decode", "/D") as List<object>;
            // The lexer keeps keywords as strings, so the boolean arrives as the text "true".
            if ("true".Equals(Get(image, "/ImageMask", "/IM")))
            {
                // sample 0 paints unless /Decode is [1 0]
                bool invert = decode != null && decode.Count > 0 && PdfPage.ParseDouble(decode[0]) == 1;
                // Always one 1-bit component, whatever /BitsPerComponent says. Painted samples
                // become opaque black, and the rest stay transparent.
                return Create(width, height, data, 1, 1, (s, pixel) => new byte[] { 0, 0, 0, (byte)((s[0] == 0) != invert ? 255 : 0) });
            }
            var bpcValue = Get(image, "/BitsPerComponent", "/BPC");
            // Defaults to 8 bits when the key is absent.
            int bpc = bpcValue == null ? 8 : PdfParser.ToInt(bpcValue);
            var cs = Get(image, "/ColorSpace", "/CS");
            // A name such as "/CS0" refers to the page's /ColorSpace resources. Device names are
            // not listed there, so they pass through unchanged.
            if (cs is string && colorSpaceResources != null && colorSpaceResources.ContainsKey((string)cs))
            {
                cs = PdfObject.Dereference(colorSpaceResources[(string)cs]);
            }
            return CreateColored(width, height, data, bpc, cs, decode);
        }

        public static ImageSource GetImageMask(PdfObject smask)
        {
            int width = PdfParser.ToInt(smask.GetValue("/Width"));
            int height = PdfParser.ToInt(smask.GetValue("/Height"));
            var bpcValue = smask.GetValue("/BitsPerComponent");
            int bpc = bpcValue == null ? 8 : PdfParser.ToInt(bpcValue);
            // Samples of 16 bits arrive as their high byte, hence 255. With 4 bits: max is 15, and
            // sample 8 gives 8*255/15 = 136.
            int max = bpc >= 16 ? 255 : (1 << bpc) - 1;
            return Create(width, height, smask.GetStreamData(), 1, bpc, (s, pixel) => new byte[] { 0, 0, 0, (byte)(s[0] * 255 / max) });
        }

        private static ImageSource CreateColored(int width, int height, byte[] data, int bpc, object cs, List<object> decode)
        {
            var array = cs as List<object>;
            var name = array != null ? PdfObject.Dereference(array[0]) as string : cs as string;
            byte[] lookup = null;
            int components = GetComponents(name, array);
            string baseName = name;
            // The array is [/Indexed base hival lookup]. Each pixel is an index, and the colour
            // count is the base space's count.
            if (name == "/Indexed" || name == "/I")
            {
                var baseCs = PdfObject.Dereference(array[1]);
                baseName = baseCs is List<object> ? PdfObject.Dereference(((List<object>)baseCs)[0]) as string : baseCs as string;
                components = GetComponents(baseName, baseCs as List<object>);
                var table = array[3] as PdfObject;
                // The lookup table may be a stream or a string.
                lookup = table != null && table.IsStream ? table.GetStreamData() : PdfObject.Dereference(array[3]) as byte[];
                if (lookup == null)
                {
                    return null;
                }
            }
            // Unknown colour spaces give no image.
            if (components < 0)
            {
                return null;
            }
            // Example: 8 bits gives 255, and 16 bits also gives 255 (high byte only).
            int max = bpc >= 16 ? 255 : (1 << bpc) - 1;
            double[] dmin = new double[4], dscale = new double[4];
            // An indexed image has one input component, whose default range is [0 max]. The index
            // therefore equals the raw sample.
            int inComponents = lookup != null ? 1 : components;
            for (int i = 0; i < inComponents; i++)
            {
                double lo = 0, hi = lookup != null ? max : 1;
                if (decode != null && decode.Count >= 2 * i + 2)
                {
                    lo = PdfPage.ParseDouble(decode[2 * i]);
                    hi = PdfPage.ParseDouble(decode[2 * i + 1]);
                }
                dmin[i] = lo;
                // Maps samples 0..max linearly onto lo..hi. With 8 bits and /Decode [1 0]: dmin is
                // 1 and dscale is -1/255, so sample 255 gives 0.
                dscale[i] = (hi - lo) / max;
            }
            // One buffer for all pixels. Create calls the pixel function one pixel at a time, and
            // ToBgra consumes the buffer before the next call.
            var c = new double[4];
            return Create(width, height, data, inComponents, bpc, (s, pixel) =>
            {
                if (lookup != null)
                {
                    // The table holds components bytes per entry, so index 2 in RGB starts at byte
                    // 6. Bytes past the end of the table read as 0.
                    int index = (int)Math.Round(dmin[0] + s[0] * dscale[0]) * components;
                    for (int i = 0; i < components; i++)
                    {
                        c[i] = index + i < lookup.Length ? lookup[index + i] / 255.0 : 0;
                    }
                }
                else
                {
                    for (int i = 0; i < components; i++)
                    {
                        c[i] = dmin[i] + s[i] * dscale[i];
                    }
                }
                return ToBgra(baseName, components, c);
            });
        }

        private static int GetComponents(string name, List<object> array)
        {
            switch (name)
            {
                case "/DeviceGray":
                case "/G":
                case "/CalGray":
                case "/Separation":
                    return 1;
                case "/DeviceRGB":
                case "/RGB":
                case "/CalRGB":
                case "/Lab":
                    return 3;
                case "/DeviceCMYK":
                case "/CMYK":
                    return 4;
                case "/ICCBased":
                    var profile = array != null && array.Count > 1 ? array[1] as PdfObject : null;
                    // /N gives the count. If the profile or /N is missing, RGB is assumed.
                    return profile != null && profile.GetString("/N") != null ? PdfParser.ToInt(profile.GetString("/N")) : 3;
                case "/Indexed":
                case "/I":
                    return 1;
            }
            // -1 tells CreateColored that it cannot draw this space.
            return -1;
        }

        private static byte[] ToBgra(string colorSpace, int components, double[] c)
        {
            double r, g, b;
            if (components == 4)
            {
                // Plain CMYK to RGB with no profile. For example, C0 M1 Y1 K0 gives r=1, g=0, b=0.
                r = (1 - c[0]) * (1 - c[3]);
                g = (1 - c[1]) * (1 - c[3]);
                b = (1 - c[2]) * (1 - c[3]);
            }
            else if (components == 3)
            {
                r = c[0];
                g = c[1];
                b = c[2];
            }
            else
            {
                // A separation tint of 1 is full colorant, so it is drawn as dark gray: 1 - tint.
                r = g = b = colorSpace == "/Separation" ? 1 - c[0] : c[0];
            }
            // Bgra32 byte order is blue, green, red, alpha. Colour images are always opaque.
            return new[] { ToByte(b), ToByte(g), ToByte(r), (byte)255 };
        }

        private static byte ToByte(double v)
        {
            // Clamped because /Decode ranges can push values outside 0..1.
            return (byte)Math.Max(0, Math.Min(255, Math.Round(v * 255)));
        }

        /// <summary>
        /// Reads the rows of samples (each row starts on a byte) and builds a frozen Bgra32
        /// bitmap from the pixel function.
        /// </summary>
        private static ImageSource Create(int width, int height, byte[] data, int components, int bpc, Func<int[], int, byte[]> pixel)
        {
            if (width <= 0 || height <= 0 || data == null)
            {
                return null;
            }
            var pixels = new byte[width * height * 4];
            var samples = new int[components];
            // Each row starts on a byte boundary. For example, a width of 3 with 1 component at 1
            // bit needs 3 bits, padded to 8.
            int rowBits = (width * components * bpc + 7) / 8 * 8;
            for (int y = 0; y < height; y++)
            {
                // long so that the bit offset cannot overflow for large images.
                long bit = (long)y * rowBits;
                for (int x = 0; x < width; x++)
                {
                    for (int k = 0; k < components; k++, bit += bpc)
                    {
                        samples[k] = ReadBits(data, bit, bpc);
                    }
                    var bgra = pixel(samples, x);
                    Array.Copy(bgra, 0, pixels, (y * width + x) * 4, 4);
                }
            }
            var bitmap = BitmapSource.Create(width, height, 96, 96, PixelFormats.Bgra32, null, pixels, width * 4);
            bitmap.Freeze();
            return bitmap;
        }

        /// <summary>
        /// Reads count bits from bit onward, most significant bit first. Bits past the end of data
        /// read as 0, so short data yields zero samples instead of an exception.
        /// </summary>
        private static int ReadBits(byte[] data, long bit, int count)
        {
            if (count == 8)
            {
                long i = bit >> 3;
                return i < data.Length ? data[i] : 0;
            }
            if (count == 16)
            {
                // the high byte only
                long i = bit >> 3;
                return i + 1 < data.Length ? data[i] : 0;
            }
            int value = 0;
            for (int k = 0; k < count; k++, bit++)
            {
                long i = bit >> 3;
                int b = i < data.Length ? (data[i] >> (7 - (int)(bit & 7))) & 1 : 0;
                value = (value << 1) | b;
            }
            return value;
        }
    }
}
