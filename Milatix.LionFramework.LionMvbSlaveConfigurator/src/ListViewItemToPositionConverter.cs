/*
 * A WPF value converter that turns a ListViewItem into its one-based position in the enclosing
 * ListView, for example to show row numbers. ConvertBack throws, so the converter suits only
 * one-way bindings.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
namespace Milatix.LionFramework.LionMvbSlaveConfigurator
{
	public class ListViewItemToPositionConverter : IValueConverter
	{

		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var item = value as ListViewItem;

			if (item != default(ListViewItem))
			{
				var listView = FindAncestor<ListView>(item);

				if (listView != default(ListView))
				{
					// IndexOf searches the list's items for the row's data item, and +1 makes the
					// result one-based: the third item has index 2 and displays as 3. Content that
					// is not found gives -1 and displays as 0.
					return listView.Items.IndexOf(item.Content) + 1;
				}
			}
			return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		#endregion

		/// <summary>
		/// Walks up the visual tree with VisualTreeHelper.GetParent and returns the first element
		/// of type T, which may be the starting element itself. It returns null once it passes the
		/// root.
		/// </summary>
		public static T FindAncestor<T>(DependencyObject from)
			where T : class
		{
			if (default(DependencyObject) == from)
				return default(T);


			var candidate = from as T;
			return candidate ?? FindAncestor<T>(VisualTreeHelper.GetParent(from));
		}
	}
}
