/*
 * Edits the safe element mappings that link elements of a telegram's dataset to bit offsets in the
 * I/O data of a device slot. It also draws that slot's I/O bits as a grid of items the view can
 * highlight and click. The edit fields live in a private copy, _editSafeElementMapping, which
 * DataSetElementIdx, IoOffset and SelectedDevice read and write; their setters unmark the old bit
 * range, change the value and mark the new range. Add, update and delete validate first, then
 * change the SafeIoMappingContainer found by the telegram's ComId, reset the device's safety
 * checksum, refresh the tree's IsMapped flags and rebuild the bit grid. DeviceContainer,
 * DataSetContainer and TelegramContainer must be set before navigation, since OnNavigatedTo
 * rebuilds the element list, slot list, edit copy and grid from them.
 */
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Container;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Helper;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
    #region Documentation
    /// <summary>
    /// view-model / view-data-container for safe mappings
    /// </summary>
    #endregion
    public class SafeIoMappingViewModel : BaseMappingViewModel, IIoMappingViewModel, INavigationAware
    {
        #region Members
        #region private
        /// <summary>
        /// offset that is modified via module-mapping area
        /// </summary>
        private ushort alterOffset;
        /// <summary>
        /// Set once by its initializer and exposed unchanged through IsSafe; nothing in this class
        /// assigns it again.
        /// </summary>
        private bool _isSafe = true;
        /// <summary>
        /// Set from outside through the DeviceContainer, TelegramContainer and DataSetContainer
        /// properties; the device and dataset setters rebuild the element list, the telegram setter
        /// does not.
        /// </summary>
        private DeviceContainer _deviceContainer;
        private TelegramContainer _telegramContainer;
        private DataSetContainer _datasetContainer;
        /// <summary>
        /// The mapping chosen in the list; assigning it through SelectedElementMapping copies its
        /// values into the edit buffer below.
        /// </summary>
        private SafeElementMappingContainer _selectedElementMapping;
        /// <summary>
        /// Edit buffer created once by setEditElementMapping and then overwritten field by field;
        /// many getters dereference it, so the constructor creates it before any binding can read
        /// them.
        /// </summary>
        private SafeElementMappingContainer _editSafeElementMapping;

        /// <summary>
        /// Flat list with one item per bit of the slot's I/O data, so index i is bit offset i;
        /// EAModArea_MarkEARange indexes it by bit offset on that basis.
        /// </summary>
        private ObservableCollection<DataPieceItem> _EAModBitLine;
        /// <summary>
        /// The same bit items split into lines of 32 for the grid view.
        /// </summary>
        private ObservableCollection<DataPieceItemLine> _EAModBitLines;

        /// <summary>
        /// Row and column headers of the bit grid, replaced on every call of
        /// PrepareEAModuleViewArea.
        /// </summary>
        private ObservableCollection<DataPieceItem> _EABitView_RowHeader;
        private ObservableCollection<DataPieceItem> _EABitView_ColHeader;

        /// <summary>
        /// Cache of flattened element lists for the datasets of non-safe mappings, so
        /// EAModArea_CreateDPItem flattens each dataset at most once per render;
        /// PrepareEAModuleViewArea replaces it on each rebuild.
        /// </summary>
        private Dictionary<DataSetContainer, List<ElementContainer>> ElementContainterCache = new Dictionary<DataSetContainer, List<ElementContainer>>();
        #endregion
        #endregion
        //--------------------------------------------------------------------------------
        #region Constructor(s)
        #region Documentation
        /// <summary>
        /// constructs an object of type SafeIoMappingViewModel
        /// </summary>
        #endregion
        public SafeIoMappingViewModel() : base()
        {
            // Add and update are enabled only while the base ErrorCounter is zero;
            // OnErrorCounterUpdate asks the view to re-query this.
            AddCommand = new RelayCommand(OnAddCommand, OnCanAddOrUpdate);
            UpdateCommand = new RelayCommand(OnUpdateCommand, OnCanAddOrUpdate);
            ClearCommand = new RelayCommand(OnClearCommand);
            DeleteCommand = new RelayCommand(OnDeleteCommand);
            // The collections are created before setEditElementMapping(null), which reads them
            // through HasElementList and HasSlots to choose default values.
            SlotList = new ObservableCollection<LBus2DeviceContainer>();
            ElementsList = new ObservableCollection<ElementContainer>();
            setEditElementMapping(null);
            // Selections in the element tree arrive through this event and are handled by
            // OnSelectedElementMappingChanged.
            EventAggregator.GetEvent<SelectedElementChangedEvent>().Subscribe(OnSelectedElementMappingChanged);
        }
        #endregion
        //--------------------------------------------------------------------------------
        #region NavigationAware Interface etc.
        #region Documentation
        /// <summary>
        /// is called when this VM is considered by region-Manager as target for a request
        /// </summary>
        /// <param name="navigationContext">the navigation context</param>
        /// <returns>True if this object is suitable as target</returns>
        #endregion
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets the region manager reuse this one instance for every navigation
            // request.
            return true;
        }
        #region Documentation
        /// <summary>
        /// is called when VM is navigated away from
        /// </summary>
        /// <param name="navigationContext">navigationContext</param>
        #endregion
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }
        #region Documentation
        /// <summary>
        /// is called when VM is navigated to
        /// </summary>
        /// <param name="navigationContext">navigationContext</param>
        #endregion
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Order matters: the element and slot lists are rebuilt first because
            // setEditElementMapping reads them for defaults and range marking, the tree flags come
            // next, and the grid is drawn last so it shows the final edit values. RecreateSlotList
            // dereferences DeviceContainer, so it must be set before navigation.
            RecreateElementList();
            RecreateSlotList();
            setEditElementMapping(SelectedElementMapping);
            UpdateElementMappings(Container);

            // Prepare MOduleView-Area (load modulearea)
            PrepareEAModuleViewArea();
        }
        #endregion
        //--------------------------------------------------------------------------------
        /// <summary>
        /// gets or sets the add-command
        /// </summary>
        public ICommand AddCommand { get; set; }
        /// <summary>
        /// gets or sets the update command
        /// </summary>
        public ICommand UpdateCommand { get; set; }
        /// <summary>
        /// gets or sets the clear command
        /// </summary>
        public ICommand ClearCommand { get; set; }
        /// <summary>
        /// gets or sets the delete command
        /// </summary>
        public ICommand DeleteCommand { get; set; }
        #region Documentation
        /// <summary>
        /// is called then ErrorCounter was is updated
        /// </summary>
        /// <param name="value">new value of error-counter</param>
        #endregion
        protected override void OnErrorCounterUpdate(int value)
        {
            // CanExecute of the add and update commands depends on ErrorCounter, so the view is
            // told to re-query both after each counter change.
            base.OnErrorCounterUpdate(value);
            ((RelayCommand<object>)AddCommand).RaiseCanExecuteChanged();
            ((RelayCommand<object>)UpdateCommand).RaiseCanExecuteChanged();
        }
        #region Documentation
        /// <summary>
        /// is called to check whether add/update is possible (called once)
        /// </summary>
        /// <param name="arg">unused</param>
        /// <returns>True if add/delete should be enabled</returns>
        #endregion
        private bool OnCanAddOrUpdate(object arg)
        {
            // Any validation error counted by the base class blocks both commands; with zero
            // errors both are enabled.
            return ErrorCounter == 0;
        }
        #region Documentation
        /// <summary>
        /// validates the input to ensure the condition that one dataset-element is only mapped to a certain slot (sil2)
        /// </summary>
        /// <param name="update">True if we update something that already exists</param>
        /// <returns>True if entered mapping-data is valid</returns>
        #endregion
        private bool IsMappingDataValid(bool update = false)
        {
            string msg = null;
            if (TelegramContainer != null)
            {
                // The element at DataSetElementIdx in the flat list supplies the type whose bit
                // width, added to IoOffset, gives the end of the mapped range; with an empty list
                // the width is 0.
                ElementContainer elementContainer = ElementsList.Count > 0 ? ElementsList.ElementAt(DataSetElementIdx) : null;
                uint bitlen = (uint)(IoOffset + (elementContainer != null ? DataSetHelper.GetBitLengthFromType(elementContainer.Type.Ident) : 0));
                // The end bit is rounded up to whole bytes: IoOffset 12 with a 16-bit type gives
                // bitlen 28, bytelen 3 and remainder 1, so the slot needs at least 4 bytes of I/O
                // data.
                uint bytelen = (bitlen / 8);
                byte remainder = (byte)((bitlen % 8) > 0 ? 1 : 0);
                uint bytelength = (uint)(bytelen + remainder);
                // checks whether there's conflicts with other mappings like size and slot: mixing in/output?
                if (!base.CheckMappingConditions(TelegramContainer, SelectedDevice, elementContainer, IoOffset, update))
                {
                    // A failed shared base check ends validation here with false; this method
                    // raises no message of its own for it.
                    return false;
                }
                // Source telegrams are checked against the slot's inputs and sink telegrams
                // against its outputs, the same choice PrepareEAModuleViewArea makes when it draws
                // the grid.
                if (TelegramContainer.Direction == Directions.Source)
                {
                    // add data to input
                    // check whether selected slot has enough input data-capacity
                    if (SelectedDevice != null)
                    {
                        // A missing or empty input list, or fewer input bytes than the rounded
                        // byte length, rejects the mapping with an error message naming the slot.
                        if (SelectedDevice.ListInputs == null ||
                            SelectedDevice.ListInputs.Count == 0 ||
                            SelectedDevice.InputByteLength < bytelength)
                        {
                            msg = string.Format("Can't map Element to Slot {0}: ", SelectedDevice.SlotIdent);
                            msg = msg + "Not enough Input-Data";
                            base.Inform(ResultCondition.Error, msg);
                            return false;
                        }
                    }
                    // is element already mapped? (sil2)
                    var el = SafeIoMappingContainer.SafeElementMappings.Where(sem => sem.DatasetElementIdx == DataSetElementIdx).FirstOrDefault();
                    // Any existing safe mapping with the same element index blocks the new one,
                    // whatever its slot, unless this is an update and the found entry has the
                    // selected mapping's element index and slot, that is, it is the mapping being
                    // edited.
                    if (el != null)
                    {
                        bool isItOurOriginalDataItemPointedTo = false;
                        if (update && SelectedElementMapping != null)
                        {
                            if(SelectedElementMapping.DatasetElementIdx == el.DatasetElementIdx && SelectedElementMapping.IoSlot == el.IoSlot)
                            {
                                isItOurOriginalDataItemPointedTo = true;
                            }
                        }
                        if (!isItOurOriginalDataItemPointedTo)
                        {
                            msg = string.Format("Can't map Element {0}", ElementsList.ElementAt(DataSetElementIdx).Ident);
                            msg = msg + " because it is already mapped for another slot.";
                            Inform(ResultCondition.Error, msg);
                            return false;
                        }
                    }
                }
                else
                {
                    // add data to output
                    // check whether output has enough capacity
                    if (SelectedDevice != null)
                    {
                        // Same capacity rule as for inputs, applied to the output list and
                        // OutputByteLength.
                        if (SelectedDevice.ListOutputs == null ||
                            SelectedDevice.ListOutputs.Count == 0 ||
                            SelectedDevice.OutputByteLength < bytelength)
                        {
                            msg = string.Format("Can't map Element to Slot {0}: ", SelectedDevice.SlotIdent);
                            msg = msg + "Not enough Output-Data";
                            base.Inform(ResultCondition.Error, msg);
                            return false;
                        }
                    }
                    // check whether the selected device does already point with this Dataset-Element
                    if (SafeIoMappingContainer.SafeElementMappings.Where(sem => sem.IoSlot == SelectedDevice.Slot && sem.IoOffset == IoOffset).FirstOrDefault() != null)
                    {
                        // An existing safe mapping on the same slot at exactly the same IoOffset
                        // blocks the new one, with an error naming the element and slot.
                        msg = string.Format("Can't map Element {0} ", ElementsList.ElementAt(DataSetElementIdx).Ident);
                        msg = msg + string.Format("because another Element is referenced to slot {0}.", SelectedDevice.Slot);
                        Inform(ResultCondition.Error, msg);
                        return false;
                    }
                    // check whether telegram conflicts with mapping of "non-safe" mapping and our data, we add here:
                    if (CheckMappedData(SelectedDevice, ElementsList, null, DeviceContainer.LBus2Config.SafeIoMappings, DeviceContainer.BusInterfaces, IoOffset))
                    {
                        // CheckMappedData runs twice with the other list passed as null: first
                        // against the safe mappings, then against the non-safe IoMappings of the
                        // device configuration; a true result from either means a conflict and
                        // posts the shared slot error message.
                        SetErrorMessageText();
                        return false;
                    }
                    // check whether mappings are already set to this slot
                    if (CheckMappedData(SelectedDevice, ElementsList, DeviceContainer.LBus2Config.IoMappings, null, DeviceContainer.BusInterfaces, IoOffset))
                    {
                        SetErrorMessageText();
                        return false;
                    }
                }
                // Source mappings get here after the capacity and single-slot checks, sink
                // mappings after the capacity, offset and cross-list checks.
                return true;
            }
            // Without a telegram container nothing can be validated, so the mapping is refused
            // without a message.
            return false;
        }
        #region Documentation
        /// <summary>
        /// is called whenever the add-Button was clicked to add something
        /// </summary>
        /// <param name="sender">the sender</param>
        #endregion
        protected void OnAddCommand(object sender)
        {
            // Validation posts its own error message; on failure the command does nothing more.
            if (IsMappingDataValid())
            {
                var targetDevice = DeviceContainer.TargetDevice;
                int countmappings = 0;
                // The total counts element mappings from both the non-safe and the safe mapping
                // lists, across every ComId of the device configuration.
                foreach (var iom in DeviceContainer.LBus2Config.IoMappings) countmappings += iom.ElementMappings.Count;
                foreach (var siom in DeviceContainer.LBus2Config.SafeIoMappings) countmappings += siom.SafeElementMappings.Count;
                // Limits come from the shared AppProperties instance: a SIL0 target uses
                // MaxCountMappingsSil0, any other target type MaxCountMappingsSil2. Example: with
                // a limit of 64 and 64 mappings already present, the add is refused.
                AppProperties appProps = Milatix.LionFramework.Infrastructure.ServiceLocator.Instance.Resolve<AppProperties>();
                if (targetDevice.Type == Milatix.LionFramework.Data.Trdp.TargetDevice.SIL0)
                {
                    if (countmappings >= appProps.MaxCountMappingsSil0)
                    {
                        Inform(ResultCondition.Error, "Can't add Mapping. Reached maximum number of Mappings ");
                        return;
                    }
                }
                else
                {
                    if (countmappings >= appProps.MaxCountMappingsSil2)
                    {
                        Inform(ResultCondition.Error, "Can't add Mapping. Reached maximum number of Mappings ");
                        return;
                    }
                }
                // The safety checksum is reset before the configuration changes, as update and
                // delete also do.
                DeviceContainer.ResetSafetyChecksum();
                SafeElementMapping sem = new SafeElementMapping();
                sem.DatasetElementIdx = (ushort)((uint)DataSetElementIdx + 1); // +1 (INDEXING IN PD-DATABASE STARTS FROM '1')
                sem.IoOffset = IoOffset;
                sem.IoSlot = SelectedDevice.Slot;
                // AddSafeElementMapping stores the mapping and selects it, which loads it into the
                // edit buffer; only afterwards are the tree flags and the bit grid refreshed from
                // the new state.
                AddSafeElementMapping(sem);
                UpdateElementMappings(Container);

                // If a device-Mapping was selected, the view changes to NEW - we want to stay at "the IO-Mapped Module" area
                // Prepare MOduleView-Area (load modulearea)
                PrepareEAModuleViewArea();

                // ApplyChanges is called on both containers after the view has been rebuilt.
                SafeIoMappingContainer.ApplyChanges();
                TelegramContainer.ApplyChanges();
            }
        }
        #region Documentation
        /// <summary>
        /// is called whenever the button for updating an element was clicked
        /// </summary>
        /// <param name="sender">the sender</param>
        #endregion
        protected void OnUpdateCommand(object sender)
        {
            // Update needs a selected mapping and passes update=true, so validation does not count
            // the mapping being replaced as a conflict.
            if (HasSelectedItem && IsMappingDataValid(true))
            {
                DeviceContainer.ResetSafetyChecksum();
                SafeElementMapping sem = new SafeElementMapping();
                sem.DatasetElementIdx = (ushort)((uint)DataSetElementIdx + 1); // +1 (INDEXING IN PD-DATABASE STARTS FROM '1')
                sem.IoSlot = SelectedDevice.Slot;
                sem.IoOffset = IoOffset;
                // A new container replaces the selected one instead of changing it in place;
                // selecting the replacement copies its values back into the edit buffer and calls
                // ApplyChanges on the buffer.
                var tempContainer = new SafeElementMappingContainer(sem);
                SafeIoMappingContainer.UpdateSafeElementMapping(SelectedElementMapping, tempContainer);
                SelectedElementMapping = tempContainer;
                UpdateElementMappings(Container);

                // If a device-Mapping was selected, the view changes to NEW - we want to stay at "the IO-Mapped Module" area
                // Prepare MOduleView-Area (load modulearea)
                PrepareEAModuleViewArea();

                // Mappings and HasMappings are re-announced because the selection now points to
                // the replacement.
                Inform(ResultCondition.Success, "Update of Safe-Element-Mapping was successful");
                OnPropertyChanged("HasMappings");
                OnPropertyChanged("Mappings");
            }
        }
        #region Documentation
        /// <summary>
        /// is called whenever the clear-button was clicked
        /// </summary>
        /// <param name="sender">the sender</param>
        #endregion
        protected void OnClearCommand(object sender)
        {
            // Clears the base class messages and info list before resetting the edit fields.
            Inform_Cleanup();
            RefreshInfoList();
            SelectedElementMapping = null;
            // Called directly because the SelectedElementMapping setter does nothing when the
            // selection is already null, yet the edit buffer must still go back to defaults; the
            // event then tells the module detail view to clear as well.
            setEditElementMapping(null);

            // inform moduledetailview
            EventAggregator.GetEvent<SelectededMappingChangedEvent>().Publish(new SelectededMappingChangedEvent
            {
                CMD = spezialCommand.clear
            });
        }
        #region Documentation
        /// <summary>
        /// is called whenever the delete button was clicked
        /// </summary>
        /// <param name="sender">the sender</param>
        #endregion
        protected void OnDeleteCommand(object sender)
        {
            // Without a selection there is nothing to remove and the command does nothing.
            if (HasSelectedItem)
            {
                DeviceContainer.ResetSafetyChecksum();
                // The mapping is removed from its container, while SelectedElementMapping keeps
                // referring to it, so the edit fields still show its values.
                SafeIoMappingContainer.RemoveSafeElementMapping(SelectedElementMapping);
                UpdateElementMappings(Container);

                // If a device-Mapping was selected, the view changes to NEW - we want to stay at "the IO-Mapped Module" area
                // Prepare MOduleView-Area (load modulearea)
                PrepareEAModuleViewArea();

                // ApplyChanges and notifications follow the same order as in OnAddCommand; the
                // module detail view is then told through the event that a delete happened.
                SafeIoMappingContainer.ApplyChanges();
                TelegramContainer.ApplyChanges();
                OnPropertyChanged("HasMappings");
                OnPropertyChanged("Mappings");

                // inform moduledetailview
                EventAggregator.GetEvent<SelectededMappingChangedEvent>().Publish(new SelectededMappingChangedEvent
                {
                    CMD = spezialCommand.delete
                });
            }
        }
        /// <summary>
        /// Devices of the configuration, refilled by RecreateSlotList; its first entry is the
        /// default slot for a new mapping when no device is selected.
        /// </summary>
        public ObservableCollection<LBus2DeviceContainer> SlotList { get; private set; }
        #region Documentation
        /// <summary>
        /// gets the element-list for current dataset
        /// </summary>
        #endregion
        public ObservableCollection<ElementContainer> ElementsList { get; private set; }
        #region Documentation
        /// <summary>
        /// gets the mappings
        /// </summary>
        #endregion
        public List<SafeElementMappingContainer> Mappings
        {
            get
            {
                // Empty when no safe mapping container exists for the ComId or nothing is
                // selected; otherwise every safe mapping sharing the selected element index, which
                // can list one element on several slots or offsets.
                if (SafeIoMappingContainer == null || !HasSelectedItem)
                {
                    return new List<SafeElementMappingContainer>();
                }
                return SafeIoMappingContainer.SafeElementMappings.Where(siom => siom.DatasetElementIdx == SelectedElementMapping.DatasetElementIdx).ToList();
            }
        }
        #region Documentation
        /// <summary>
        /// gets a header-ident including add/update
        /// </summary>
        #endregion
        public string HeaderIdent
        {
            get
            {
                // Switches between new and selected mode; the SelectedElementMapping setter raises
                // a change for this property.
                if (!this.HasSelectedItem) return "New Safe-IO-Mapping";
                return "Selected Safe-IO-Mapping";
            }
        }
        #region Documentation
        /// <summary>
        /// gets ident for whole object (used by tabs)
        /// </summary>
        #endregion
        public override string Ident
        {
            // Dereferences TelegramContainer, so it is only usable once the telegram is set.
            get { return string.Format("Safe-IO-Mappings for Com-Id {0}", TelegramContainer.ComId); }
        }
        #region Documentation
        /// <summary>
        /// gets an ident for currently selected IO-Device
        /// </summary>
        #endregion
        public string DeviceIdent
        {
            get
            {
                if (this.SelectedDevice == null) return string.Empty;
                // The kind label comes from the device flags: input only, else output only, else
                // both.
                return string.Format("I/O-Module: {0} ({1})",
                    this.SelectedDevice.Name,
                    this.SelectedDevice.IsInputOnly ? "Input" : this.SelectedDevice.IsOutputOnly ? "Output" : "Input/Output"
                    );
            }
        }
        #region Documentation
        /// <summary>
        /// finds treeElementContainer in tree
        /// </summary>
        /// <param name="idx">element-idx to find</param>
        /// <param name="container">(sub)containter to search</param>
        /// <returns>instance of container if found, null else</returns>
        #endregion
        private TreeElementContainer findTreeElementContainerByIdx(UInt16 idx, TreeElementContainer container)
        {
            // Depth-first search in pre-order: a node is checked before its Children and the first
            // match wins; ArrayElements are not walked. Returns null for a null container or when
            // no node has the index.
            if (container != null)
            {
                // check it self
                if (container.ElementIdx == idx)
                    return container;

                foreach (TreeElementContainer child in container.Children)
                {
                    TreeElementContainer temp = findTreeElementContainerByIdx(idx, child);
                    if (temp != null)
                        return temp;
                }

            }
            return null;
        }
        #region Documentation
        /// <summary>
        /// gets and sets the current Element-Idx from current dataset
        /// </summary>
        #endregion
        public UInt16 DataSetElementIdx
        {
            // Reads from the edit buffer, which the constructor creates before anything can bind.
            get { return _editSafeElementMapping.DatasetElementIdx; }
            set
            {
                #region Module area
                // unmark area
                if (_editSafeElementMapping != null)
                {
                    // Before the index changes, the old element's bit range is unmarked; the Count
                    // check keeps the ElementsList access in range.
                    if (ElementsList.Count > 0)
                    {
                        if (ElementsList.Count > _editSafeElementMapping.DatasetElementIdx)
                        {
                            TdbDataType DType = ElementsList[_editSafeElementMapping.DatasetElementIdx].Type;
                            EAModArea_MarkEARange(_editSafeElementMapping.IoOffset, DType, false);
                        }
                    }
                }
                #endregion

                #region
                // remove tree-selectiom
                if (_editSafeElementMapping != null && _editSafeElementMapping.DatasetElementIdx < UInt16.MaxValue - 1)
                {
                    // dataset-element is now shown by idx + 1
                    UInt16 temp_olditem_ui = System.Convert.ToUInt16(_editSafeElementMapping.DatasetElementIdx + 1);
                    // Tree nodes carry element numbers that start at 1, so list index 0 is node 1;
                    // the MaxValue guard keeps the +1 within UInt16 so Convert.ToUInt16 cannot
                    // overflow.
                    TreeElementContainer old_selected = findTreeElementContainerByIdx(temp_olditem_ui, Container);
                    if (old_selected != null)
                        old_selected.IsSelected = false;
                }
                // From here on the tree lookup and the marking below use the new index.
                _editSafeElementMapping.DatasetElementIdx = System.Convert.ToUInt16(value);
                // add tree-selection
                if (_editSafeElementMapping != null)
                {
                    // dataset-element is now shown by idx + 1
                    UInt16 newselected_element_uiint = System.Convert.ToUInt16(_editSafeElementMapping.DatasetElementIdx + 1);
                    // The new element's tree node is selected, again found by index plus one.
                    TreeElementContainer new_selected = findTreeElementContainerByIdx(newselected_element_uiint, Container);
                    if (new_selected != null)
                        new_selected.IsSelected = true;
                }
                #endregion

                #region Module area
                if (_editSafeElementMapping != null)
                {
                    if (ElementsList.Count > 0)
                    {
                        if (ElementsList.Count > _editSafeElementMapping.DatasetElementIdx)
                        {
                            // The new element's range is marked at the unchanged IoOffset;
                            // unmarking first and marking last leaves one range highlighted.
                            TdbDataType DType = ElementsList[_editSafeElementMapping.DatasetElementIdx].Type;
                            EAModArea_MarkEARange(_editSafeElementMapping.IoOffset, DType, true);
                        }
                    }
                }
                #endregion

                // AnnounceModification refreshes the properties that read the buffer's IsDirty
                // flag.
                OnPropertyChanged("DataSetElementIdx");
                AnnounceModification();
            }
        }
        #region Documentation
        /// <summary>
        /// gets or sets the IoOffset of current SafeElementMapping
        /// </summary>
        #endregion
        public UInt16 IoOffset
        {
            get { return _editSafeElementMapping.IoOffset; }
            set
            {
                // Only a real change moves the highlight and announces a modification; the
                // IoOffset change notification is raised in both cases.
                if (value != _editSafeElementMapping.IoOffset)
                {
                    #region Module area
                    // unmark area
                    if (_editSafeElementMapping != null)
                    {
                        if (ElementsList.Count > _editSafeElementMapping.DatasetElementIdx)
                        {
                            // Like the element setter, this checks that DatasetElementIdx is
                            // below Count before indexing ElementsList.
                            TdbDataType DType = ElementsList[_editSafeElementMapping.DatasetElementIdx].Type;
                            EAModArea_MarkEARange(_editSafeElementMapping.IoOffset, DType, false);
                        }
                    }
                    #endregion

                    // The range moves with the offset, unmarked at the old one above and marked at
                    // the new one below with the same element type. Example: going from 8 to 16
                    // with a 16-bit type unmarks bits 8 to 23 and marks 16 to 31.
                    _editSafeElementMapping.IoOffset = value;
                    #region Module area
                    if (_editSafeElementMapping != null)
                    {
                        if (ElementsList.Count > _editSafeElementMapping.DatasetElementIdx)
                        {
                            TdbDataType DType = ElementsList[_editSafeElementMapping.DatasetElementIdx].Type;
                            EAModArea_MarkEARange(_editSafeElementMapping.IoOffset, DType, true);
                        }
                    }
                    #endregion
                    AnnounceModification();
                }
                OnPropertyChanged("IoOffset");
            }
        }
        #region Documentation
        /// <summary>
        /// Read-only view of _isSafe, which stays true.
        /// </summary>
        public bool IsSafe { get { return _isSafe; } }
        #endregion
        #region Documentation
        /// <summary>
        /// gets a color-brush that illustrates wether the current SafeElementMapping has been modified
        /// </summary>
        #endregion
        public Brush IsModifiedBrush
        {
            get
            {
                // A clean buffer shows white, a modified one the configured IsModified colour.
                if (!_editSafeElementMapping.IsDirty)
                {
                    return System.Windows.Media.Brushes.White;
                }
                return TrdpColors.GetBrush(TrdpColorKey.IsModified);
            }
        }
        #region Documentation
        /// <summary>
        /// gets wether an element-mapping has been selected for editing
        /// </summary>
        #endregion
        public bool HasSelectedItem { get { return SelectedElementMapping != null; } }
        #region Documentation
        /// <summary>
        /// gets wether the current IoMappings were edited
        /// </summary>
        #endregion
        public bool IsEditModified
        {
            get { return _editSafeElementMapping.IsDirty; }
        }
        #region Documentation
        /// <summary>
        /// gets wether update is enabled
        /// </summary>
        #endregion
        public bool IsUpdateEnabled
        {
            // Update is offered only for a selected mapping whose edit copy reports IsDirty.
            get { return SelectedElementMapping != null && IsEditModified; }
        }
        #region Documentation
        /// <summary>
        /// gets or sets the device container
        /// </summary>
        #endregion
        public DeviceContainer DeviceContainer
        {
            get { return _deviceContainer; }
            set
            {
                // A new device container rebuilds the element list, because the tree is built from
                // the device's entity and datasets.
                if (value != _deviceContainer)
                {
                    _deviceContainer = value;
                    RecreateElementList();
                    OnPropertyChanged("DeviceContainer");
                }
            }
        }
        #region Documentation
        /// <summary>
        /// gets or sets the telegram container
        /// </summary>
        #endregion
        public TelegramContainer TelegramContainer
        {
            get { return _telegramContainer; }
            set
            {
                // A new telegram rebuilds nothing here; SafeIoMappingContainer and the grid read
                // the new ComId and direction on their next use.
                if (value != _telegramContainer)
                {
                    _telegramContainer = value;
                    OnPropertyChanged("TelegramContainer");
                }
            }
        }
        #region Documentation
        /// <summary>
        /// gets or sets current dataset container
        /// </summary>
        #endregion
        public DataSetContainer DataSetContainer
        {
            get { return _datasetContainer; }
            set
            {
                if (value != _datasetContainer)
                {
                    // A new dataset rebuilds the tree and the flat element list.
                    _datasetContainer = value;
                    RecreateElementList();
                    OnPropertyChanged("DataSetContainer");
                }
            }
        }
        #region Documentation
        /// <summary>
        /// gets the indicator if io-mapping has sources
        /// </summary>
        #endregion
        public bool HasSources { get { return TelegramContainer.Sources.Count > 0; } }
        #region Documentation
        /// <summary>
        /// gets the indicatoir if io-mapping has destinations
        /// </summary>
        #endregion
        public bool HasDestinations { get { return TelegramContainer.Destinations.Count > 0; } }
        #region Documentation
        /// <summary>
        /// gets the SafeIoMappingContainer for current comId
        /// </summary>
        #endregion
        public SafeIoMappingContainer SafeIoMappingContainer
        {
            get
            {
                // Looked up on each access by the telegram's ComId, so it follows the current
                // telegram; it is null when the configuration holds no safe mapping for that
                // ComId, and it needs DeviceContainer set.
                return DeviceContainer.LBus2Config.SafeIoMappings.FirstOrDefault(iom => iom.ComId == TelegramContainer.ComId);
            }
        }
        #region Documentation
        /// <summary>
        /// gets or sets the currently selected SafeElementMapping
        /// </summary>
        #endregion
        public SafeElementMappingContainer SelectedElementMapping
        {
            get { return _selectedElementMapping; }
            set
            {
                // Only a different instance is copied into the edit buffer; assigning the same one
                // again leaves pending edits untouched.
                if (value != _selectedElementMapping)
                {
                    _selectedElementMapping = value;
                    setEditElementMapping(_selectedElementMapping);
                    OnPropertyChanged("SelectedElementMapping");
                    OnPropertyChanged("HasSelectedItem");
                    OnPropertyChanged("HeaderIdent");
                }
            }
        }
        #region Documentation
        /// <summary>
        /// gets a menu-entry name for this object
        /// </summary>
        #endregion
        public override string MenuEntryName
        {
            get { return "Safe IO-Mapping"; }
        }
        #region Documentation
        /// <summary>
        /// gets the currently selected device
        /// </summary>
        #endregion
        public LBus2DeviceContainer SelectedDevice
        {
            get
            {
                // The device is not stored: it is found by the slot number in the edit buffer, and
                // is null without a device container or when no device has that slot.
                if (DeviceContainer == null) return null;
                return DeviceContainer.LBus2Config.LBus2Devices.FirstOrDefault(d => d.Slot == _editSafeElementMapping.IoSlot);
            }
            set
            {
                // check whether something has attached
                if(DeviceContainer == null)
                {
                    return;
                }
                // check whether the selection changed
                if (value == DeviceContainer.LBus2Config.LBus2Devices.FirstOrDefault(d => d.Slot == _editSafeElementMapping.IoSlot))
                {
                    // Choosing the device already in use returns here, so the grid is not redrawn.
                    return;
                }

                #region Module area
                // unmark area
                if (_editSafeElementMapping != null)
                {
                    if (ElementsList.Count > 0)
                    {
                        if (ElementsList.Count > _editSafeElementMapping.DatasetElementIdx)
                        {
                            var element_type = ElementsList[_editSafeElementMapping.DatasetElementIdx].Type;
                            EAModArea_MarkEARange(_editSafeElementMapping.IoOffset, element_type, false);
                        }
                    }
                }
                #endregion
                // A null selection stores slot 0, which the getter resolves only if some device
                // uses slot 0.
                _editSafeElementMapping.IoSlot = value != null ? value.Slot : (byte)0;
                #region Module area
                if (_editSafeElementMapping != null)
                {
                    if (ElementsList.Count > 0)
                    {
                        if (ElementsList.Count > _editSafeElementMapping.DatasetElementIdx)
                        {
                            var element_type = ElementsList[_editSafeElementMapping.DatasetElementIdx].Type;
                            EAModArea_MarkEARange(_editSafeElementMapping.IoOffset, element_type, true);
                        }
                    }
                }
                #endregion
                // The grid is redrawn for the new slot, since each device has its own inputs and
                // outputs; the redraw marks the current range again on the new items.
                PrepareEAModuleViewArea();
                OnPropertyChanged("SelectedDevice");
                OnPropertyChanged("IsUpdateEnabled");
                OnPropertyChanged("DeviceIdent");
            }
        }
        #region Documentation
        /// <summary>
        /// gets the indicator wether SlotList contains items
        /// </summary>
        #endregion
        public bool HasSlots { get { return SlotList.Count > 0; } }
        #region Documentation
        /// <summary>
        /// gets the indicator wether the elementlist of the dataset of this mapping contains items
        /// </summary>
        #endregion
        public bool HasElementList { get { return ElementsList.Count > 0; } }
        #region Documentation
        /// <summary>
        /// gets the indicator wether ADD command is possible or not
        /// </summary>
        #endregion
        public bool IsAddEnabled { get { return HasElementList && HasSlots; } }
        #region Documentation
        /// <summary>
        /// gets the indicator wether this tab has SafeElementMappings
        /// </summary>
        #endregion
        public bool HasMappings
        {
            // Mappings are reported only for a selection on a sink telegram; for source telegrams
            // this is false even when mappings exist.
            get { return HasSelectedItem && Mappings.Count > 0 && TelegramContainer.Direction == Directions.Sink; }
        }
        #region Documentation
        /// <summary>
        /// adds given SafeElementMapping to container
        /// </summary>
        /// <param name="elementMapping">element-mapping to add</param>
        #endregion
        public void AddSafeElementMapping(SafeElementMapping elementMapping)
        {
            // The mapping is wrapped, stored, passed to ApplyChanges and then selected, which
            // loads it into the edit buffer. The success message shows the stored index, which
            // OnAddCommand has already raised by one.
            var temp = new SafeElementMappingContainer(elementMapping);
            SafeIoMappingContainer.AddSafeElementMapping(temp);
            SafeIoMappingContainer.ApplyChanges();
            SelectedElementMapping = temp;
            string msg = string.Format("IO-Mapping for DataSet-Element {0} ", elementMapping.DatasetElementIdx);
            msg += "added successfully";
            Inform(ResultCondition.Success, msg);
            OnPropertyChanged("HasMappings");
            OnPropertyChanged("Mappings");
        }
        #region Documentation
        /// <summary>
        /// sets current SafeElementMapping for editing (creates already a copy)
        /// </summary>
        /// <param name="elementMapping">element-mapping to edit</param>
        #endregion
        private void setEditElementMapping(SafeElementMappingContainer elementMapping)
        {
            // The buffer is created only on the first call; later calls reuse the same object and
            // overwrite its fields.
            if (_editSafeElementMapping == null)
            {
                _editSafeElementMapping = new SafeElementMappingContainer(new SafeElementMapping());
            }
            if (elementMapping == null)
            {
                // With no mapping given, defaults are built: the first element's position in
                // ElementsList, which is 0, or 0 for an empty list; the slot of the current
                // device, else the first listed slot, else 1.
                elementMapping = new SafeElementMappingContainer(new SafeElementMapping());
                elementMapping.DatasetElementIdx = HasElementList ? Convert.ToUInt16(ElementsList.IndexOf(ElementsList.First())) : (UInt16)0;
                elementMapping.IoSlot = SelectedDevice != null ? SelectedDevice.Slot : HasSlots ? SlotList.First().Slot : (byte)1;
            }
            // Values go through the property setters so each moves the highlight and tree
            // selection; the index is set before the device because the device setter marks the
            // range of the indexed element, and the device setter redraws the grid.
            DataSetElementIdx = elementMapping.DatasetElementIdx;
            SelectedDevice = DeviceContainer != null ? DeviceContainer.LBus2Config.LBus2Devices.FirstOrDefault(d => d.Slot == elementMapping.IoSlot) : null;
            IoOffset = elementMapping.IoOffset;
            // ApplyChanges is called on the buffer once all three values are copied, then the
            // dirty-dependent properties are refreshed.
            _editSafeElementMapping.ApplyChanges();
            AnnounceModification();
        }
        #region Documentation
        /// <summary>
        /// annouces wether SafeElementMapping was modified
        /// </summary>
        #endregion
        private void AnnounceModification()
        {
            // All three properties read the buffer's IsDirty flag or the selection, so they are
            // announced together.
            OnPropertyChanged("IsEditModified");
            OnPropertyChanged("IsUpdateEnabled");
            OnPropertyChanged("IsModifiedBrush");
        }
        #region Documentation
        /// <summary>
        /// recreates the element view
        /// updated both ElementTreeView and ElementsList
        /// </summary>
        #endregion
        private void RecreateElementList()
        {
            // Nothing happens until both a dataset and a device container are set; arrayindex
            // starts at 1 and is passed by reference into the tree constructor.
            UInt32 arrayindex = 1;
            if (DataSetContainer != null && _deviceContainer != null)
            {
                Container = new TreeElementContainer(DataSetContainer.Entity, DeviceContainer.Entity, DeviceContainer, ref arrayindex, true);
                OnPropertyChanged("Container");
                // The list is cleared and refilled in place in the depth-first order of
                // GetElements, and a position in it is what DataSetElementIdx holds.
                ElementsList.Clear();
                int arridx = 1;
                ElementsList.AddRange(GetElements(Container, ref arridx));
                OnPropertyChanged("DataSetElementIdx");
                OnPropertyChanged("ElementsList");
                OnPropertyChanged("HasElementList");
                OnPropertyChanged("IsAddEnabled");
                OnPropertyChanged("IsUpdateEnabled");
            }
        }
        #region Documentation
        /// <summary>
        /// gets the candidates for an dataset idx(s)
        /// </summary>
        /// <param name="dataset">given dataset to extract idx from</param>
        /// <returns>list of displayed indicies</returns>
        #endregion
        [Obsolete("Replaced by GetElements")]
        private List<ElementContainer> GetDatatypesFromDataset(DataSetContainer dataset)
        {
            // Flattens a dataset by recursion: element types above MAX_TYPE_ID are taken as ids of
            // other datasets, whose elements are inserted in place; a referenced dataset that is
            // not found adds nothing because the null check returns an empty list.
            List<ElementContainer> datatypes = new List<ElementContainer>();
            if (dataset != null)
            {
                foreach (var elem in dataset.Elements)
                {
                    // element refering to another dataset?
                    if (elem.Type.TypeID > TdbDataTypeCollection.MAX_TYPE_ID)
                    {
                        uint datasetid = elem.Type.TypeID;
                        DataSetContainer refDataset = DeviceContainer.DataSets.FirstOrDefault(ds => ds.Id == datasetid);
                        datatypes.AddRange(GetDatatypesFromDataset(refDataset));
                    }
                    // found an real element?
                    else
                    {
                        datatypes.Add(elem);
                    }
                }
            }
            return datatypes;
        }

        /// <summary>
        /// Flattens a tree into its leaf elements in depth-first order, tagging each leaf with its
        /// tree ElementIdx and the current array position.
        /// </summary>
        private List<ElementContainer> GetElements(TreeElementContainer element, ref int arrayIndex)
        {
            List<ElementContainer> elements = new List<ElementContainer>();
            // A dataset node starts its children with array index 0, so plain elements get
            // Arrayindex 0.
            if (element.IsDataset)
            {
                // set starting array-index
                arrayIndex = 0;
                foreach (var ch in element.Children)
                {
                    elements.AddRange(GetElements(ch, ref arrayIndex));
                }
            }
            else if (element.IsArray)
            {
                // Array elements are numbered from 1: an array of three leaves gives Arrayindex 1,
                // 2 and 3, after which the index goes back to 0 for following siblings.
                arrayIndex = 1;
                foreach (var ae in element.ArrayElements)
                {
                    elements.AddRange(GetElements(ae, ref arrayIndex));
                    arrayIndex += 1;
                }
                // reset starting array-index
                arrayIndex = 0;

            }
            else if (element.IsElement)
            {
                // Each leaf becomes a new ElementContainer carrying the tree's ElementIdx and the
                // array position in effect.
                elements.Add(new ElementContainer(element.Element) { Idx = element.ElementIdx, Arrayindex = arrayIndex });
            }
            return elements;
        }

        #region Documentation
        /// <summary>
        /// recreates the slot-view
        /// </summary>
        #endregion
        private void RecreateSlotList()
        {
            // The list is refilled in place from the configuration's devices; DeviceContainer must
            // be set.
            SlotList.Clear();
            SlotList.AddRange(DeviceContainer.LBus2Config.LBus2Devices);
            OnPropertyChanged("SelectedDevice");
            OnPropertyChanged("SlotList");
            OnPropertyChanged("HasSlots");
            OnPropertyChanged("IsAddEnabled");
            OnPropertyChanged("IsUpdateEnabled");
        }
        #region Documentation
        /// <summary>
        /// generates error-message for double-mapped IO-Device
        /// </summary>
        #endregion
        private void SetErrorMessageText()
        {
            // Shared wording for both CheckMappedData conflicts; it dereferences SelectedDevice
            // and indexes ElementsList by DataSetElementIdx.
            string msg = string.Format("Can't map Element {0} ", ElementsList.ElementAt(DataSetElementIdx).Ident);
            msg = msg + string.Format("because another Element is referenced to slot {0}.", SelectedDevice.Slot);
            Inform(ResultCondition.Error, msg);
        }
        #region Documentation
        /// <summary>
        /// gets a list of legend descriptions
        /// </summary>
        #endregion
        public LegendDescriptionContainer[] EADataItem_LegendList
        {
            get
            {
                // Each pair shows the full colour and then its variant with true as second
                // argument, which EAModArea_CreateDPItem uses for bits no mapping references.
                var temp = new List<LegendDescriptionContainer>() { new LegendDescriptionContainer(" / ", TrdpColors.GetBrush(TrdpColorKey.ValueAnalogue)) };
                Brush bg = TrdpColors.GetBrush(TrdpColorKey.ValueAnalogue, true);
                temp.Add(new LegendDescriptionContainer("used / unused analogue value", bg));
                temp.Add(new LegendDescriptionContainer(" / ", TrdpColors.GetBrush(TrdpColorKey.ValueDigital)));
                bg = TrdpColors.GetBrush(TrdpColorKey.ValueDigital, true);
                temp.Add(new LegendDescriptionContainer("used / unused digital value", bg));
                temp.Add(new LegendDescriptionContainer(" / ", TrdpColors.GetBrush(TrdpColorKey.ValueDiag)));
                bg = TrdpColors.GetBrush(TrdpColorKey.ValueDiag, true);
                temp.Add(new LegendDescriptionContainer("used / unused diagnose value", bg));
                return temp.ToArray();
            }
        }
        public LegendDescriptionContainer[] DatasetItem_LegendList
        {
            get
            {
                // A single legend entry with the dataset colour.
                var temp = new List<LegendDescriptionContainer>() {
                    new LegendDescriptionContainer("DataSet-Element", TrdpColors.GetBrush(TrdpColorKey.Dataset))
                };
                return temp.ToArray();
            }
        }

        /// <summary>
        /// The setters raise change notifications; PrepareEAModuleViewArea assigns fresh
        /// collections through them on each rebuild.
        /// </summary>
        public ObservableCollection<DataPieceItem> EAModBitLine { get { return _EAModBitLine; } set { _EAModBitLine = value; OnPropertyChanged("EAModBitLine"); } }
        public ObservableCollection<DataPieceItemLine> EAModBitLines { get { return _EAModBitLines; } set { _EAModBitLines = value; OnPropertyChanged("EAModBitLines"); } }

        /// <summary>
        /// Read-only views whose backing collections are replaced on each rebuild.
        /// </summary>
        public ObservableCollection<DataPieceItem> EABitView_RowHeader { get { return _EABitView_RowHeader; } }
        public ObservableCollection<DataPieceItem> EABitView_ColHeader { get { return _EABitView_ColHeader; } }

        #region Documentation
        /// <summary>
        /// prepares the module-view area ("representation of controller")
        /// </summary>
        #endregion
        private void PrepareEAModuleViewArea()
        {
            // re-render sources/destinations
            OnPropertyChanged("HasSources");
            OnPropertyChanged("HasDestinations");

            // A fresh cache per rebuild keeps element lists from an earlier render out of this
            // one.
            ElementContainterCache = new Dictionary<DataSetContainer, List<ElementContainer>>();

            // prepare Telegram-View:
            // Device (used for scanning checking source-type)
            LBus2DeviceContainer Device = SelectedDevice;

            // Column header (x-axis)
            _EABitView_ColHeader = new ObservableCollection<DataPieceItem>();
            // Thirty-two column headers, 0 to 31, one per bit position in a grid line.
            for (int i = 0; i < 32; i++)
            {
                _EABitView_ColHeader.Add(
                    new DataPieceItem(i)
                    {
                        Text = i.ToString(),
                        Foreground = TrdpColors.GetBrush(TrdpColorKey.GridHeaderForeground),
                        Background = TrdpColors.GetBrush(TrdpColorKey.GridHeaderBackground)
                    }
                );
            }

            // Row header (y-axis)
            _EABitView_RowHeader = new ObservableCollection<DataPieceItem>();
            // The row header list begins with one item of id 0 before the per-line headers.
            _EABitView_RowHeader.Add(new DataPieceItem(0));

            // data
            EAModBitLine = new ObservableCollection<DataPieceItem>();
            // New collections are assigned even when nothing is drawn, so an empty grid replaces
            // the previous one.
            EAModBitLines = new ObservableCollection<DataPieceItemLine>();

            // abort if no device selected
            if (Device == null || TelegramContainer == null)
            {
                return;
            }

            // source telegrams use the inputs, sink telegrams the outputs of the device
            int byteLength;
            LBus2DeviceDataItem[] dataItems;
            if (TelegramContainer.Direction == Directions.Source)
            {
                byteLength = Device.InputByteLength;
                dataItems = Device.ListInputs.ToArray();
            }
            else
            {
                byteLength = Device.OutputByteLength;
                dataItems = Device.ListOutputs.ToArray();
            }

            // byteoffset counts bits: it grows by one per inner iteration and becomes each item's
            // id, so it equals the item's index in EAModBitLine.
            int byteoffset = 0;
            int i_colheader = 0;
            Brush PBG_RowHeader = TrdpColors.GetBrush(TrdpColorKey.GridHeaderForeground);
            Brush PFG_RowHeader = TrdpColors.GetBrush(TrdpColorKey.GridHeaderBackground);
            DataPieceItemLine current_EAModTelegram_DataLine = null;

            // BYTE
            for (int bytepos = 0; bytepos < byteLength; bytepos++)
            {
                // BYTE / EAModule_Row Header
                if (byteoffset % 32 == 0)
                {
                    // A new line and row header start every 32 bits, that is every 4 bytes, with
                    // the starting bit offset as hex text. Example: 6 bytes give 48 bits, lines at
                    // 0x0 and 0x20, the second holding 16 items.
                    i_colheader = byteoffset % 32;
                    current_EAModTelegram_DataLine = new DataPieceItemLine();
                    EAModBitLines.Add(current_EAModTelegram_DataLine);

                    _EABitView_RowHeader.Add(new DataPieceItem(i_colheader)
                    {
                        Text = "0x" + byteoffset.ToString("x"),
                        Foreground = PBG_RowHeader,
                        Background = PFG_RowHeader
                    });
                }

                // BITWISE
                for (int bitpos = 0; bitpos < 8; bitpos++)
                {
                    DataPieceItem dp = null;
                    // Every data item whose range contains this bit is collected; where several
                    // overlap, the first in the list decides the item's look.
                    List<LBus2DeviceDataItem> temp_datapoints = dataItems.Where(x => x.IsInBitRange((ushort)byteoffset)).ToList();
                    if (temp_datapoints.Count > 0)
                    {
                        // Take first if multiple owning
                        dp = EAModArea_CreateDPItem(byteoffset, temp_datapoints[0]);
                    }
                    if (dp == null)
                    {
                        // Bits owned by no data item get a plain item so every line stays
                        // complete.
                        dp = new DataPieceItem(byteoffset);
                    }
                    EAModBitLine.Add(dp);
                    current_EAModTelegram_DataLine.DataLine.Add(dp);
                    byteoffset++;
                }
            }
            // re-mark EA-Range (we did re-render EA-Mod-Area?
            if (HasElementList && (ElementsList.Count > _editSafeElementMapping.DatasetElementIdx))
            {
                // The new items start unmarked, so the edited element's range is marked again.
                TdbDataType DType = ElementsList[_editSafeElementMapping.DatasetElementIdx].Type;
                EAModArea_MarkEARange(_editSafeElementMapping.IoOffset, DType, true);
            }

            OnPropertyChanged("EAModBitLine");
            OnPropertyChanged("EAModBitLines");
            OnPropertyChanged("EABitView_RowHeader");
            OnPropertyChanged("EABitView_ColHeader");
            OnPropertyChanged("_EAModBitLine");
            OnPropertyChanged("_EAModBitLines");
            OnPropertyChanged("_EABitView_RowHeader");
            OnPropertyChanged("_EABitView_ColHeader");
        }

        #region Documentation
        /// <summary>
        /// is called then module-area bit was double-clicked
        /// </summary>
        /// <param name="id">offset that sender provide</param>
        #endregion
        private void EAModuleArea_MouseDblClick(int id)
        {
            // Double-clicking a bit moves the edited mapping there; the IoOffset setter shifts the
            // highlight.
            IoOffset = (UInt16)id;
        }
        #region Documentation
        /// <summary>
        /// is called then module-area element was clicked
        /// checks if there is an element to edit
        /// </summary>
        /// <param name="id">offset that provided by sender</param>
        #endregion
        private void EAModuleArea_MouseClickCB(int id)
        {
            // Only safe mappings of the current ComId on the selected slot whose bit range
            // contains the clicked offset count, and only when the telegram's dataset exists.
            bool bElementCanBeEdit = false;
            // check if its an item configured by this dataset
            DataSetContainer refDataSet =
              DeviceContainer.DataSets.FirstOrDefault(d => d.Id == TelegramContainer.DataSetId);
            if (refDataSet != null)
            {
                foreach (var siomc in SafeIoMappingContainer.SafeElementMappings)
                {
                    ElementContainer dse = ElementsList[siomc.DatasetElementIdx];
                    int dseio_st = siomc.IoOffset;
                    // The range length comes from getDataTypeLength by type name. Example: a
                    // mapping at offset 8 of type INT16 covers 8 to 23, so a click on 20 matches
                    // when the slot agrees.
                    int dseio_end = dseio_st + getDataTypeLength(dse.Type.Name);
                    if (id >= dseio_st && id < dseio_end)
                    {
                        if (SelectedDevice.Slot == siomc.IoSlot)
                        {
                            bElementCanBeEdit = true;
                            break;
                        }
                    }
                }
            }
            // Only a matching click publishes the event, carrying offset, slot and ComId.
            if (bElementCanBeEdit)
            {
                // Use event-dispatching to ioMappingMasterView
                EventAggregator.GetEvent<SelectededMappingChangedEvent>().Publish(new SelectededMappingChangedEvent
                {
                    Offset = id,
                    Slot = SelectedDevice.Slot,
                    ComID = TelegramContainer.ComId
                });
            }
        }
        /// <summary>
        /// Returns a bit width for a type name; unknown names give 0, so such a mapping covers no
        /// bit in the click test.
        /// </summary>
        public int getDataTypeLength(string type)
        {
            switch(type)
            {
                case "BITSET8":
                    return 8;
                case "BOOL8":
                    // BOOL8 counts as 1 bit and ANTIVALENT8 as 2 in this table.
                    return 1;
                case "ANTIVALENT8":
                    return 2;
                case "CHAR8":
                    return 8;
                case "UTF16":
                    return 16;
                case "INT8":
                    return 8;
                case "INT16":
                    return 16;
                case "INT32":
                    return 32;
                case "INT64":
                    return 64;
                case "UINT8":
                    return 8;
                case "UINT16":
                    return 16;
                case "UINT32":
                    return 32;
                case "UINT64":
                    return 64;
                case "REAL32":
                    return 32;
                case "REAL64":
                    return 64;
                case "TIMEDATE32":
                    return 32;
                case "TIMEDATE48":
                    return 48;
                case "TIMEDATE64":
                    return 64;
                default:
                    return 0;
            }
        }

        #region Documentation
        /// <summary>
        /// marks ea-module-view area by modificating item-state
        /// you can mark / unmark an item here (eg. bSelected true/false)
        /// </summary>
        /// <param name="start_idx">the absolute bit-offset that tells where the marking should start</param>
        /// <param name="DType">type information for this area</param>
        /// <param name="bSelected">marking here - highlight yes/no</param>
        #endregion
        private void EAModArea_MarkEARange(int start_idx, TdbDataType DType, bool bSelected)
        {
            // Nothing can be marked before the first grid has been built.
            if (EAModBitLine == null)
            {
                return;
            }

            // Zero from the helper means a type it has no width for; the ident is then parsed as a
            // dataset id and that dataset's length is used.
            UInt32 bit_range = DataSetHelper.GetBitLengthFromType(DType.Ident);
            // get bit-range for custom types ..
            if (bit_range == 0)
            {
                UInt32 temp_ds_id = 0;
                UInt32.TryParse(DType.Ident, out temp_ds_id);
                bit_range = DataSetHelper.GetDataSetLength(DeviceContainer.DataSets.FirstOrDefault(ds => ds.Id == temp_ds_id).Entity, DeviceContainer.Entity, false);
            }

            // mark items that are meant by idx..
            for (int i = start_idx; i < start_idx + bit_range; i++ )
            {
                // The loop stops at the end of the grid. Example: start 30, a 16-bit type and 40
                // items mark bits 30 to 39 only.
                if (i >= _EAModBitLine.Count)
                {
                    break;
                }
                _EAModBitLine[i].IsSelected = bSelected;
            }
        }

        #region Documentation
        /// <summary>
        /// create an ea-dataitem for a given iodataitem
        /// </summary>
        /// <param name="bitpos">absolute bit-offset that starting the io-item</param>
        /// <param name="item">reference io-item</param>
        /// <returns>a view-model with visual-related data-information</returns>
        #endregion
        private DataPieceItem EAModArea_CreateDPItem(int bitpos, LBus2DeviceDataItem item)
        {
            // "Items-with-data"
            TrdpColorKey DataItem_BGColor = TrdpColorKey.Unused;
            // The item type picks the label and colour key; unused outputs and unlisted types get
            // X and the Unused colour.
            string DataItem_SType = "";
            switch (item.ItemType)
            {
                case LBus2DeviceItemType.InputDiag:
                    DataItem_SType = "dI";
                    DataItem_BGColor = TrdpColorKey.ValueDiag;
                    break;
                case LBus2DeviceItemType.OutputDiag:
                    DataItem_SType = "dO";
                    DataItem_BGColor = TrdpColorKey.ValueDiag;
                    break;
                case LBus2DeviceItemType.OutputAnalogue:
                case LBus2DeviceItemType.InputAnalogue:
                    DataItem_BGColor = TrdpColorKey.ValueAnalogue;
                    DataItem_SType = "A" + (item.IsInput ? "I" : "O");
                    break;
                case LBus2DeviceItemType.OutputDigital:
                case LBus2DeviceItemType.InputDigital:
                    DataItem_BGColor = TrdpColorKey.ValueDigital;
                    DataItem_SType = "D" + (item.IsInput ? "I" : "O");
                    break;
                case LBus2DeviceItemType.OutputUnused:
                default:
                    DataItem_SType = "X";
                    break;
            }

            // check for multi-referenced element-mapping (sil2) and mark current element or copy it (sil0)
            List<ElementMappingContainer> non_sil_reflist = new List<ElementMappingContainer>();
            // Collects non-safe mappings on the selected slot that cover this bit, from each
            // IoMappings entry whose telegram on the first bus interface has a known dataset.
            foreach (var iomc in DeviceContainer.LBus2Config.IoMappings)
            {
                // match dataset-mapping
                var refTelegram = DeviceContainer.BusInterfaces[0].Telegrams.FirstOrDefault(t => t.ComId == iomc.ComId);
                if (refTelegram != null)
                {
                    var refDataset = DeviceContainer.DataSets.FirstOrDefault(ds => ds.Id == refTelegram.DataSetId);
                    if (refDataset != null)
                    {
                        uint temp_0 = 1;
                        int temp_1 = 0;
                        // get cached version of elements
                        List<ElementContainer> tempElements = new List<ElementContainer>();
                        // The flattened elements of each dataset are built once per render and
                        // then taken from the cache.
                        if (ElementContainterCache.ContainsKey(refDataset))
                        {
                            tempElements = ElementContainterCache[refDataset];
                        }
                        else
                        {
                            tempElements = GetElements(new TreeElementContainer(refDataset.Entity, DeviceContainer.Entity, DeviceContainer, ref temp_0, true), ref temp_1);
                            ElementContainterCache.Add(refDataset, tempElements);
                        }

                        // add reference if found
                        if (refTelegram != null && refTelegram.IsSource != item.IsInput && tempElements.Count > _editSafeElementMapping.DatasetElementIdx)
                        {
                            // Only telegrams whose IsSource differs from the item's IsInput count.
                            // A mapping covers IoOffset through IoOffset plus its type's bit
                            // length minus one: at offset 8 a UINT16 element covers bits 8 to 23.
                            non_sil_reflist.AddRange(iomc.ElementMappings
                                .Where(em => em.IoSlot == SelectedDevice.Slot && bitpos >= em.IoOffset && bitpos <= (em.IoOffset + (DataSetHelper.GetBitLengthFromType(tempElements[em.DatasetElementIdx].Type.Ident) - 1)) )
                            );
                        }
                    }
                }
            }

            List<SafeElementMappingContainer> sil_reflist = new List<SafeElementMappingContainer>();
            // Same scan over the safe mappings, but their flattened element lists are built anew
            // on every call instead of taken from the cache.
            foreach (var siomc in DeviceContainer.LBus2Config.SafeIoMappings)
            {
                // match dataset-mapping
                var refTelegram = DeviceContainer.BusInterfaces[0].Telegrams.FirstOrDefault(t => t.ComId == siomc.ComId);
                if (refTelegram != null)
                {
                    var refDataset = DeviceContainer.DataSets.FirstOrDefault(ds => ds.Id == refTelegram.DataSetId);
                    if (refDataset != null)
                    {
                        uint temp_0 = 1;
                        int temp_1 = 0;
                        List<ElementContainer> tempElements = GetElements(new TreeElementContainer(refDataset.Entity, DeviceContainer.Entity, DeviceContainer, ref temp_0, true), ref temp_1);

                        // add reference if found
                        if (refTelegram != null && refTelegram.IsSource != item.IsInput && tempElements.Count > _editSafeElementMapping.DatasetElementIdx)
                        {
                            sil_reflist.AddRange(siomc.SafeElementMappings
                                .Where(sem => sem.IoSlot == SelectedDevice.Slot && bitpos >= sem.IoOffset && bitpos <= (sem.IoOffset + (DataSetHelper.GetBitLengthFromType(tempElements[sem.DatasetElementIdx].Type.Ident) - 1)))
                            );
                        }
                    }
                }
            }

            // create da item
            DataPieceItem DataItem_InitBit = new DataPieceItem(bitpos);
            // Bits no mapping references get the variant brush, requested with true as second
            // argument.
            DataItem_InitBit.Background = TrdpColors.GetBrush(DataItem_BGColor, (non_sil_reflist.Count == 0) && (sil_reflist.Count == 0));


            // The click callbacks tie the item back to this view model with its bit offset as id.
            DataItem_InitBit.cbMouseSimpleClick = new CBMouseClick(EAModuleArea_MouseClickCB);
            DataItem_InitBit.cbMouseDblClick = new CBMouseClick(EAModuleArea_MouseDblClick);

            DataItem_InitBit.Text = DataItem_SType;
            // More than one reference on a bit is listed in the tooltip. The bit is flagged
            // invalid if the edited element already has a safe mapping on this slot at another
            // offset or, failing that, any safe mapping on this slot sits at the current offset.
            if (non_sil_reflist.Count > 1)
            {
                var actual_mapping = SafeIoMappingContainer.SafeElementMappings
                    .Where(sem => sem.DatasetElementIdx == DataSetElementIdx && sem.IoSlot == SelectedDevice.Slot)
                    .Where(sem => sem.IoOffset != IoOffset)
                    .FirstOrDefault();
                if (actual_mapping == null)
                    actual_mapping = SafeIoMappingContainer.SafeElementMappings
                    .Where(sem => sem.IoSlot == SelectedDevice.Slot)
                    .Where(sem => sem.IoOffset == IoOffset)
                    .FirstOrDefault();

                DataItem_InitBit.IsInvalid = actual_mapping != null;
                string temp_stringcon = "I/O DataItem is referenced " + non_sil_reflist.Count.ToString() + " times:";
                foreach (ElementMappingContainer efm in non_sil_reflist)
                {
                    // Each line prints the reference's index plus one in both places.
                    temp_stringcon += string.Format("\n • Element {0} : {1}", efm.DatasetElementIdx + 1, efm.DatasetElementIdx + 1);
                }
                DataItem_InitBit.ToolTip = temp_stringcon;
            }
            // Safe references use the same test; when both lists have several entries, this
            // tooltip and flag replace the ones set above.
            if (sil_reflist.Count > 1)
            {
                var actual_mapping = SafeIoMappingContainer.SafeElementMappings
                    .Where(sem => sem.DatasetElementIdx == DataSetElementIdx && sem.IoSlot == SelectedDevice.Slot)
                    .Where(sem => sem.IoOffset != IoOffset)
                    .FirstOrDefault();
                if (actual_mapping == null)
                    actual_mapping = SafeIoMappingContainer.SafeElementMappings
                    .Where(sem => sem.IoSlot == SelectedDevice.Slot)
                    .Where(sem => sem.IoOffset == IoOffset)
                    .FirstOrDefault();

                DataItem_InitBit.IsInvalid = actual_mapping != null;
                string temp_stringcon = "I/O DataItem is referenced " + sil_reflist.Count.ToString() + " times:";
                foreach (SafeElementMappingContainer sem in sil_reflist)
                {
                    temp_stringcon += string.Format("\n • Element {0} : {1}", sem.DatasetElementIdx + 1, sem.DatasetElementIdx + 1);
                }
                DataItem_InitBit.ToolTip = temp_stringcon;
            }

            // FORMAT DATAITEM_INITBIT-STRING
            Thickness thick = new Thickness(0, 1, 0, 1);
            // Borders outline each data item: its first and last bits get a left or right edge,
            // 2.5 at group ends and 1 elsewhere, while top and bottom stay at 1.
            if (item.BitOffset == bitpos)
            {
                // first / leftmost item
                thick.Left = item.bIsFirstOfGroup ? 2.5 : 1;
            }
            if (item.LastBitOffset == bitpos)
            {
                // last / rightmost item
                thick.Right = item.bIsLastOfGroup ? 2.5 : 1;
            }
            DataItem_InitBit.BorderThickness = thick;
            return DataItem_InitBit;
        }

        /// <summary>
        /// Root of the element tree built by RecreateElementList; only this class assigns it.
        /// </summary>
        public TreeElementContainer Container { get; private set; }
        public int State { get; private set; }
        //--------------------------------------------------------------------------------
        #region EventSubscriber
        #region Documentation
        /// <summary>
        /// listener method for SelectedElementChangedEvent-event
        /// </summary>
        /// <param name="selectedElementChangedEvent">event data</param>
        #endregion
        private void OnSelectedElementMappingChanged(SelectedElementChangedEvent selectedElementChangedEvent)
        {
            // Ignored until a safe mapping container exists for the ComId and the event carries
            // data.
            if (SafeIoMappingContainer != null && selectedElementChangedEvent != null)
            {
                // IoOffset is saved first because changing the selection can reset the edit buffer
                // to defaults.
                alterOffset = IoOffset;
                // The event carries a tree element number starting at 1, so 1 is subtracted before
                // matching stored indices.
                SelectedElementMapping = SafeIoMappingContainer.SafeElementMappings.FirstOrDefault(iom => iom.DatasetElementIdx == selectedElementChangedEvent.SelectedElementIdx - 1);
                if (SelectedElementMapping == null)
                {
                    // No mapping for that element: the edit buffer is pointed at it and keeps the
                    // previous offset, ready for a new mapping.
                    DataSetElementIdx = Convert.ToUInt16(selectedElementChangedEvent.SelectedElementIdx - 1);
                    IoOffset = alterOffset;
                }
                UpdateElementMappings(Container);
                OnPropertyChanged("Container");
                OnPropertyChanged("Mappings");
                OnPropertyChanged("HasMappings");
            }
        }
        #region Documentation
        /// <summary>
        /// updates all mapped elements in the dataset(container from recurive call)
        /// </summary>
        #endregion
        private void UpdateElementMappings(TreeElementContainer container)
        {
            // Walks arrays, datasets and leaves recursively; a leaf is marked mapped when any safe
            // mapping's index plus one equals its ElementIdx.
            if (container != null)
            {
                if (container.IsArray)
                {
                    foreach (var ae in container.ArrayElements)
                    {
                        UpdateElementMappings(ae);
                    }
                }
                else if (container.IsDataset)
                {
                    foreach (var ch in container.Children)
                    {
                        UpdateElementMappings(ch);
                    }
                }
                else if (container.IsElement)
                {
                    // Example: a safe mapping with DatasetElementIdx 3 marks the leaf whose
                    // ElementIdx is 4.
                    if (SafeIoMappingContainer.SafeElementMappings.FirstOrDefault(em => Convert.ToUInt16(em.DatasetElementIdx + 1) == container.ElementIdx) != null)
                    {
                        container.IsMapped = true;
                    }
                    else
                    {
                        container.IsMapped = false;
                    }
                }
                // Raised at every visited node, so one update sends one notification per node.
                OnPropertyChanged("Container");
            }
        }
        #endregion
    }
}
