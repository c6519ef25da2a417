/*
 * View-model state for rows of drop-downs. Each ComboBoxItem holds a fixed ID, its list of
 * choices, a label, the chosen value and a dirty flag. ComboBoxItemLine gathers such items into
 * one row with a selected index and an enabled flag. The item setters raise PropertyChanged
 * through BaseViewModel only when the value really changes.
 */
using System.Collections.ObjectModel;
using Milatix.LionFramework.Infrastructure;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
    /// <summary>
    /// One filter drop-down of an L-Bus sub-device: ID is the parameter byte it edits.
    /// </summary>
    public class ComboBoxItem : BaseViewModel
    {
        private string _label;
        private string _selectedItem;
        private bool _isDirty;

        /// <summary>
        /// ID is fixed here and ItemValues starts empty. The class never replaces that collection,
        /// so callers fill it and bindings keep the same instance.
        /// </summary>
        public ComboBoxItem(int id)
        {
            ID = id;
            ItemValues = new ObservableCollection<string>();
        }

        public int ID { get; private set; }

        public ObservableCollection<string> ItemValues { get; private set; }

        public string Label
        {
            get { return _label; }
            set
            {
                // String != compares text values, so writing the same text again raises no
                // notification.
                if (value != _label)
                {
                    _label = value;
                    OnPropertyChanged("Label");
                }
            }
        }

        public string SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (value != _selectedItem)
                {
                    _selectedItem = value;
                    OnPropertyChanged("SelectedItem");
                }
            }
        }

        public bool IsDirty
        {
            get { return _isDirty; }
            set
            {
                if (value != _isDirty)
                {
                    _isDirty = value;
                    OnPropertyChanged("IsDirty");
                }
            }
        }
    }

    /// <summary>
    /// A row of filter drop-downs.
    /// </summary>
    public class ComboBoxItemLine
    {
        public ComboBoxItemLine()
        {
            ComboBoxLine = new ObservableCollection<ComboBoxItem>();
            IsEnableCboConrtol = true;
        }

        public ObservableCollection<ComboBoxItem> ComboBoxLine { get; private set; }

        /// <summary>
        /// These row properties raise no change notification, unlike ComboBoxItem's; a new row
        /// starts enabled.
        /// </summary>
        public int SelectedCboConrtol { get; set; }

        public bool IsEnableCboConrtol { get; set; }
    }
}
