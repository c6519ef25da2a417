using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Milatix.LionFramework.Infrastructure
{
    /// <summary>
    /// Implementation of a menu entry for a generic menu
    /// </summary>
    public class LionMenuEntry : BaseViewModel
    {
        #region Fields

        /// <summary>
        /// Backing field for the Tooltip property
        /// </summary>
        private string _tooltip;

        /// <summary>
        /// Backing field for the CommandParameter property
        /// </summary>
        private object _commandParameter;

        /// <summary>
        /// Backing field for the Parent property
        /// </summary>
        private LionMenuEntry _parent;

        /// <summary>
        /// Backing field for the Gesture property
        /// </summary>
        private string _gesture = string.Empty;

        /// <summary>
        /// Backing field for the IsSeparator property
        /// </summary>
        private bool _isSeparator;

        /// <summary>
        /// Backing field for the Level property
        /// </summary>
        private int _level;

        /// <summary>
        /// Backing field for the Children property
        /// </summary>
        private ObservableCollection<LionMenuEntry> _children = new ObservableCollection<LionMenuEntry>();

        /// <summary>
        /// Backing field for the IsExpanded property
        /// </summary>
        private bool _isExpanded = true;

        /// <summary>
        /// Backing field for the Icon property
        /// </summary>
        private ImageDefinitions _icon;

        /// <summary>
        /// Gets or sets a value indicating whether this LionMenuEntry is a separator
        /// </summary>
        public bool IsSeparator
        {
            get { return _isSeparator; }
            // IsSeparator, SortId, Header, ToolbarHeader, ToolbarTooltip, Command and Icon raise
            // no change notification. A bound view only sees values set before binding.
            set { _isSeparator = value; }
        }

        /// <summary>
        /// The id to sort the menu entry
        /// </summary>
        private int _sortId;

        /// <summary>
        /// Gets or sets the id to sort the menu entry
        /// </summary>
        public int SortId
        {
            get { return _sortId; }
            set { _sortId = value; }
        }

        /// <summary>
        /// The header text of the menu entry
        /// </summary>
        private string _header;
        /// <summary>
        /// Gets or sets the header text of the menu entry
        /// </summary>
        public string Header
        {
            get { return _header; }
            set { _header = value; }
        }

        /// <summary>
        /// The header text of the menu entry used for the toolbar
        /// </summary>
        private string _toolbarHeader;
        /// <summary>
        /// Gets or sets the header text of the menu entry used for the toolbar
        /// </summary>
        public string ToolbarHeader
        {
            get { return _toolbarHeader; }
            set { _toolbarHeader = value; }
        }

        /// <summary>
        /// The tooltip text of the menu entry used for the toolbar
        /// </summary>
        private string _toolbarTooltip;
        /// <summary>
        /// Gets or sets the tooltip text of the menu entry used for the toolbar
        /// </summary>
        public string ToolbarTooltip
        {
            get { return _toolbarTooltip; }
            set { _toolbarTooltip = value; }
        }

        /// <summary>
        /// Gets or sets the description displayed when the user hovers the mouse over the menu entry.
        /// </summary>
        public string Tooltip
        {
            get
            {
                return _tooltip;
            }
            set
            {
                // Strings compare by value here, so assigning equal text raises no notification.
                if (value != _tooltip)
                {
                    _tooltip = value;
                    OnPropertyChanged("Tooltip");
                }
            }
        }

        /// <summary>
        /// The command of the menu entry
        /// </summary>
        private ICommand _command;
        /// <summary>
        /// Gets or sets the command.
        /// </summary>
        public ICommand Command
        {
            get { return _command; }
            set { _command = value; }
        }

        /// <summary>
        /// Gets or sets the keyboard key combination to invoke the menu item without using the menu.
        /// </summary>
        public string Gesture
        {
            get
            {
                return _gesture;
            }
            set
            {
                if (value != _gesture)
                {
                    _gesture = value;
                    OnPropertyChanged("Gesture");
                }
            }
        }

        /// <summary>
        /// Gets or sets the command parameter.
        /// </summary>
        public object CommandParameter
        {
            get
            {
                return _commandParameter;
            }
            set
            {
                // The object comparison is by reference. Two separately boxed equal values, e.g. 5
                // and 5, count as a change and notify.
                if (value != _commandParameter)
                {
                    _commandParameter = value;
                    OnPropertyChanged("CommandParameter");
                }
            }
        }

        /// <summary>
        /// Gets or sets the parent.
        /// </summary>
        public LionMenuEntry Parent
        {
            get
            {
                return _parent;
            }
            protected set
            {
                // Reassigning the current parent does nothing. This keeps an entry from appearing
                // twice in the same Children.
                if (value != _parent)
                {
                    // Treeview-Structure
                    if (Parent != null)
                        Parent.Children.Remove(this);

                    // Detaching from the old parent comes first, so the entry is only ever in one
                    // parent's Children.
                    _parent = value;
                    OnPropertyChanged("Parent");
                    // Parent now returns the new value. With the base OnParentChanged, the new
                    // parent must be non-null.
                    OnParentChanged(Parent);

                    // The entry is added after Level is updated, so observers of Children see the
                    // final Level.
                    if (Parent != null)
                        Parent.Children.Add(this);
                }
            }
        }

        /// <summary>
        /// Gets the children.
        /// </summary>
        public ObservableCollection<LionMenuEntry> Children
        {
            // Adding to this collection directly sets neither Parent nor Level. Only the Parent
            // setter keeps the tree consistent.
            get
            {
                return _children;
            }
        }

        /// <summary>
        /// Gets the level of the entry in the menu tree.
        /// </summary>
        public int Level
        {
            get
            {
                return _level;
            }
            protected set
            {
                if (value != _level)
                {
                    _level = value;
                    OnPropertyChanged("Level");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the entry is the first level of the menu tree.
        /// </summary>
        public bool IsTopLevel
        {
            get
            {
                // Any entry never given a parent stays at Level 0. IsTopLevel raises no
                // notification when Level changes.
                return Level == 0;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the entry is expanded.
        /// </summary>
        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }
            set
            {
                if (value != _isExpanded)
                {
                    _isExpanded = value;
                    OnPropertyChanged("IsExpanded");
                    // The hook runs after the notification, and only on a real change.
                    OnExpanded(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the icon to display for the entry
        /// </summary>
        public ImageDefinitions Icon
        {
            get { return _icon; }
            set { _icon = value; }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the LionMenuEntry class.
        /// </summary>
        protected LionMenuEntry()
        {
        }

        /// <summary>
        /// Initializes a new instance of the LionMenuEntry class with the specified header.
        /// </summary>
        /// <param name="header">The entry header</param>
        public LionMenuEntry(string header)
        {
            Header = header;
        }

        /// <summary>
        /// Initializes a new instance of the LionMenuEntry class with the specified header and parent menu entry.
        /// </summary>
        /// <param name="header">The entry header</param>
        /// <param name="parent">The parent menu entry</param>
        public LionMenuEntry(string header, LionMenuEntry parent)
            : this(header)
        {
            // A null parent leaves the entry top-level, because the setter's guard skips the
            // assignment when both values are null.
            Parent = parent;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Creates a new menu entry as a child of the specified menu entry.
        /// </summary>
        /// <typeparam name="T">The type of the menu entry to create</typeparam>
        /// <param name="menuEntry">The parent menu entry</param>
        /// <returns>The newly created menu entry</returns>
        public T Add<T>(T menuEntry)
            where T : LionMenuEntry
        {
            // Add to current item
            if (menuEntry != null)
                menuEntry.Parent = this;

            // OnAdd runs even for a null entry or one already under this parent.
            OnAdd(menuEntry);

            return menuEntry;
        }

        /// <summary>
        /// Creates a new menu entry as a child of the current menu entry.
        /// </summary>
        /// <param name="header">The header of the menu entry</param>
        /// <returns>The newly created menu entry</returns>
        public LionMenuEntry Add(string header)
        {
            // The new entry gets Level equal to this entry's Level plus 1.
            return Add(new LionMenuEntry(header));
        }

        /// <summary>
        /// Called when a new menu entry has been added.
        /// </summary>
        /// <param name="menuEntry">The added menu entry</param>
        protected virtual void OnAdd(LionMenuEntry menuEntry)
        {
        }

        /// <summary>
        /// Called when the parent of the menu entry changed.
        /// </summary>
        /// <param name="parent">The new parent of the menu entry</param>
        protected virtual void OnParentChanged(LionMenuEntry parent)
        {
            // Only this entry's Level is recomputed, and its existing children keep theirs. A
            // child of a Level 0 entry gets Level 1.
            Level = parent.Level + 1;
        }

        /// <summary>
        /// Called when the <see cref="IsExpanded"/> value changed.
        /// </summary>
        /// <param name="isExpanded">Value indiciating whether the menu entry
        /// is expanded in the treeview</param>
        protected virtual void OnExpanded(bool isExpanded)
        {
        }
        #endregion
    }
}
