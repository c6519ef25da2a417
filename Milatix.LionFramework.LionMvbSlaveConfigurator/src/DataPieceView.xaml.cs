/*
 * A user control that lays out a grid of data pieces from three bindable collections. ItemsSource
 * feeds the cells to DataControl, RowHeader feeds RowHeaderCtrl and ColumnHeader feeds
 * ColHeaderCtrl; all three controls are declared in the XAML. Each property has a static change
 * callback that copies the new collection into its inner control, so the three sources stay
 * independent. Any one of them can be replaced without touching the others, and setting one to
 * null clears only its own part of the view.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using Milatix.LionFramework.Data;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator
{
	public partial class DataPieceView : UserControl
	{
        #region DependencyProperties
		/// <summary>
		/// Each of the three properties is registered as attached, with a null default and its own
		/// change callback. That callback is the only route by which a bound value reaches the
		/// matching inner control.
		/// </summary>
		public static DependencyProperty ItemsSourceProperty    = DependencyProperty.RegisterAttached("ItemsSource", 
                                                                                                    typeof(IEnumerable), 
                                                                                                    typeof(DataPieceView), 
                                                                                                    new PropertyMetadata(null, OnItemsSourceChanged));
		public static DependencyProperty RowHeaderProperty      = DependencyProperty.RegisterAttached("RowHeader", 
                                                                                                    typeof(IEnumerable), 
                                                                                                    typeof(DataPieceView), 
                                                                                                    new PropertyMetadata(null, OnRowHeaderChanged));
		/// <summary>
		/// The field is named ColHeaderProperty, but the name registered with WPF is
		/// "ColumnHeader", the same as the CLR wrapper below. XAML bindings and styles use that
		/// registered name.
		/// </summary>
		public static DependencyProperty ColHeaderProperty  = DependencyProperty.RegisterAttached("ColumnHeader", 
                                                                                                    typeof(IEnumerable), 
                                                                                                    typeof(DataPieceView), 
                                                                                                    new PropertyMetadata(null, OnColHeaderChanged));
        #endregion

		public DataPieceView()
		{
			this.InitializeComponent();
		}
        #region DependencyProperty handler
        public IEnumerable ItemsSource
        {
            get { return (System.Collections.IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        private static void OnItemsSourceChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            DataPieceView control   = source as DataPieceView;
            IEnumerable eNewValue   = e.NewValue as IEnumerable;
            // The inner control is assigned the very same collection instance, so a collection
            // that raises change notifications keeps updating the cells without this callback
            // running again.
            control.DataControl.ItemsSource     = eNewValue; 
        }  

        public IEnumerable RowHeader
        {
            get { return (System.Collections.IEnumerable)GetValue(RowHeaderProperty); }
            set { SetValue(RowHeaderProperty, value); }
        }
        private static void OnRowHeaderChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            DataPieceView control   = source as DataPieceView;
            IEnumerable eNewValue   = e.NewValue as IEnumerable;
            // Row headers go only to RowHeaderCtrl. Their count is not checked against the number
            // of rows in ItemsSource.
            control.RowHeaderCtrl.ItemsSource = eNewValue; 
        }                
        
        public IEnumerable ColumnHeader
        {
            get { return (System.Collections.IEnumerable)GetValue(ColHeaderProperty); }
            set { SetValue(ColHeaderProperty, value); }
        }

        static void OnColHeaderChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            DataPieceView control   = source as DataPieceView;
            IEnumerable eNewValue   = e.NewValue as IEnumerable;
            // Column headers reach ColHeaderCtrl here independently of the other two sources, so
            // they may be set before or after ItemsSource.
            control.ColHeaderCtrl.ItemsSource = eNewValue; 
        }

        #endregion
	}

}
