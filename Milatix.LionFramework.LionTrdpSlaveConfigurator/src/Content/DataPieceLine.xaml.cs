/*
 * Hosts a line of data pieces: setting ItemsSource, from a binding or through the CLR wrapper,
 * triggers OnItemsSourceChanged. That callback hands the new collection to the LineItemsControl
 * declared in the XAML, and the inner control renders the items.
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
	/// Line of data pieces user control
	/// </summary>
	public partial class DataPieceLine : UserControl
	{

		public static DependencyProperty ItemsSourceProperty = DependencyProperty.RegisterAttached(
			"ItemsSource"
			,typeof(IEnumerable) 
			,typeof(DataPieceLine) 
			,new PropertyMetadata(null, new PropertyChangedCallback(OnItemsSourceChanged))
			);

		public DataPieceLine()
		{
			this.InitializeComponent();
		}

		public IEnumerable ItemsSource
		{
			get { return (IEnumerable)GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}
		private static void OnItemsSourceChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			DataPieceLine ctrl = source as DataPieceLine;
			IEnumerable newValue = (IEnumerable)e.NewValue;
			// The value is passed on unchanged, so a null source clears the inner control's items.
			ctrl.LineItemsControl.ItemsSource = newValue;
		}

	}
}
