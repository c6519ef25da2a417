/*
 * A grid of data pieces built from three inner controls declared in the XAML: the cell items, the
 * row headers and the column headers. Each of the three dependency properties has its own change
 * callback. The callback copies the new collection into the matching inner control, so bindings
 * set on this control reach the inner ones with no further code.
 */
#region Using Directives

using System.Windows;
using System.Windows.Controls;
using System.Collections;
using System.Collections.Generic;


#endregion // Using Directives

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
	/// <summary>
	/// Data piece grid user control
	/// </summary>
	public partial class DataPieceView : UserControl
	{

		public static DependencyProperty ItemsSourceProperty = DependencyProperty.RegisterAttached(
			"ItemsSource", typeof(IEnumerable), typeof(DataPieceView), new PropertyMetadata(null, new PropertyChangedCallback(OnItemsSourceChanged))
			);

		private static void OnItemsSourceChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			DataPieceView ctrl = source as DataPieceView;
			IEnumerable newValue = (IEnumerable)e.NewValue;
			ctrl.DataControl.ItemsSource = newValue;
		}


		/// <summary>
		/// Row header values go only to RowHeaderCtrl and are handled apart from ItemsSource; their
		/// count is not compared with the number of rows.
		/// </summary>
		public static DependencyProperty RowHeaderProperty = DependencyProperty.RegisterAttached("RowHeader",
			typeof(IEnumerable), typeof(DataPieceView), new PropertyMetadata(null, new PropertyChangedCallback (OnRowHeaderChanged))
			);

		private static void OnRowHeaderChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			DataPieceView ctrl = source as DataPieceView;
			IEnumerable newValue = (IEnumerable)e.NewValue;
			ctrl.RowHeaderCtrl.ItemsSource = newValue;
		}


		/// <summary>
		/// Registered under the name ColumnHeader, which matches the CLR wrapper below, while the
		/// field keeps the shorter ColHeader name; XAML bindings use ColumnHeader.
		/// </summary>
		public static DependencyProperty ColHeaderProperty = DependencyProperty.RegisterAttached("ColumnHeader", 
			typeof(IEnumerable), typeof(DataPieceView), new PropertyMetadata(null, new PropertyChangedCallback (OnColHeaderChanged))
			);

		private static void OnColHeaderChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			DataPieceView ctrl = source as DataPieceView;
			IEnumerable newValue = (IEnumerable)e.NewValue;
			ctrl.ColHeaderCtrl.ItemsSource = newValue;
		}

		public DataPieceView()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// The wrappers only get and set the dependency values; the forwarding to the inner
		/// controls happens in the callbacks above.
		/// </summary>
		public IEnumerable ItemsSource
		{
			get { return (IEnumerable)GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}

		public IEnumerable RowHeader
		{
			get { return (IEnumerable)GetValue(RowHeaderProperty); }
			set { SetValue(RowHeaderProperty, value); }
		}

		public IEnumerable ColumnHeader
		{
			get { return (IEnumerable)GetValue(ColHeaderProperty); }
			set { SetValue(ColHeaderProperty, value); }
		}
	}
}
