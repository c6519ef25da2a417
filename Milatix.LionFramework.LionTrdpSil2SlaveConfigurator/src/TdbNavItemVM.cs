/*
 * A navigation tree node that pairs a TdbSil2BaseViewModel with the UserControl type that displays
 * it. The Parent setter keeps each parent's Children list in step, so Add, Remove and RemoveAll
 * only reassign Parent. When a node becomes selected, it looks up its view in the main region of
 * its sub region manager, or creates and adds it if missing. It then sets the view's DataContext
 * to the wrapped view model and runs a navigate command to that view.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

using Milatix.LionFramework.Infrastructure;
using Microsoft.Practices.Prism.Regions;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Content;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator
{
	public class TdbNavItemVM : BaseViewModel
	{
		private Guid _Guid;

		/// <summary>
		/// The wrapped view model, also returned by ViewModel. It becomes the view's DataContext
		/// each time the node is selected.
		/// </summary>
		public TdbSil2BaseViewModel RefVM;

		private IRegionManager _SubRegionManager;

		private string _ViewName;
		private string _ViewModelName;

		private Type _TypeMenu;

		// string header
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

		// string tooltip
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

		// ICommand SelectedCommand
		public ICommand SelectedCommand { get; set; }

		// TdbNavItemVM parent
		private TdbNavItemVM _parent;
		public TdbNavItemVM Parent
		{
			get { return _parent; }
			protected set
			{
				if (value != _parent)
				{
					// Removes the node from the old parent's Children before the field changes and
					// adds it to the new parent's after. Moving a node therefore takes it out of
					// its old list, and setting null only detaches it.
					if (Parent != null)
						Parent.Children.Remove(this);
					_parent = value;
					OnPropertyChanged("Parent");
					if (Parent != null)
						Parent.Children.Add(this);
				}
			}
		}

		// ObservableCollection<TdbNavItemVM> children
		private ObservableCollection<TdbNavItemVM> _children = new ObservableCollection<TdbNavItemVM>();
		public ObservableCollection<TdbNavItemVM> Children
		{
			get { return _children; }
		}

		// bool isSelected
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
					// Selection side effects run only on a real change, after the property
					// notification. Deselecting does nothing in OnSelected.
					OnSelected(value);
				}

			}
		}

		// bool isExpanded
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

		// bool isSDT
		private bool _isSDT = false;

		// bool isSDT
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
				// Icon is reassigned on every set, even when the value is unchanged, so it always
				// matches the SDT flag.
				Icon = _isSDT == true? ImageDefinitions.SDTLayerActive : ImageDefinitions.SDTLayerInActive;
			}
		}

		// ImageDefinitions _Icon
		private ImageDefinitions _Icon = ImageDefinitions.SDTLayerInActive;

		// ImageDefinitions _Icon
		public ImageDefinitions Icon
		{
			get { return _Icon; }
			set
			{
				_Icon = value;
				OnPropertyChanged("Icon");
			}
		}

		public TdbSil2BaseViewModel ViewModel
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



		System.Windows.Media.Brush _BGBrush = System.Windows.Media.Brushes.Transparent;
		public System.Windows.Media.Brush Background
		{
			get
			{
				return _BGBrush;
			}
			set
			{
				_BGBrush = value;
				OnPropertyChanged("Background");
			}

		}

		public TdbNavItemVM(Type TypeMenu, TdbSil2BaseViewModel vm, TdbNavItemVM parent, IRegionManager srm)
		{
			_TypeMenu = TypeMenu;
			_Guid = Guid.NewGuid();
			_SubRegionManager = srm;
			// TypeMenu and vm must not be null here. ViewName is the type's short name, not its
			// full name.
			_ViewName = _TypeMenu.Name;
			_ViewModelName = "TdbCcuVM_" + _Guid.ToString();
			RefVM = vm;
			Header = vm.MenuEntryName;
			// Parent is set after Header, so the node joins the parent's Children already carrying
			// its header.
			Parent = parent;
			// Navigates to the view named after the type in the main region of the given region
			// manager.
			SelectedCommand = new RequestNavigateCommand(_ViewName, TdbRegionNames.TdbMainRegion, _SubRegionManager);
		}

		public T Add<T>(T menuEntry) where T : TdbNavItemVM
		{
			if (menuEntry != null)
				menuEntry.Parent = this;

			return menuEntry;
		}

		public void Remove<T>(T menuEntry) where T : TdbNavItemVM
		{
			if (menuEntry != null)
				menuEntry.Parent = null;
		}

		public void RemoveAll()
		{
			// Always removes index 0, because each Remove shrinks Children through the Parent
			// setter. Iterating over the list would fail as it changes.
			while (Children.Count > 0)
				Remove(Children[0]);
		}

		protected void OnSelected(bool isSelected)
		{
			if (isSelected)
			{
				// Views are found by ViewName alone. Nodes with the same view type therefore share
				// one view instance, and only its DataContext switches between their view models.
				UserControl uc = (UserControl)_SubRegionManager.Regions[TdbRegionNames.TdbMainRegion].GetView(ViewName);

				if (uc == null)
				{
					// The type needs a public parameterless constructor and must derive from
					// UserControl, or creation or the cast fails.
					uc = (UserControl)Activator.CreateInstance(_TypeMenu);
					uc.Name = ViewName;
					_SubRegionManager.Regions[TdbRegionNames.TdbMainRegion].Add(uc, uc.Name);
				}
				uc.DataContext = RefVM;
				if (SelectedCommand != null)
					SelectedCommand.ExecuteIfPossible(this);
			}
		}
	}
}
