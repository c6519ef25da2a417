/*
 * A user control that passes whatever collection is set on its ItemsSource property through to the
 * LineItemsControl declared in its XAML, so a parent can bind a sequence onto a single line and
 * the inner control renders the items.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using Milatix.LionFramework.Data;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator
{
	public partial class DataPieceLine : UserControl
	{
		/// <summary>
		/// Registered as an attached property with a null default. The change callback is the only
		/// place a value reaches LineItemsControl, so anything assigned to the inner control
		/// directly is replaced on the next change.
		/// </summary>
		public static DependencyProperty ItemsSourceProperty = DependencyProperty.RegisterAttached("ItemsSource", 
                                                                                                    typeof(IEnumerable), 
                                                                                                    typeof(DataPieceLine), 
                                                                                                    new PropertyMetadata(null, OnItemsSourceChanged));
		public DataPieceLine()
		{
			this.InitializeComponent();
		}
        
        public IEnumerable ItemsSource
        {
            get { return (System.Collections.IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        private static void OnItemsSourceChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            DataPieceLine control = source as DataPieceLine;
            IEnumerable eNewValue = e.NewValue as IEnumerable;
            // A null value clears the inner control's items. Because the property is typed
            // IEnumerable, the as-cast passes through every other value unchanged.
            control.LineItemsControl.ItemsSource = eNewValue; 
        }          
	}
}
