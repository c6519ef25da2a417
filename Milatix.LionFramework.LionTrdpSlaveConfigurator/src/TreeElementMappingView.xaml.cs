/*
 * User control whose ItemsSource dependency property feeds a TreeElementContainer collection: each
 * assignment clears Elements and copies the new items in.
 */
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator
{
    /// <summary>
    /// Interaction logic for TreeElementMappingView.xaml
    /// </summary>
    public partial class TreeElementMappingView : UserControl
    {
        /// <summary>
        /// Registered as attached but read through the instance wrapper below; each change runs
        /// OnItemsSourceChanged.
        /// </summary>
        public static DependencyProperty ItemsSourceProperty =
        DependencyProperty.RegisterAttached("ItemsSource", typeof(IEnumerable), typeof(TreeElementMappingView),
            new PropertyMetadata(null, OnItemsSourceChanged));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public ObservableCollection<TreeElementContainer> Elements { get; private set; }

        public TreeElementMappingView()
        {

            InitializeComponent();
            Elements = new ObservableCollection<TreeElementContainer>();
        }

        /// <summary>
        /// Copies a snapshot, so later changes to the source collection are not seen until
        /// ItemsSource is assigned again. A source that is not an IEnumerable of
        /// TreeElementContainer reaches AddRange as null.
        /// </summary>
        private static void OnItemsSourceChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var control = source as TreeElementMappingView;
            var newCollection = e.NewValue as IEnumerable;
            control.Elements.Clear();
            if (newCollection != null)
            {
                control.Elements.AddRange(newCollection as IEnumerable<TreeElementContainer>);
            }
        }

    }
}
