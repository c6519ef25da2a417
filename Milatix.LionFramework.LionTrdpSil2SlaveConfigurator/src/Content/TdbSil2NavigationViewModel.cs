/*
 * Builds and maintains the navigation tree for one device. UpdateTdbTree turns the
 * DeviceContainer's datasets, bus interfaces and telegrams into TdbNavItemVM entries, each paired
 * with a new view model that receives the DeviceContainer and the data it edits. Setting
 * DeviceContainer rebuilds the tree and then selects the root entry. UpdateTdbTree reads
 * FileViewModel.SubRegionManager and the DeviceContainer's lists, so FileViewModel must be set,
 * and the DeviceContainer non-null, before DeviceContainer is assigned. The selection is captured
 * before each rebuild and restored afterwards by matching Header values.
 */
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container;
using Microsoft.Practices.Prism.Regions;
using System.Collections.ObjectModel;
using System.Linq;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Content
{
    public class TdbSil2NavigationViewModel : BaseViewModel, ITdbSil2NavigationViewModel
    {
        private ITdbSil2FileViewModel _fileViewModel = null;
        private DeviceContainer _deviceContainer = null;
        private ObservableCollection<TdbNavItemVM> _menuEntries = null;

        public TdbSil2NavigationViewModel() { }

        public ITdbSil2FileViewModel FileViewModel
        {
            get
            {
                return _fileViewModel;
            }
            set
            {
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
            // There is no equality check, so assigning the same instance still rebuilds the whole
            // tree. The root is selected after UpdateTdbTree has restored any earlier selection.
            set
            {
                _deviceContainer = value;
                OnPropertyChanged("DeviceContainer");
                UpdateTdbTree();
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

        public void UpdateTdbTree()
        {
            // The selection is read from the old tree before MenuEntries is replaced, since the
            // new items are different instances.
            TdbNavItemVM lastSelectedItem = GetSelectedItem();

            // Assigning a new collection through the setter raises PropertyChanged for
            // MenuEntries, and the old entries are dropped.
            MenuEntries = new ObservableCollection<TdbNavItemVM>();

            // Header
            TdbHeaderViewModel headerViewModel = new TdbHeaderViewModel();
            headerViewModel.DeviceContainer = DeviceContainer;
            // The header entry has no parent and is the only item added to MenuEntries directly.
            // Every other entry is given its parent item instead, and the selection helpers search
            // for them through Children.
            headerViewModel.MenuEntry = new TdbNavItemVM(typeof(TdbHeaderView), headerViewModel, null, FileViewModel.SubRegionManager);
            MenuEntries.Add(headerViewModel.MenuEntry);

            // Datasets
            DatasetsViewModel docsVm = new DatasetsViewModel();
            docsVm.DeviceContainer = DeviceContainer;
            docsVm.MenuEntry = new TdbNavItemVM(typeof(DatasetsView), docsVm, headerViewModel.MenuEntry, FileViewModel.SubRegionManager);

            // Each dataset gets one entry under the Datasets entry: the diagnostic icon for
            // diagnostic datasets, the edit icon otherwise.
            foreach (DataSetContainer ds in DeviceContainer.DataSets)
            {
                DatasetViewModel dsVm = new DatasetViewModel();
                dsVm.DeviceContainer = DeviceContainer;
                dsVm.DataSetContainer = ds;
                dsVm.MenuEntry = new TdbNavItemVM(typeof(DatasetView), dsVm, docsVm.MenuEntry, FileViewModel.SubRegionManager);
                dsVm.MenuEntry.Icon = ds.IsDiagnostic ? ImageDefinitions.ed_Diagnostic : ImageDefinitions.ed_Edit;
            }

            // Default ComParameter
            ComParameterViewModel defaultComPVm = new ComParameterViewModel();
            defaultComPVm.DeviceContainer = DeviceContainer;
            defaultComPVm.MenuEntry = new TdbNavItemVM(typeof(ComParameterView), defaultComPVm, headerViewModel.MenuEntry, FileViewModel.SubRegionManager);

            // BusInterfaces
            BusInterfaceViewModel busInterfacesVM = new BusInterfaceViewModel();
            busInterfacesVM.DeviceContainer = DeviceContainer;
            busInterfacesVM.MenuEntry = new TdbNavItemVM(typeof(BusInterfaceView), busInterfacesVM, headerViewModel.MenuEntry, FileViewModel.SubRegionManager);

            // Only the first two bus interfaces get entries; with three, indexes 0 and 1 are shown
            // and the third is left out of the tree.
            int maxBusItrfCount = 2;
            for (int i = 0; (i < maxBusItrfCount) && (i < DeviceContainer.BusInterfaces.Count); i++)
            {
                BusInterfaceParameterViewModel busItrfParams = new BusInterfaceParameterViewModel();
                busItrfParams.DeviceContainer = DeviceContainer;
                var busIfc = DeviceContainer.BusInterfaces[i];
                busItrfParams.BusInterfaceContainer = busIfc;
                busItrfParams.MenuEntry = new TdbNavItemVM(typeof(BusInterfaceParameterView), busItrfParams, busInterfacesVM.MenuEntry, FileViewModel.SubRegionManager);

                TelegramsViewModel telegramsVM = new TelegramsViewModel();
                telegramsVM.DeviceContainer = DeviceContainer;
                telegramsVM.BusInterfaceContainer = busIfc;
                telegramsVM.SelectedBusInterface = busIfc;
                telegramsVM.MenuEntry = new TdbNavItemVM(typeof(TelegramsView), telegramsVM, busItrfParams.MenuEntry, FileViewModel.SubRegionManager);

                // Each telegram gets a parameter entry under its bus interface's Telegrams entry.
                foreach (var tel in busIfc.Telegrams)
                {                    
                    TelegramParameterViewModel telegramParameterInput = new TelegramParameterViewModel();
                    telegramParameterInput.DeviceContainer = DeviceContainer;
                    telegramParameterInput.BusInterfaceContainer = busIfc;
                    telegramParameterInput.TelegramContainer = tel;

                    // Destination with Source
                    if (tel.Sources != null && tel.Sources.Count > 0) 
                    {
                        // The first source is used when one exists. Otherwise an empty Source
                        // entity is built, taking the first destination's SdtParameter if there is
                        // one, so the edit view always has a source to show.
                        telegramParameterInput.SourceContainer = tel.Sources[0];
                    }
                    else // Create empty Source
                    {
                        Milatix.LionFramework.Data.Trdp.Source source = new Data.Trdp.Source();
                        if (tel.Destinations != null && tel.Destinations.Count > 0)
                        {
                            source.SdtParameter = tel.Destinations[0].Entity.SdtParameter;
                        }
                        telegramParameterInput.SourceContainer = new SourceContainer(source);
                    }

                    // Source with Destination
                    if (tel.Destinations != null && tel.Destinations.Count > 0) 
                    {
                        // Mirrors the source case: a telegram with only a source gets an empty
                        // destination carrying that source's SdtParameter.
                        telegramParameterInput.DestinationContainer = tel.Destinations[0];
                    }
                    else // Create empty Destination
                    {
                        Milatix.LionFramework.Data.Trdp.Destination destination = new Data.Trdp.Destination();
                        if (tel.Sources != null && tel.Sources.Count > 0)
                        {
                            destination.SdtParameter = tel.Sources[0].Entity.SdtParameter;
                        }
                        telegramParameterInput.DestinationContainer = new DestinationContainer(destination);
                    }

                    // Only the side matching the direction is copied into the edit model: Sink edits
                    // the source, anything else edits the destination.
                    if (tel.Direction == Directions.Sink)
                    {
                        telegramParameterInput.EditSource.IsSdtSelected = telegramParameterInput.SourceContainer.IsSdtSelected;
                        telegramParameterInput.EditSource.SDT = telegramParameterInput.SourceContainer.SDT;
                        // The Smi2 flag is copied only when it is true, so a false value leaves
                        // the edit model's flag as it was.
                        if(telegramParameterInput.SourceContainer.IsSmi2Checked)
                        {
                            telegramParameterInput.EditSource.IsSmi2Checked = telegramParameterInput.SourceContainer.IsSmi2Checked;
                        }
                    }
                    else
                    {
                        telegramParameterInput.EditDestination.IsSdtSelected = telegramParameterInput.DestinationContainer.IsSdtSelected;
                        telegramParameterInput.EditDestination.SDT = telegramParameterInput.DestinationContainer.SDT;
                        if (telegramParameterInput.DestinationContainer.IsSmi2Checked)
                        {
                            telegramParameterInput.EditDestination.IsSmi2Checked = telegramParameterInput.DestinationContainer.IsSmi2Checked;
                        }
                    }

                    // ApplyChanges runs on both edit models, including the one the direction
                    // branch did not fill.
                    telegramParameterInput.EditSource.ApplyChanges();
                    telegramParameterInput.EditDestination.ApplyChanges();

                    // Only one parameter container is handed over: MDParameter for MD telegrams,
                    // PDParameter for every other Parameter value.
                    if (tel.Parameter == Parameters.MD_Parameter)
                    {
                        telegramParameterInput.MdParameterContainer = tel.MDParameter;
                    }
                    else
                    {
                        telegramParameterInput.PdParameterContainer = tel.PDParameter;
                    }

                    telegramParameterInput.MenuEntry = new TdbNavItemVM(typeof(TelegramParameterView), telegramParameterInput, telegramsVM.MenuEntry, FileViewModel.SubRegionManager);
                    var dataSet = DeviceContainer.DataSets.FirstOrDefault((DataSetContainer ds) => { return ds.Id == tel.DataSetId; });
                    // A safe telegram gets the SIL2 icon. Otherwise the first dataset whose Id
                    // equals the telegram's DataSetId decides between the diagnostic and edit
                    // icons, and no matching dataset means the edit icon.
                    telegramParameterInput.MenuEntry.Icon = tel.IsSafeTelegram ? ImageDefinitions.ed_Sil2 : (dataSet != null && dataSet.IsDiagnostic) ? ImageDefinitions.ed_Diagnostic : ImageDefinitions.ed_Edit;
                }
            }

            // Reselection runs after the whole tree is built, so matching items in every branch
            // can be found.
            if(lastSelectedItem != null)
            {
                Select(lastSelectedItem);
            }
        }

        #region private methods
        /// <summary>
        /// Selects the selected item
        /// </summary>
        /// <param name="selected">Item to select</param>
        private void Select(TdbNavItemVM selected)
        {
            if(MenuEntries != null && MenuEntries.Count > 0)
            {
                SelectRecursive(MenuEntries[0], selected);
            }
        }

        private void SelectRecursive(TdbNavItemVM current, TdbNavItemVM selected)
        {
            // Items are matched by Header with ==, not by reference. A matching item is selected
            // and its children are not searched, but sibling branches still are, so every matching
            // item that is not nested under another match is selected.
            if(current.Header == selected.Header)
            {
                current.IsSelected = true;
            }
            else
            {
                foreach (TdbNavItemVM child in current.Children)
                {
                    SelectRecursive(child, selected);
                }
            }            
        }

        #endregion

        #region not needed from INavigationAware see Infrastructure/BaseViewModel.cs
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets Prism reuse this instance for any navigation request to its
            // view.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {

        }
        #endregion

        #region Remember Selection

        /// <summary>
        /// Gets the currently selected item
        /// </summary>
        /// <returns>The currently selected item</returns>
        private TdbNavItemVM GetSelectedItem()
        {
            // An empty or unset tree gives null, so UpdateTdbTree skips reselection on the first
            // build.
            if (MenuEntries != null && MenuEntries.Count > 0)
            {
                return GetSelectedItemRecursive(MenuEntries[0]);
            }

            return null;
        }

        /// <summary>
        /// Gets selected item recursive
        /// </summary>
        /// <param name="current">Current entry to check</param>
        /// <returns>Selected item</returns>
        private TdbNavItemVM GetSelectedItemRecursive(TdbNavItemVM current)
        {
            TdbNavItemVM selected = null;

            // The search is depth-first in child order and returns the first selected item it
            // meets; a selected root wins over any selected child. Null means nothing in the tree
            // is selected.
            if (current.IsSelected)
            {
                return current;
            }
            else
            {
                foreach (TdbNavItemVM child in current.Children)
                {
                    if (child.IsSelected)
                    {
                        selected = child;
                    }
                    else
                    {
                        selected = GetSelectedItemRecursive(child);
                    }

                    if (selected != null)
                    {
                        break;
                    }
                }
            }

            return selected;
        }
        #endregion
    }
}
