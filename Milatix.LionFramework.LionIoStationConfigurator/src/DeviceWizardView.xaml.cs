/*
 * Code-behind for a device wizard control that binds the injected view model as its DataContext.
 * When a grid cell receives focus, it starts editing that cell and moves keyboard focus to the
 * first Control found by a depth-first search of the cell's visual tree.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Milatix.LionFramework.Data.Enum;

namespace Milatix.LionFramework.LionIoStationConfigurator
{
    /// <summary>
    /// Interaction logic for DeviceWizardView.xaml
    /// </summary>
    public partial class DeviceWizardView : UserControl
    {
        public DeviceWizardView(IDeviceWizardViewModel viewModel)
        {
            InitializeComponent();
            // Set after InitializeComponent so the bindings declared in XAML resolve against this
            // view model.
            DataContext = viewModel;
        }

        private void DataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
        }

        private void DataGrid_CellGotFocus(object sender, RoutedEventArgs e)
        {
            DataGrid dataGrid = (DataGrid)sender;
            if (e.OriginalSource is DataGridCell)
            {
                // Editing starts before the search, so the controls found belong to the cell in
                // editing mode.
                dataGrid.BeginEdit(e);

                DataGridCell cell = e.OriginalSource as DataGridCell;
                
                Control control = GetFirstChildByType<Control>(cell);
                if (control != null)
                {
                    control.Focus();
                }
            }
        }

        /// <summary>
        /// Preorder depth-first search. Each child is tested before its own descendants, and a
        /// sibling's whole subtree is searched before the next sibling. The node passed in is never
        /// tested itself, and the result is null when nothing beneath it is a T.
        /// </summary>
        private T GetFirstChildByType<T>(DependencyObject prop) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(prop); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(prop, i);

                if (child != null)
                {
                    T found = child as T;
                    if (found != null)
                    {
                        return found;
                    }
                    else
                    {
                        T descendant = GetFirstChildByType<T>(child);
                        if (descendant != null)
                        {
                            return descendant;
                        }
                    }
                }
            }
            return null;
        }

    }
}
