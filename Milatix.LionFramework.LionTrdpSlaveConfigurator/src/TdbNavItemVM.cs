/*
 * A navigation-tree node view model that ties a view type, a data view model and a Prism region
 * manager together. Nodes form a tree through Parent and Children. Setting Parent moves the node
 * from the old parent's Children to the new one's, and Add, Remove and RemoveAll all work through
 * that setter. When a node is selected, it gets or creates the view for its type in the main
 * region, binds that view to the node's view model, and then navigates to it. IsSDT sets Icon;
 * Header, Tooltip and Background are plain bindable values.
 */
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Content;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Controls;
using System.Windows.Input;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator
{
    using Milatix.LionFramework.Infrastructure;
    using System.Collections.Generic;

    using UsedPen = System.Drawing.Brush;

    public class TdbNavItemVM : BaseViewModel
    {
        private Guid _Guid;
        public TdbBaseViewModel RefVM;
        private IRegionManager _SubRegionManager;
        private string _ViewName;
        private string _ViewModelName;
        private Type _TypeMenu;

        /// <summary>
        /// TypeMenu must be a UserControl type with a parameterless constructor, because OnSelected
        /// creates it with Activator and casts the result. vm is read at once for the header. A
        /// non-null parent adds this node to that parent's Children right away.
        /// </summary>
        public TdbNavItemVM(Type TypeMenu, TdbBaseViewModel vm, TdbNavItemVM parent, IRegionManager srm)
        {
            _TypeMenu = TypeMenu;
            _Guid = Guid.NewGuid();
            _SubRegionManager = srm;
            // The view is named after the type's short name. Nodes that share a view type
            // therefore share one view instance in the region, and each selection rebinds that
            // view.
            _ViewName = _TypeMenu.Name;
            // The Guid is new for each node, so this name is unique, for example "TdbVM_" followed
            // by the Guid's hyphenated text.
            _ViewModelName = "TdbVM_" + _Guid.ToString();

            RefVM = vm;
            Header = vm.MenuEntryName;
            Parent = parent;

            SelectedCommand = new RequestNavigateCommand(
                                          _ViewName,
                                          TdbRegionNames.TdbMainRegion,
                                          _SubRegionManager);
        }

        private string _header;
        public string Header
        {
            get { return _header; }
            set
            {
                if (value != _header)
                {
                    _header = value;
                    OnPropertyChanged("Header");
                }
            }
        }

        private string _tooltip;
        public string Tooltip
        {
            get { return _tooltip; }
            set
            {
                if (value != _tooltip)
                {
                    _tooltip = value;
                    OnPropertyChanged("Tooltip");
                }
            }
        }

        public ICommand SelectedCommand { get; set; }

        private TdbNavItemVM _parent;
        public TdbNavItemVM Parent
        {
            get { return _parent; }
            protected set
            {
                if (value != _parent)
                {
                    // The old parent is read before _parent changes, so the node leaves the old
                    // Children list before it joins the new one and is never in two lists at once.
                    if (Parent != null)
                    {
                        Parent.Children.Remove(this);
                    }
                    _parent = value;
                    OnPropertyChanged("Parent");
                    if (Parent != null)
                    {
                        Parent.Children.Add(this);
                    }
                }
            }
        }

        private ObservableCollection<TdbNavItemVM> _children =
                                new ObservableCollection<TdbNavItemVM>();
        public ObservableCollection<TdbNavItemVM> Children { get { return _children; } }

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (value != _isSelected)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                    OnSelected(value);
                }
            }
        }

        private bool _isExpanded = true;
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (value != _isExpanded)
                {
                    _isExpanded = value;
                    OnPropertyChanged("IsExpanded");
                }
            }
        }

        private bool _isSDT;
        public bool IsSDT
        {
            get { return _isSDT; }
            set
            {
                if (value != _isSDT)
                {
                    _isSDT = value;
                    OnPropertyChanged("IsSDT");
                }

                // This runs even when the value did not change, so Icon is reassigned and raises
                // its change notification on every set.
                Icon = _isSDT ? ImageDefinitions.NavigationPaneEntry_SourceDataType : ImageDefinitions.NavigationPaneEntry_Standard;
            }
        }

        private ImageDefinitions _Icon = ImageDefinitions.NavigationPaneEntry_Standard;
        public ImageDefinitions Icon
        {
            get { return _Icon; }
            set
            {
                _Icon = value;
                OnPropertyChanged("Icon");
            }
        }


        public TdbBaseViewModel ViewModel
        {
            get { return RefVM; }
        }

        public IRegionManager RegionManager
        {
            get { return _SubRegionManager; }
        }

        public string ViewName
        {
            get { return _ViewName; }
        }

        public string ViewModelName
        {
            get { return _ViewModelName; }
        }

        public Guid MyGuid
        {
            get { return _Guid; }
        }

        private UsedPen _BGBrush = Brushes.Transparent;
        public UsedPen Background
        {
            get { return _BGBrush; }
            set
            {
                _BGBrush = value;
                OnPropertyChanged("Background");
            }
        }

        /// <summary>
        /// Returns the entry so calls can be chained, and returns null unchanged. An entry that
        /// already has a parent is moved here.
        /// </summary>
        public T Add<T>(T menuEntry) where T : TdbNavItemVM
        {
            if (menuEntry != null)
            {
                menuEntry.Parent = this;
            }
            return menuEntry;
        }

        public void Remove<T>(T menuEntry) where T : TdbNavItemVM
        {
            if (menuEntry != null)
            {
                menuEntry.Parent = null;
            }
        }

        /// <summary>
        /// Each Remove clears the child's Parent, which takes the child out of Children. The count
        /// drops on every pass, so index 0 always holds the next child.
        /// </summary>
        public void RemoveAll()
        {
            while (Children.Count > 0)
            {
                Remove(Children[0]);
            }
        }

        /// <summary>
        /// Only selection does anything here. Deselecting leaves the view in the region.
        /// </summary>
        protected void OnSelected(bool isSelected)
        {
            if (isSelected)
            {
                // The lookup is by view name in the main region. The cast throws if a view with
                // that name is not a UserControl.
                UserControl c = (UserControl)_SubRegionManager.Regions[TdbRegionNames.TdbMainRegion]
                                               .GetView(this.ViewName);
                if (c == null)
                {
                    c = (UserControl)Activator.CreateInstance(_TypeMenu);
                    c.Name = this.ViewName;
                    _SubRegionManager.Regions[TdbRegionNames.TdbMainRegion].Add(c, c.Name);
                }
                // The DataContext is set on every selection, so a shared view always shows the
                // view model of the node selected most recently.
                c.DataContext = RefVM;
                
                // Navigation runs after the view has been registered, so the navigate request
                // finds the view by its name.
                if (SelectedCommand != null)
                {
                    SelectedCommand.ExecuteIfPossible(this);
                }

            }
        }
    }
}
