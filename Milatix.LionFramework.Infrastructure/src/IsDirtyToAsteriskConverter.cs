/*
 * WPF value converter that turns a bool dirty flag into display text. True gives "*" and false
 * gives a single space, while null or any non-bool value gives null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Milatix.LionFramework.Infrastructure
{
    [ValueConversion(typeof(bool), typeof(string))]
    public class IsDirtyToAsteriskConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,  CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            if (value.GetType() != typeof(bool))
            {
                return null;
            }

            if ((bool)value == false)
            {
                return " ";
            }


            return "*";
        }

        /// <summary>
        /// Always returns null, so the binding works only one way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter,  CultureInfo culture)
        {
            return null;
        }
    }
}
