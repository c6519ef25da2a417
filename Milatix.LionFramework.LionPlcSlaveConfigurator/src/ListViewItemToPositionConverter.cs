/*
 * Turns a ListViewItem into its 1-based row number for a WPF binding. Convert climbs the visual
 * tree with FindAncestor to the owning ListView and looks up the item's content in that list's
 * Items. Input that is not a ListViewItem, or that has no ListView above it, yields null.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows;
using System.Windows.Media;

namespace Milatix.LionFramework.LionPlcSlaveConfigurator
{
  public class ListViewItemToPositionConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      ListViewItem item = value as ListViewItem;

      if (item != null)
      {
        ListView listView =
          ListViewItemToPositionConverter.FindAncestor<ListView>(item);

        if (listView != null)
        {
          // The third item gives 2 + 1 = 3. Content missing from Items gives -1 + 1 = 0, and
          // content present twice always gets its first index.
          return listView.Items.IndexOf(item.Content) + 1;
        }
      }

      return null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }

    /// <summary>
    /// Checks the element itself first and then recurses through its visual parents, returning null
    /// once the parent of the root (null) is reached.
    /// </summary>
    public static T FindAncestor<T>(DependencyObject from) where T : class
    {
      if (from == null)
      {
        return null;
      }

      T candidate = from as T;
      if (candidate == null)
      {
        candidate = ListViewItemToPositionConverter.FindAncestor<T>(VisualTreeHelper.GetParent(from));
      }
      return candidate;
    }
  }
}
