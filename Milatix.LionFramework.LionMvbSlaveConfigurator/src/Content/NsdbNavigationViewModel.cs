/*
 * Builds the navigation tree of a file tab from the assigned NSDB list and swaps the editor in the
 * tab's main region when a node is selected. Each NSDB yields a root node holding a ports group,
 * with one node per sorted port, and a station node. Any change to an NSDB's port list rebuilds
 * the whole tree. Selection callbacks only take effect once FileViewModel and its SubRegionManager
 * are set.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionMvbSlaveConfigurator.DataRep;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator.Content
{
    /// <summary>
    /// Toolbox tree of one file tab: per NSDB its header, its ports and its L-Bus station. The
    /// selected node's editor is shown in the tab's main region.
    /// </summary>
    public class NsdbNavigationViewModel : BaseViewModel, INsdbNavigationViewModel
    {
        readonly ObservableCollection<NsdbNavItemVM> _Items = new ObservableCollection<NsdbNavItemVM>();
        ObservableCollection<NSDB> _NSDBList;
        object _CurrentView;

        public INsdbFileViewModel FileViewModel { get; set; }

        public ObservableCollection<NsdbNavItemVM> Items { get { return _Items; } }

        public ObservableCollection<NSDB> NSDBList
        {
            set
            {
                _NSDBList = value;
                UpdateNsdbTree();
            }
        }

        public void UpdateNsdbTree()
        {
            // Handlers are detached before clearing, because each rebuild subscribes again;
            // otherwise every port change would fire once per earlier rebuild.
            foreach (var item in _Items)
            {
                // The cast holds because every root node is built below with an NSDB as its item.
                var nsdb = (NSDB)item.Item;
                nsdb.PC.PortList.CollectionChanged -= PortList_CollectionChanged;
                item.RemoveAll();
            }
            _Items.Clear();
            // A null list leaves the tree empty.
            if (_NSDBList == null)
                return;

            foreach (var nsdb in _NSDBList)
            {
                // Selected is set before any child is added, because Add copies the parent's
                // callback into each child.
                var root = new NsdbNavItemVM(null, nsdb, "Header") { Selected = OnSelected };
                var ports = root.Add(new NsdbNavItemVM(null, nsdb.PC, "Ports"));
                // Port nodes follow SortedPortList, not the raw PortList order.
                foreach (var port in nsdb.PC.SortedPortList)
                    ports.Add(new NsdbNavItemVM(null, port, "Port"));
                root.Add(new NsdbNavItemVM(null, nsdb.Station, "Station"));
                nsdb.PC.PortList.CollectionChanged += PortList_CollectionChanged;
                _Items.Add(root);
            }
        }

        void PortList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateNsdbTree();
        }

        /// <summary>
        /// Replaces the editor in the file's main region by the one for the selected node.
        /// </summary>
        void OnSelected(NsdbNavItemVM node)
        {
            if (FileViewModel == null || FileViewModel.SubRegionManager == null)
                return;
            try
            {
                var region = FileViewModel.SubRegionManager.Regions[NsdbRegionNames.NsdbMainRegion];
                // The Contains check avoids removing a view that is no longer in the region.
                if (_CurrentView != null && region.Views.Contains(_CurrentView))
                    region.Remove(_CurrentView);
                // When Create returns null, the region stays empty and _CurrentView is null for
                // the next selection.
                _CurrentView = NsdbEditorViews.Create(node, FileViewModel);
                if (_CurrentView != null)
                {
                    region.Add(_CurrentView);
                    region.Activate(_CurrentView);
                }
            }
            catch (Exception ex)
            {
                // Failures are only traced; the node stays selected even if no editor is shown.
                System.Diagnostics.Trace.WriteLine("NSDB navigation failed: " + ex.Message);
            }
        }
    }
}
