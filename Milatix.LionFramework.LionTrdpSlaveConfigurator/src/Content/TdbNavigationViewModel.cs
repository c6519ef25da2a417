/*
 * Keeps the navigation tree in step with the device held in DeviceContainer. Assigning
 * DeviceContainer calls UpdateTdbTree, which drops MenuEntries and creates one view model and one
 * TdbNavItemVM per node. The header entry is the only root added to MenuEntries; every other entry
 * is created with a parent entry. The rebuild then reselects the previous choice by matching
 * Header text. FileViewModel must be set before a non-null container is assigned, because the
 * rebuild reads its SubRegionManager. The two public static helpers build telegram subtrees and
 * need no instance.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Container;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Views;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
    /// <summary>
    /// Builds the navigation tree over one device: header at the root, then data sets, com
    /// parameters, bus interfaces with their telegrams (each with its I/O or safe I/O mapping) and
    /// the L-Bus sub-devices. Same tree as the SIL2 slave's, plus the mapping and sub-device nodes.
    /// </summary>
    public class TdbNavigationViewModel : BaseViewModel, ITdbNavigationViewModel
    {
        private ITdbFileViewModel _fileViewModel;
        private DeviceContainer _deviceContainer;
        private ObservableCollection<TdbNavItemVM> _menuEntries;

        public ITdbFileViewModel FileViewModel
        {
            get { return _fileViewModel; }
            set
            {
                // Reassigning the same view model raises no change notification.
                if (value != _fileViewModel)
                {
                    _fileViewModel = value;
                    OnPropertyChanged("FileViewModel");
                }
            }
        }

        public DeviceContainer DeviceContainer
        {
            get { return _deviceContainer; }
            set
            {
                // There is no equality check here, so assigning even the same container rebuilds
                // the tree and raises the notification.
                _deviceContainer = value;
                OnPropertyChanged("DeviceContainer");
                UpdateTdbTree();
                // After the rebuild the header entry is also selected, so it becomes selected even
                // when UpdateTdbTree has just restored another entry.
                if (MenuEntries != null && MenuEntries.Count > 0)
                {
                    MenuEntries[0].IsSelected = true;
                }
            }
        }

        public ObservableCollection<TdbNavItemVM> MenuEntries
        {
            get { return _menuEntries; }
            set
            {
                if (value != _menuEntries)
                {
                    _menuEntries = value;
                    OnPropertyChanged("MenuEntries");
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole tree from DeviceContainer and reselects the entry whose Header
        /// matches the one selected before.
        /// </summary>
        public void UpdateTdbTree()
        {
            // The old selection is captured before MenuEntries is replaced, because the search
            // walks the old tree.
            TdbNavItemVM lastSelectedItem = GetSelectedItem(MenuEntries);
            // A fresh collection is assigned before the null check, so a null container leaves an
            // empty tree.
            MenuEntries = new ObservableCollection<TdbNavItemVM>();
            if (DeviceContainer == null)
                return;

            // FileViewModel is used without a null check, so it has to be assigned before any
            // rebuild with a non-null container.
            var srm = FileViewModel.SubRegionManager;

            var headerViewModel = new TdbHeaderViewModel { DeviceContainer = DeviceContainer };
            // The header entry's parent is null, which makes it the single root of the tree.
            headerViewModel.MenuEntry = new TdbNavItemVM(typeof(TdbHeaderView), headerViewModel, null, srm);
            MenuEntries.Add(headerViewModel.MenuEntry);

            var datasetsVm = new DatasetsViewModel { DeviceContainer = DeviceContainer };
            // The data sets, com parameter, bus interface and sub-device entries all take the
            // header entry as parent, so they form the second level. Each data set entry sits one
            // level deeper.
            datasetsVm.MenuEntry = new TdbNavItemVM(typeof(DatasetsView), datasetsVm, headerViewModel.MenuEntry, srm);
            foreach (DataSetContainer ds in DeviceContainer.DataSets)
            {
                var dsVm = new DatasetViewModel { DeviceContainer = DeviceContainer, DataSetContainer = ds };
                dsVm.MenuEntry = new TdbNavItemVM(typeof(DatasetView), dsVm, datasetsVm.MenuEntry, srm);
                // Diagnostic data sets get the CheckBoxOff icon and all others get the Datasets
                // icon.
                dsVm.MenuEntry.Icon = ds.IsDiagnostic ? ImageDefinitions.CheckBoxOff : ImageDefinitions.Datasets;
            }

            var comParameterVm = new ComParameterViewModel { DeviceContainer = DeviceContainer };
            comParameterVm.MenuEntry = new TdbNavItemVM(typeof(ComParameterView), comParameterVm, headerViewModel.MenuEntry, srm);

            var busInterfacesVm = new BusInterfaceViewModel { DeviceContainer = DeviceContainer };
            busInterfacesVm.MenuEntry = new TdbNavItemVM(typeof(BusInterfaceView), busInterfacesVm, headerViewModel.MenuEntry, srm);
            foreach (BusInterfaceContainer busIfc in DeviceContainer.BusInterfaces)
            {
                var busIfcVm = new BusInterfaceParameterViewModel { DeviceContainer = DeviceContainer, BusInterfaceContainer = busIfc };
                busIfcVm.MenuEntry = new TdbNavItemVM(typeof(BusInterfaceParameterView), busIfcVm, busInterfacesVm.MenuEntry, srm);

                // Each bus interface entry gets its own telegram list from the static helper,
                // which takes the region manager from that entry.
                AddTelegramsEntry(DeviceContainer, busIfcVm.MenuEntry, busIfc);
            }

            var lbusVm = new LBusSubdevicesViewModel { DeviceContainer = DeviceContainer };
            lbusVm.MenuEntry = new TdbNavItemVM(typeof(LBusSubdevicesView), lbusVm, headerViewModel.MenuEntry, srm);

            if (lastSelectedItem != null)
            {
                // Matching starts from the header root. If no entry carries the old header any
                // longer, nothing gets selected.
                SelectRecursive(MenuEntries[0], lastSelectedItem.Header);
            }
        }

        /// <summary>
        /// Adds the telegram list of one bus interface below parent, with an entry per telegram.
        /// </summary>
        public static void AddTelegramsEntry(DeviceContainer deviceContainer, TdbNavItemVM parent, BusInterfaceContainer busIfc)
        {
            var telegramsVm = new TelegramsViewModel { DeviceContainer = deviceContainer, BusInterfaceContainer = busIfc };
            // The region manager is taken from parent, so this helper works below any entry that
            // already holds one.
            telegramsVm.MenuEntry = new TdbNavItemVM(typeof(TelegramsView), telegramsVm, parent, parent.RegionManager);
            // One entry is added per telegram, in the order of busIfc.Telegrams.
            foreach (TelegramContainer tel in busIfc.Telegrams)
            {
                AddTelegramEntry(deviceContainer, telegramsVm.MenuEntry, busIfc, tel);
            }
        }

        /// <summary>
        /// Adds the parameter entry of one telegram below parent, and below it the editor of the
        /// telegram's I/O mapping or safe I/O mapping (one of the two exists per Com-ID).
        /// </summary>
        public static TdbNavItemVM AddTelegramEntry(DeviceContainer deviceContainer, TdbNavItemVM parent, BusInterfaceContainer busIfc, TelegramContainer tel)
        {
            var telVm = new TelegramParameterViewModel
            {
                DeviceContainer = deviceContainer,
                BusInterfaceContainer = busIfc,
                TelegramContainer = tel
            };
            // Only Sources[0] and Destinations[0] are bound, so further sources or destinations
            // get no entry of their own. An empty list leaves the matching property unset.
            if (tel.Sources.Count > 0)
                telVm.SourceContainer = tel.Sources[0];
            if (tel.Destinations.Count > 0)
                telVm.DestinationContainer = tel.Destinations[0];
            // An MD parameter takes precedence. PDParameter is assigned only when MDParameter is
            // null, and PDParameter may itself be null.
            if (tel.MDParameter != null)
                telVm.MdParameterContainer = tel.MDParameter;
            else
                telVm.PdParameterContainer = tel.PDParameter;
            telVm.MenuEntry = new TdbNavItemVM(typeof(TelegramParameterView), telVm, parent, parent.RegionManager);

            // This is null when no data set has the telegram's DataSetId, and the mapping view
            // model then receives null.
            var dataSet = deviceContainer.DataSets.FirstOrDefault(ds => ds.Id == tel.DataSetId);
            // Safe mappings are checked first. For example, if ComId 100 appears in both
            // SafeIoMappings and IoMappings, only a SafeIoMappingViewModel is created. A telegram
            // found in neither list gets no mapping child and keeps its default icon.
            if (deviceContainer.LBus2Config.SafeIoMappings.Any(m => m.ComId == tel.ComId))
            {
                telVm.MenuEntry.Icon = ImageDefinitions.SafeIoMapping;
                var mapVm = new SafeIoMappingViewModel { TelegramContainer = tel, DataSetContainer = dataSet, DeviceContainer = deviceContainer };
                // Both mapping kinds use the IoMappingView type and differ only in their view
                // model.
                mapVm.MenuEntry = new TdbNavItemVM(typeof(IoMappingView), mapVm, telVm.MenuEntry, parent.RegionManager);
            }
            else if (deviceContainer.LBus2Config.IoMappings.Any(m => m.ComId == tel.ComId))
            {
                telVm.MenuEntry.Icon = ImageDefinitions.Logger;
                var mapVm = new IoMappingViewModel { TelegramContainer = tel, DataSetContainer = dataSet, DeviceContainer = deviceContainer };
                mapVm.MenuEntry = new TdbNavItemVM(typeof(IoMappingView), mapVm, telVm.MenuEntry, parent.RegionManager);
            }
            // Returns the telegram's parameter entry, not its mapping child.
            return telVm.MenuEntry;
        }

        /// <summary>
        /// Depth-first search that selects every entry whose Header equals header. It does not look
        /// below a match but keeps checking later siblings, so duplicate headers in separate
        /// branches are all selected.
        /// </summary>
        private static void SelectRecursive(TdbNavItemVM current, string header)
        {
            if (current.Header == header)
            {
                current.IsSelected = true;
                return;
            }
            foreach (TdbNavItemVM child in current.Children)
            {
                SelectRecursive(child, header);
            }
        }

        /// <summary>
        /// Pre-order search that checks a parent before its children and earlier siblings before
        /// later ones. It returns the first selected entry found, or null when nothing is selected.
        /// </summary>
        private static TdbNavItemVM GetSelectedItem(System.Collections.Generic.IEnumerable<TdbNavItemVM> entries)
        {
            // This also handles the first rebuild, when MenuEntries has not been assigned yet.
            if (entries == null)
                return null;
            foreach (TdbNavItemVM entry in entries)
            {
                if (entry.IsSelected)
                    return entry;
                var selected = GetSelectedItem(entry.Children);
                if (selected != null)
                    return selected;
            }
            return null;
        }
    }
}
