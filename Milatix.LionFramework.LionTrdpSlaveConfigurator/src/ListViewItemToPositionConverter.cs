/*
 * A WPF value converter that turns a ListViewItem into its 1-based row number. It walks up the
 * visual tree to the enclosing ListView and looks up the item's Content in its Items.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Container;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator
{
    public class ListViewItemToPositionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var item = value as ListViewItem;
            if (item != null)
            {

                var listView = FindAncestor<ListView>(item);
                if (listView != null)
                {
                    // IndexOf gives -1 when the content is not found, so the result is 0; the
                    // first item gives 1.
                    return listView.Items.IndexOf(item.Content) + 1; ;
                }
            }
            // Reached when the value is not a ListViewItem or has no ListView ancestor.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The starting object itself is checked first. The search then recurses through
        /// VisualTreeHelper.GetParent until a match or null.
        /// </summary>
        public static T FindAncestor<T>(DependencyObject from)
            where T : class
        {
            if (from == null)
                return null;

            var candidate = from as T;
            return candidate ?? FindAncestor<T>(VisualTreeHelper.GetParent(from));
        }
    }
}
