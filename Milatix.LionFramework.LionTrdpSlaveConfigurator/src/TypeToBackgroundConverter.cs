/*
 * A multi-binding converter that expects two values: an element type name and a mapped flag. It
 * picks an opaque color per type name, and several names share one color. It then makes the color
 * mostly transparent when the element is not mapped and returns a new brush.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator
{
    /// <summary>
    /// Converts the Types of a ELementMapping into different colors.
    /// </summary>
    public class TypeToBackgroundConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any number of values other than exactly 2 yields a red brush. A values[1] that is
            // not a boxed bool makes the cast throw InvalidCastException.
            if(values.Count() != 2)
                return new SolidColorBrush(Colors.Red);
            bool bIsMapped = (bool)values[1];
            Color col;
            // A null or non-string values[0] matches no case and takes the default color.
            switch (values[0] as string)
            {
                // Written first but still used only when no case matches, so unknown names and
                // numeric dataset types get this green.
                default:
                    col = new Color { A = 255, R = 16, G = 207, B = 12 };
                    break;
                case("BITSET8"):
                    col = new Color { A = 255, R = 35, G = 134, B = 255 };
                    break;
                case ("BOOL8"):
                    col = new Color { A = 255, R = 102, G = 198, B = 255 };
                    break;
                case ("ANTIVALENT8"):
                    col = new Color { A = 255, R = 149, G = 137, B = 255 };
                    break;
                // Colors follow size: CHAR8 and the 8-bit integers share dark green, and the
                // 16-bit types share orange.
                case ("CHAR8"):
                    col = new Color { A = 255, R = 3, G = 104, B = 47 };
                    break;
                case ("UTF16"):
                    col = new Color { A = 255, R = 255, G = 136, B = 0 };
                    break;
                case ("INT8"):
                    col = new Color { A = 255, R = 3, G = 104, B = 47 };
                    break;
                case ("INT16"):
                    col = new Color { A = 255, R = 255, G = 136, B = 0 };
                    break;
                case ("INT32"):
                    // The 32-bit types, including REAL32 and TIMEDATE32, share this red.
                    col = new Color { A = 255, R = 173, G = 0, B = 34 };
                    break;
                case ("INT64"):
                    col = new Color { A = 255, R = 187, G = 61, B = 255 };
                    break;
                case ("UINT8"):
                    col = new Color { A = 255, R = 3, G = 104, B = 47 };
                    break;
                case ("UINT16"):
                    col = new Color { A = 255, R = 255, G = 136, B = 0 };
                    break;
                case ("UINT32"):
                    col = new Color { A = 255, R = 173, G = 0, B = 34 };
                    break;
                case ("UINT64"):
                    col = new Color { A = 255, R = 187, G = 61, B = 255 };
                    break;
                case ("REAL32"):
                    col = new Color { A = 255, R = 173, G = 0, B = 34 };
                    break;
                case ("REAL64"):
                    col = new Color { A = 255, R = 187, G = 61, B = 255 };
                    break;
                case ("TIMEDATE32"):
                    col = new Color { A = 255, R = 173, G = 0, B = 34 };
                    break;
                // TIMEDATE48 shares the purple of the 64-bit types.
                case ("TIMEDATE48"):
                    col = new Color { A = 255, R = 187, G = 61, B = 255 };
                    break;
                case ("TIMEDATE64"):
                    col = new Color { A = 255, R = 187, G = 61, B = 255 };
                    break;
               
            }
            // Every color above has alpha 255, so an unmapped element always ends with alpha 55
            // (255 - 200).
            if(!bIsMapped)
                col.A = (byte)(col.A - 200 < 0 ? 0 : col.A - 200);
            return new SolidColorBrush(col);
            
        }

        /// <summary>
        /// One-way only.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
