/*
 * Looks up the fixed colour for a TrdpColorKey and returns it as a WPF Color, a MigraDoc colour or
 * a WPF brush. Keys missing from the table fall back to Crimson. The light variant lowers alpha by
 * 128, clamped at 0.
 */
using System.Collections.Generic;
using System.Windows.Media;
using MigraDocCore.Rendering;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator
{
	internal class TrdpColors
	{
		private static Dictionary<TrdpColorKey, System.Windows.Media.Color> ColDict = new Dictionary<TrdpColorKey, System.Windows.Media.Color>() {
			{TrdpColorKey.Unused,			Colors.Gray},
			{TrdpColorKey.ValueDigital,		Colors.CornflowerBlue },
			{TrdpColorKey.ValueAnalogue,	Colors.DeepSkyBlue },
			{TrdpColorKey.ValueDiag,		Colors.Orange },
			{TrdpColorKey.Dataset,			System.Windows.Media.Color.FromArgb(144, 104, 33, 122) },
			{TrdpColorKey.CheckValue,		Colors.Goldenrod },
			{TrdpColorKey.Error,			Colors.Tomato },
			{TrdpColorKey.GridHeaderForeground, Colors.Yellow },
			{TrdpColorKey.GridHeaderBackground, Colors.Gray },
			{TrdpColorKey.IsModified,		Color.FromArgb(48, 240, 160,48 ) },
			{TrdpColorKey.IsNotModified,	Colors.LightGray }
		
		};

		public static System.Windows.Media.Color GetColor(TrdpColorKey key)
		{
				if (ColDict.ContainsKey(key))
					return ColDict[key];

				return Colors.Crimson;
		}

		public static MigraDocCore.DocumentObjectModel.Color GetMigraColor(TrdpColorKey key, bool bLight = false)
		{
				if (ColDict.ContainsKey(key))
				{
				System.Windows.Media.Color c = ColDict[key];
						if (bLight == true)
						{
				// For example, alpha 255 becomes 127, the Dataset colour's alpha 144 becomes 16,
				// and IsModified's alpha 48 drops to 0.
				c.A = (byte)(c.A - 128 < 0 ? 0 : c.A - 128);
						}

					return new MigraDocCore.DocumentObjectModel.Color(c.A, c.R, c.G, c.B);
				}

				return MigraDocCore.DocumentObjectModel.Colors.Crimson;
		}

		public static System.Windows.Media.Brush GetBrush(TrdpColorKey key, bool bLight = false)
		{
				System.Windows.Media.Color c = Colors.Crimson;

				if (ColDict.ContainsKey(key))
				{
						c = ColDict[key];
				}
				// Unlike GetMigraColor, this also lightens the Crimson fallback.
				if (bLight == true)
				{
					c.A = (byte)(c.A - 128 < 0 ? 0 : c.A - 128);
				}
				return new SolidColorBrush(c);
		}
	}
}
