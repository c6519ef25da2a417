using System;
using System.Collections.ObjectModel;
using Milatix.LionFramework.Infrastructure;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator.DataRep
{
    /// <summary>
    /// Node of the NSDB navigation tree. It shows one NSDB object (or a group header when Item is
    /// null) and reports its selection through Selected, which children inherit when added.
    /// </summary>
    public class NsdbNavItemVM : BaseViewModel
    {
        readonly ObservableCollection<NsdbNavItemVM> _children = new ObservableCollection<NsdbNavItemVM>();
        string _header;
        bool _isSelected;
        bool _isExpanded = true;

        public NsdbNavItemVM(string header, NsdbVMBase item, string kind)
        {
            _header = header;
            Item = item;
            Kind = kind;
            if (item != null)
            {
                item.MenuEntry = this;
                // The shown name may follow the item (an NSDB's ident carries its date).
                item.PropertyChanged += (s, e) => { if (e.PropertyName != "Header") OnPropertyChanged("Header"); };
            }
        }

        public Action<NsdbNavItemVM> Selected { get; set; }

        public NsdbVMBase Item { get; private set; }

        /// <summary>Which editor shows this node ("Header", "Ports", "Port", "Station").</summary>
        public string Kind { get; private set; }

        public NsdbNavItemVM Parent { get; private set; }

        public ObservableCollection<NsdbNavItemVM> Children { get { return _children; } }

        public string Header
        {
            get { return (Item != null) ? Item.MenuEntryName : _header; }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (value != _isSelected)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                    if (value && Selected != null)
                        Selected(this);
                }
            }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                _isExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }

        public NsdbNavItemVM Add(NsdbNavItemVM child)
        {
            child.Parent = this;
            child.Selected = Selected;
            _children.Add(child);
            return child;
        }

        public void Remove(NsdbNavItemVM child)
        {
            if (child == null)
                return;
            child.RemoveAll();
            if (child.Item != null && child.Item.MenuEntry == child)
                child.Item.MenuEntry = null;
            child.Parent = null;
            _children.Remove(child);
        }

        public void RemoveAll()
        {
            while (_children.Count > 0)
                Remove(_children[0]);
        }
    }
}
