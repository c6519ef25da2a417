/*
 * Maps each TrdpColorKey to a WPF Color and hands it out as a Color, as a MigraDoc color for
 * documents, or as a SolidColorBrush. Keys missing from the table fall back to Crimson. The light
 * option lowers alpha by 128, clamped at 0.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator
{
    internal class TrdpColors
    {
        /// <summary>
        /// Colors taken from Colors are opaque (alpha 255). Dataset uses alpha 144 and IsModified
        /// alpha 48.
        /// </summary>
        private static Dictionary<TrdpColorKey, Color> ColDict = new Dictionary<TrdpColorKey, Color>
        {
            { TrdpColorKey.Unused , Colors.Gray }
            ,
            { TrdpColorKey.ValueDigital , Colors.CornflowerBlue}
            ,
            { TrdpColorKey.ValueAnalogue , Colors.DeepSkyBlue}
            ,
            { TrdpColorKey.ValueDiag , Colors.Orange}
            ,
            { TrdpColorKey.Dataset , new Color{A = 144, R=104,G=33,B=122} }
            ,
            { TrdpColorKey.CheckValue , Colors.Goldenrod }
            ,
            { TrdpColorKey.Error , Colors.Tomato }
            ,
            { TrdpColorKey.GridHeaderForeground , Colors.Yellow }
            ,
            { TrdpColorKey.GridHeaderBackground , Colors.Gray }
            ,
            { TrdpColorKey.IsModified , new Color{A = 48, R=240,G=160,B=48} },
             { TrdpColorKey.IsNotModified , Colors.LightGray  }
        };

        /// <summary>
        /// Returns Crimson for any key not in the table.
        /// </summary>
        public static Color GetColor(TrdpColorKey key)
        {
           
            if (ColDict.ContainsKey(key))
            {
                return ColDict[key];
            }
            return Colors.Crimson;
        }

        /// <summary>
        /// Color is a struct, so lowering clr.A leaves the table unchanged. In light mode 255
        /// becomes 127, 144 becomes 16, and 48 clamps to 0. A missing key returns plain Crimson
        /// with no lightening.
        /// </summary>
        public static MigraDocCore.DocumentObjectModel.Color GetMigraColor(TrdpColorKey key, bool bLight = false)
        {
            if (ColDict.ContainsKey(key))
            {
                Color clr = ColDict[key];
                if(bLight)
                    clr.A = (byte)(clr.A - 128 < 0 ? 0 : clr.A - 128);
                return new MigraDocCore.DocumentObjectModel.Color(clr.A, clr.R, clr.G, clr.B);
            }
            return MigraDocCore.DocumentObjectModel.Colors.Crimson;
        }

        /// <summary>
        /// Unlike GetMigraColor, light mode here also applies to the Crimson fallback, giving alpha
        /// 127.
        /// </summary>
        public static Brush GetBrush(TrdpColorKey key, bool bLight = false)
        {
            Color col = Colors.Crimson;
            if (ColDict.ContainsKey(key))
            {
                col = ColDict[key];
            }
            if(bLight)
                col.A = (byte)(col.A - 128 < 0 ? 0 : col.A - 128);
            return new SolidColorBrush(col);
        }
    }
}
