/*
 * Backs the IO-mapping editor for one telegram. An editable copy (_editElementMapping) holds a
 * dataset element position in ElementsList, an I/O slot and a bit offset; these are validated and
 * then written into the IoMappingContainer whose ComId matches the telegram. Each setter of these
 * three values unmarks the old bit range in the bit view before marking the new one, and the
 * element setter also moves the selection in the dataset tree. Navigation rebuilds the element
 * list, the slot list and the edit copy, in that order. Tree clicks arrive as
 * SelectedElementChangedEvent, while Clear and Delete publish SelectededMappingChangedEvent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using Milatix.LionFramework.Data.Tdb;
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Container;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Helper;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using ElementMapping = Milatix.LionFramework.Data.Trdp.ElementMapping;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content {
    public partial class IoMappingViewModel : BaseMappingViewModel, IIoMappingViewModel, INavigationAware {        
        public IoMappingViewModel() {                       
            // Add and Update share one CanExecute rule: both stay disabled while ErrorCounter is
            // non-zero, and OnErrorCounterUpdate makes the commands re-query it.
            AddCommand = new RelayCommand(OnAddCommand, OnCanAddOrUpdate);
            UpdateCommand = new RelayCommand(OnUpdateCommand, OnCanAddOrUpdate);
            ClearCommand = new RelayCommand(OnClearCommand);
            DeleteCommand = new RelayCommand(OnDeleteCommand);
            SlotList = new ObservableCollection<LBus2DeviceContainer>();
            ElementsList = new ObservableCollection<ElementContainer>();
            // This creates the edit copy before any property reads _editElementMapping, because
            // those getters dereference it without a check. DeviceContainer is still null here, so
            // the default slot falls back to 1, no device is selected and nothing is marked. The
            // subscription that follows routes tree clicks to OnSelectedElementMappingChanged.
            setEditElementMapping(null);

            //Subscribe to TreeStructureEVent
            EventAggregator.GetEvent<SelectedElementChangedEvent>().Subscribe(OnSelectedElementMappingChanged);
        }

        /// <summary>
        /// Accepts every navigation request, so the existing instance is reused.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext) {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext) {}

        /// <summary>
        /// Order matters. The element and slot lists must exist before setEditElementMapping
        /// reloads the selection, because its setters index into ElementsList and look up the
        /// device by slot. The tree marks are refreshed last. RecreateSlotList reads
        /// DeviceContainer, so it has to be set before navigating here.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext) {
            RecreateElementList();
            RecreateSlotList();
            // Reloads the edit copy from the current selection; a null selection yields the
            // defaults.
            setEditElementMapping(SelectedElementMapping);
            UpdateElementMappings(Container);
        }

        public ICommand AddCommand { get; set; }

        public ICommand UpdateCommand { get; set; }

        public ICommand ClearCommand { get; set; }

        public ICommand DeleteCommand { get; set; }
        
        /// <summary>
        /// Every change of the error count re-evaluates whether Add and Update may run.
        /// </summary>
        protected override void OnErrorCounterUpdate(int value) {
            base.OnErrorCounterUpdate(value);
            ((RelayCommand)AddCommand).RaiseCanExecuteChanged();
            ((RelayCommand)UpdateCommand).RaiseCanExecuteChanged();
        }

        private bool OnCanAddOrUpdate(object arg) {
            return ErrorCounter == 0;
        }
        
        /// <summary>
        /// Returns true only when a telegram is set and every check passes. Each failing check
        /// reports its own error through Inform before returning false. The update flag lets the
        /// selected mapping avoid counting as a conflict with itself in the source branch.
        /// </summary>
        private bool IsMappingDataValid(bool update=false) {
            string errorMessage = null;
            if (TelegramContainer != null) {
                // An empty element list leaves refElement null, so only the offset itself counts
                // towards the needed length.
                ElementContainer refElement = ElementsList.Count > 0 ? ElementsList.ElementAt((int)DataSetElementIdx) : null;
                // offset is the first bit after the element: IoOffset plus the element's bit
                // length from its type.
                uint offset = (uint)(IoOffset + ( refElement != null ? DataSetHelper.GetBitLengthFromType(refElement.Type.Ident, false) : 0));
                // calculate neecded Data length in bytes
                uint calculatedDataIOLength = (uint) (offset / 8 + (offset % 8 > 0 ? 1 : 0));

                // The general conditions from the base class run first, for both directions.
                if (CheckMappingConditions(TelegramContainer, SelectedDevice, refElement, IoOffset, update) == false) {
                    return false;
                }

                //---------------------------------------------

                if (TelegramContainer.Direction == Directions.Source) {                   
                    // For source telegrams the element is compared with the device inputs, so the
                    // slot needs at least calculatedDataIOLength input bytes.
                    if (SelectedDevice != null) {
                        if (SelectedDevice.ListInputs == null || SelectedDevice.ListInputs.Count == 0 || SelectedDevice.InputByteLength < calculatedDataIOLength) {
                            errorMessage = "Can't map Element to Slot {0}: Not enough Input-Data";
                            Inform(ResultCondition.Error, String.Format(errorMessage, SelectedDevice.SlotIdent), true);
                            return false;
                        }
                    }

                    // Is this Element already mapped?
                    ElementMappingContainer elementMapping = IoMappingContainer.ElementMappings.Where(em => em.DatasetElementIdx == DataSetElementIdx).FirstOrDefault();
                    // A source element may be mapped once. On update the match is tolerated only
                    // when it is the selected mapping itself, with the same element index and the
                    // same slot.
                    if (elementMapping != null) {
                        bool bElementIsAlreadyMapped = true;
                        if (update == true) {
                            if (SelectedElementMapping != null && (SelectedElementMapping.DatasetElementIdx == elementMapping.DatasetElementIdx) && (SelectedElementMapping.IoSlot == elementMapping.IoSlot)){
                                bElementIsAlreadyMapped = false;
                            }
                        }

                        if (bElementIsAlreadyMapped == true) {
                            errorMessage = "Can't map Element {0} because it is already mapped.";
                            // The message names the element by the Ident of its ElementsList
                            // entry.
                            Inform(ResultCondition.Error, String.Format(errorMessage,ElementsList.ElementAt((int)DataSetElementIdx).Ident), true);
                            return false;
                        }
                    }
                } else {
                    // For sink telegrams the element is compared with the device outputs, which
                    // must cover the needed byte count.
                    if (SelectedDevice != null) {
                        if (SelectedDevice.ListOutputs == null || SelectedDevice.ListOutputs.Count == 0 || SelectedDevice.OutputByteLength < calculatedDataIOLength) {
                            errorMessage = "Can't map Element to Slot {0}: Not enough Output-Data";
                            Inform(ResultCondition.Error, String.Format(errorMessage, SelectedDevice.SlotIdent), true);
                            return false;
                        }
                    }

                    // Is this Slot already mapped?
                    if (IoMappingContainer.ElementMappings.Where(em => (em.IoSlot == SelectedDevice.Slot) && (em.IoOffset == IoOffset)).FirstOrDefault() != null) {
                        // Reached when this telegram already has a mapping with the same slot and
                        // the same offset.
                        errorMessage = String.Format("Can't map Element {0} ", ElementsList.ElementAt((int)DataSetElementIdx).Ident) ;
                        errorMessage += String.Format("because another Element is referenced to slot {0}.", SelectedDevice.Slot);
                        Inform(ResultCondition.Error, errorMessage, true);
                        return false;
                    }

                    // Are there already checked mappings in this slot?
                     if (CheckMappedData(SelectedDevice, ElementsList, null, DeviceContainer.LBus2Config.SafeIoMappings, DeviceContainer.BusInterfaces, IoOffset)) {
                         // Reached when CheckMappedData, given only the safe mappings, reports
                         // data there; the next call repeats the test with only the regular
                         // mappings.
                         SetErrorMessageText();
                         return false;
                     }

                    //Are there already mappings at this slot and offset?
                    if (CheckMappedData(SelectedDevice, ElementsList, DeviceContainer.LBus2Config.IoMappings, null, DeviceContainer.BusInterfaces, IoOffset)) {
                        // Both CheckMappedData results share one message, built by
                        // SetErrorMessageText.
                        SetErrorMessageText();
                        return false;
                    }
                }

                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Adds the edited values as a new mapping after validation and a global count limit. The
        /// limit counts the mappings of all ComIds, regular and safe together.
        /// </summary>
        protected void OnAddCommand(object sender) {            
            // Add New Element Mapping

            if (IsMappingDataValid(false) == true) {
                TargetDeviceContainer device = DeviceContainer.TargetDevice;
                int result = 0;

                // For example, 40 regular plus 24 safe mappings give 64, which is rejected when
                // the applicable maximum is 64 or less.
                foreach (IoMappingContainer mapping in DeviceContainer.LBus2Config.IoMappings) {
                    result += mapping.ElementMappings.Count;
                }
                foreach (SafeIoMappingContainer safeMapping in DeviceContainer.LBus2Config.SafeIoMappings) {
                    result += safeMapping.SafeElementMappings.Count;
                }

                AppProperties properties = ServiceLocator.Instance.Resolve<AppProperties>();
                // Basic target devices use the MaxCountMappingsSil0 limit from AppProperties; all
                // other device types use MaxCountMappingsSil2.
                if (device.Type == TargetDevice.Basic) {
                    if (result >= properties.MaxCountMappingsSil0) {
                        Inform(ResultCondition.Error, "Can't add Mapping. Reached maximum number of Mappings ", true);
                        return;
                    }
                } else {
                    if (result >= properties.MaxCountMappingsSil2) {
                        Inform(ResultCondition.Error, "Can't add Mapping. Reached maximum number of Mappings ", true);
                        return;
                    }
                }

                // The device's safety checksum is reset before the mapping is stored, as in Update
                // and Delete.
                DeviceContainer.ResetSafetyChecksum();

                // The mapping is stored with the list position plus one, so position 0 in
                // ElementsList is written as 1.
                var newElementMapping = new ElementMapping {
                    // Sending ElementMapping length referenced PortElement index to device
                    DatasetElementIdx = (ushort)(DataSetElementIdx+1),
                    IoOffset = IoOffset,
                    IoSlot = SelectedDevice.Slot
                };
                                
                // AddElementMapping stores the mapping, selects it (which reloads the edit copy
                // from it) and reports success. The tree marks and bit view are refreshed
                // afterwards.
                AddElementMapping(newElementMapping);                
                UpdateElementMappings(Container);
                PrepareEAModuleViewArea();

                // Save Changes
                IoMappingContainer.ApplyChanges();
                TelegramContainer.ApplyChanges();
            }                        
        }

        /// <summary>
        /// Replaces the selected mapping with one built from the edited values. Validation runs in
        /// update mode so the selection is not treated as a duplicate of itself.
        /// </summary>
        protected void OnUpdateCommand(object sender) {
            
            if ((HasSelectedItem) && (IsMappingDataValid(true) == true)) {
                
                DeviceContainer.ResetSafetyChecksum();              
                var newElementMapping = new ElementMappingContainer(new ElementMapping {
                    DatasetElementIdx = (ushort)(DataSetElementIdx + 1),
                    IoSlot = SelectedDevice.Slot,
                    IoOffset = IoOffset
                });
                
                IoMappingContainer.UpdateElementMapping(SelectedElementMapping, newElementMapping);
                
                // Selecting the new container reloads the edit copy from it through
                // setEditElementMapping.
                SelectedElementMapping = newElementMapping;

                UpdateElementMappings(Container);

                PrepareEAModuleViewArea();

                Inform(ResultCondition.Success, "Update of Element-Mapping was successful", true);
                OnPropertyChanged(() => HasMappings);
                OnPropertyChanged(() => Mappings);
            }
        }

        /// <summary>
        /// Drops the selection, resets the edit copy to its defaults and tells other views through
        /// a clear command.
        /// </summary>
        protected void OnClearCommand(object sender) {
            Inform_Cleanup();
            RefreshInfoList();
            SelectedElementMapping = null;
            // Called explicitly because the setter above does nothing when no mapping was
            // selected.
            setEditElementMapping(null);
            EventAggregator.GetEvent<SelectededMappingChangedEvent>().Publish(new SelectededMappingChangedEvent() { CMD = spezialCommand.clear });
        }

        /// <summary>
        /// Without a selection nothing happens. Otherwise the mapping is removed, the tree marks
        /// and bit view are refreshed, both containers apply changes, and a delete command is
        /// published.
        /// </summary>
        protected void OnDeleteCommand(object sender) {
            if (HasSelectedItem) {
                DeviceContainer.ResetSafetyChecksum();
                // Delete Mapping from Container
                IoMappingContainer.RemoveElementMapping(SelectedElementMapping);
                // Update Container
                UpdateElementMappings(Container);
                PrepareEAModuleViewArea();

                IoMappingContainer.ApplyChanges();
                TelegramContainer.ApplyChanges();

                OnPropertyChanged(() => HasMappings);
                OnPropertyChanged(() => Mappings);
                EventAggregator.GetEvent<SelectededMappingChangedEvent>().Publish(new SelectededMappingChangedEvent() { CMD = spezialCommand.delete });
            }
        }

        #region Properties

        public string HeaderIdent {
            get { return (HasSelectedItem == false) ? "New IO-Mapping" : "Selected IO-Mapping"; }
        }
        
        public ObservableCollection<LBus2DeviceContainer> SlotList { get; private set; }

        public ObservableCollection<ElementContainer> ElementsList { get; private set; }
      
        /// <summary>
        /// Lists every mapping of this telegram's container that uses the same element index as the
        /// selection. The list is empty when nothing is selected or the telegram has no container.
        /// </summary>
        public List<ElementMappingContainer> Mappings {
            get {
                if ((IoMappingContainer != null) && HasSelectedItem) {
                    return IoMappingContainer.ElementMappings.Where(iom => iom.DatasetElementIdx == SelectedElementMapping.DatasetElementIdx).ToList();
                }
                return new List<ElementMappingContainer>();
            }
        }

        public string Ident {
            get { return $"IO-Mappings for Com-Id {TelegramContainer.ComId}"; }
        }

        /// <summary>
        /// Classifies the module as Input, Output or Input/Output, testing IsInputOnly first.
        /// </summary>
        public string DeviceIdent {
            get {
                return SelectedDevice == null ? String.Empty : String.Format("I/O-Module: {0} ({1})", SelectedDevice.Name, SelectedDevice.IsInputOnly ? "Input" : SelectedDevice.IsOutputOnly ? "Output" : "Input/Output");
            }
        }

        /// <summary>
        /// Depth-first search that follows Children only. It returns the first node whose
        /// ElementIdx equals idx, or null.
        /// </summary>
        private TreeElementContainer findTreeElementContainerByIdx(ushort idx, TreeElementContainer container) {
            if(container != null) {
                if(container.ElementIdx == idx) {
                    return container;
                }
                else {
                    foreach (TreeElementContainer child in container.Children) {
                        var retVal = findTreeElementContainerByIdx(idx, child);
                        if (retVal != null) {
                            return retVal;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Tree nodes are numbered one higher than list positions, so node idx + 1 is deselected
        /// and selected here. Old marks are removed before the index changes, because the marked
        /// range depends on the element type.
        /// </summary>
        public ushort DataSetElementIdx {
            get { return _editElementMapping.DatasetElementIdx; }
            set {
                // uncheck prev PortElement
                if ((_editElementMapping != null) && (ElementsList.Count > 0) && (ElementsList.Count > _editElementMapping.DatasetElementIdx)) {
                    // The old range is unmarked only when the old position lies inside
                    // ElementsList.
                    TdbDataType refElType = ElementsList[(int)_editElementMapping.DatasetElementIdx].Type;
                    EAModArea_MarkEARange(_editElementMapping.IoOffset, refElType, false);
                }

                // uncheck prev PortElement in TreeView
                if ((_editElementMapping != null) && (_editElementMapping.DatasetElementIdx < UInt16.MaxValue -1)) {
                    // The bound checked above keeps idx + 1 within the ushort range.
                    ushort idx = Convert.ToUInt16(_editElementMapping.DatasetElementIdx + 1);
                    TreeElementContainer el = findTreeElementContainerByIdx(idx, Container);
                    if(el != null) {
                        el.IsSelected = false;
                    }
                }

                // set PortElement
                _editElementMapping.DatasetElementIdx = Convert.ToUInt16(value);

                // check new PortElement in TreeView
                if(_editElementMapping != null) {
                    // For example, list position 2 selects tree node 3.
                    ushort idx = Convert.ToUInt16(_editElementMapping.DatasetElementIdx+1);
                    TreeElementContainer el = findTreeElementContainerByIdx(idx, Container);
                    if (el != null) {
                        el.IsSelected = true;
                    }
                }

                // check new PortElement
                if ((_editElementMapping != null) && (ElementsList.Count > 0) && (ElementsList.Count > _editElementMapping.DatasetElementIdx)) { 
                    TdbDataType refElType = ElementsList[(int) _editElementMapping.DatasetElementIdx].Type;
                    EAModArea_MarkEARange(_editElementMapping.IoOffset, refElType, true);
                }

                // These notifications are raised even when the value is unchanged.
                OnPropertyChanged(() => DataSetElementIdx);
                AnnounceModification();
            }
        }

        /// <summary>
        /// Only a real change moves the highlight and the modified state; the change notification
        /// is raised in every case.
        /// </summary>
        public ushort IoOffset {
            get { return _editElementMapping.IoOffset; }
            set {
                if (value != _editElementMapping.IoOffset) {
                    if ((_editElementMapping != null) && (ElementsList.Count > 0) && (ElementsList.Count > _editElementMapping.DatasetElementIdx)) {
                        TdbDataType refElType = ElementsList[(int) _editElementMapping.DatasetElementIdx].Type;
                        EAModArea_MarkEARange(_editElementMapping.IoOffset, refElType, false);
                    }
                    _editElementMapping.IoOffset = value;
                    if ((_editElementMapping != null) && (ElementsList.Count > 0) && (ElementsList.Count > _editElementMapping.DatasetElementIdx)) {
                        TdbDataType refElType = ElementsList[(int)_editElementMapping.DatasetElementIdx].Type;
                        EAModArea_MarkEARange(_editElementMapping.IoOffset, refElType, true);
                    }
                    AnnounceModification();
                }
                OnPropertyChanged(() => IoOffset);
            }
        }

        private bool _isSafe;
        public bool IsSafe {
            get { return _isSafe; }
        }

        /// <summary>
        /// Shows the modified colour while the edit copy reports IsDirty, and white otherwise.
        /// </summary>
        public Brush IsModifiedBrush {
            get { return _editElementMapping.IsDirty ? TrdpColors.GetBrush(TrdpColorKey.IsModified) : Brushes.White ; }
        }

        public bool HasSelectedItem {
            get { return SelectedElementMapping != null; }
        }

        public bool IsEditModified {
            get { return _editElementMapping.IsDirty; }
        }

        /// <summary>
        /// Update needs both a selection and pending edits.
        /// </summary>
        public bool IsUpdateEnabled {
            get { return (SelectedElementMapping != null) && IsEditModified; }
        }

        private DeviceContainer _deviceContainer;
        /// <summary>
        /// Setting the device rebuilds the element list. That rebuild also needs DataSetContainer,
        /// so until both are set the list stays as it was.
        /// </summary>
        public DeviceContainer DeviceContainer {
            get { return _deviceContainer; }
            set {
                if (value != _deviceContainer) {
                    _deviceContainer = value;
                    RecreateElementList();
                    OnPropertyChanged(() => DeviceContainer);
                }
            }
        }

        private TelegramContainer _telegramContainer;
        public TelegramContainer TelegramContainer {
            get { return _telegramContainer; }
            set {
                if (value != _telegramContainer) {
                    _telegramContainer = value;                    
                    OnPropertyChanged(() => TelegramContainer);
                }
            }
        }

        private DataSetContainer _datasetContainer;
        /// <summary>
        /// Like DeviceContainer, a new dataset rebuilds the tree and element list once both
        /// containers are present.
        /// </summary>
        public DataSetContainer DataSetContainer {
            get { return _datasetContainer; }
            set {
                if (value != _datasetContainer) {
                    _datasetContainer = value;
                    RecreateElementList();
                    OnPropertyChanged(() => DataSetContainer);
                }
            }
        }

        public bool HasSources {
            get {
                return TelegramContainer.Sources.Count > 0;
            }
        }

        public bool HasDestinations {
            get {
                return TelegramContainer.Destinations.Count > 0; 
            }
        }

        /// <summary>
        /// Looked up on each read from the device's IO mappings by the telegram's ComId, and null
        /// when none matches. Reading it requires both DeviceContainer and TelegramContainer to be
        /// set.
        /// </summary>
        public IoMappingContainer IoMappingContainer {
            get { return DeviceContainer.LBus2Config.IoMappings.FirstOrDefault(iom => iom.ComId == TelegramContainer.ComId); }
        }

        private ElementMappingContainer _selectedElementMapping;
        /// <summary>
        /// Changing the selection reloads the edit copy from it, or the defaults for null, and
        /// refreshes the header text.
        /// </summary>
        public ElementMappingContainer SelectedElementMapping {
            get { return _selectedElementMapping; }
            set {
                if (value != _selectedElementMapping) {
                    _selectedElementMapping = value;
                    setEditElementMapping(_selectedElementMapping);                                       
                    OnPropertyChanged(() => SelectedElementMapping);                    
                    OnPropertyChanged(() => HasSelectedItem);
                    OnPropertyChanged(() => HeaderIdent);
                }
            }
        }

        public override string MenuEntryName {
            get {
                return "IO-Mapping";
            }
        }

        private ElementMappingContainer _editElementMapping;

        /// <summary>
        /// The selected device is not stored. It is the device whose slot equals the edit copy's
        /// IoSlot, so any change of IoSlot changes this value.
        /// </summary>
        public LBus2DeviceContainer SelectedDevice {
            get {
                if (DeviceContainer != null) {
                    return DeviceContainer.LBus2Config.LBus2Devices.FirstOrDefault(d => d.Slot == _editElementMapping.IoSlot);
                } 
                return null;
            }
            set {
                if (DeviceContainer != null && value != DeviceContainer.LBus2Config.LBus2Devices.FirstOrDefault(d => d.Slot == _editElementMapping.IoSlot)) {
                    // first uncheck selection for current device
                    if ((_editElementMapping != null) && (ElementsList.Count > 0) && (ElementsList.Count > _editElementMapping.DatasetElementIdx)) {
                        TdbDataType refElType = ElementsList[(int)_editElementMapping.DatasetElementIdx].Type;
                        EAModArea_MarkEARange(_editElementMapping.IoOffset, refElType, false);
                    }
                    // A null device is stored as slot 0.
                    _editElementMapping.IoSlot = (value != null) ? value.Slot : (byte) 0;
                    if ((_editElementMapping != null) && (ElementsList.Count > 0) && (ElementsList.Count > _editElementMapping.DatasetElementIdx)) {
                        TdbDataType refElType = ElementsList[(int)_editElementMapping.DatasetElementIdx].Type;
                        EAModArea_MarkEARange(_editElementMapping.IoOffset, refElType, false);
                    }
                    // The bit view is rebuilt for the new device's data items.
                    PrepareEAModuleViewArea();
                    OnPropertyChanged(() => SelectedDevice);
                    OnPropertyChanged(() => IsUpdateEnabled);
                    OnPropertyChanged(() => DeviceIdent);
                }
            }
        }

        public bool HasSlots {
            get { return SlotList.Count > 0; }
        }

        public bool HasElementList {
            get { return ElementsList.Count > 0; }
        }
        public bool IsAddEnabled {
            get { return HasElementList && HasSlots; }
        }

        public bool HasMappings {
            // True only for sink telegrams, and only when there is a selection that has mappings.
            get { return HasSelectedItem && (Mappings.Count > 0) && TelegramContainer.Direction == Directions.Sink; }
        }

        public TreeElementContainer Container { get; private set; }

        public int State { get; private set; }

        /// <summary>
        /// Stores the mapping, selects it so the edit copy follows it, and reports the stored
        /// index, which is the one-based value.
        /// </summary>
        public void AddElementMapping(ElementMapping elementMapping) {
            var elementMappingContainer = new ElementMappingContainer(elementMapping);
            IoMappingContainer.AddElementMapping(elementMappingContainer);
            IoMappingContainer.ApplyChanges();
            SelectedElementMapping = elementMappingContainer;

            String message = String.Format("IO-Mapping for DataSet-Element {0} ", elementMapping.DatasetElementIdx);
            message += "added successfully";
            Inform(ResultCondition.Success, message, true);
            OnPropertyChanged(() => HasMappings);
            OnPropertyChanged(() => Mappings);
        }

        /// <summary>
        /// Loads the edit copy from a mapping, or from defaults when given null. The defaults are
        /// the first element, then the slot of the current device, else the first slot, else 1.
        /// Values go through the public setters so the tree selection and bit marks follow. The
        /// element is set first, so the device and offset setters mark the range of the new element
        /// type.
        /// </summary>
        private void setEditElementMapping(ElementMappingContainer elementMapping) {

            if (_editElementMapping == null) {
                _editElementMapping = new ElementMappingContainer(new ElementMapping());
            }

            if (elementMapping == null) {
                elementMapping = new ElementMappingContainer(new ElementMapping());
                // IndexOf(First()) is 0 whenever the list has items.
                elementMapping.DatasetElementIdx = HasElementList ? Convert.ToUInt16(ElementsList.IndexOf(ElementsList.First())) : (UInt16)0;
                elementMapping.IoSlot = (SelectedDevice != null) ? SelectedDevice.Slot : (HasSlots) ? SlotList.First().Slot : (byte) 1;
            }

            // Prepare Dataset Element
            DataSetElementIdx =  elementMapping.DatasetElementIdx;

            // Prepare I/O Module
            SelectedDevice = (DeviceContainer != null) ? DeviceContainer.LBus2Config.LBus2Devices.FirstOrDefault(d => d.Slot == elementMapping.IoSlot) : null;

            // Prepare Module-Offset
            IoOffset = elementMapping.IoOffset;

            _editElementMapping.ApplyChanges();
            AnnounceModification();
        }

        /// <summary>
        /// Refreshes the three bindings that depend on the edit copy's IsDirty state.
        /// </summary>
        private void AnnounceModification() {
            OnPropertyChanged(() => IsEditModified);
            OnPropertyChanged(() => IsUpdateEnabled);
            OnPropertyChanged(() => IsModifiedBrush);
        }

        /// <summary>
        /// Rebuilds the dataset tree and the flat element list; it does nothing until both the
        /// dataset and device containers are set. Tree numbering starts at 1 through the ref
        /// counter, and GetElements then flattens the tree into ElementsList.
        /// </summary>
        private void RecreateElementList() {
            
            uint idx = 1;
            if ((DataSetContainer != null) && (_deviceContainer != null)) {
                // Recreate dataset tree
                Container = new TreeElementContainer(DataSetContainer.Entity, DeviceContainer.Entity, DeviceContainer, ref idx, false);
                OnPropertyChanged(() => Container);
                
                // The list is refilled in place, so bindings keep the same collection instance.
                ElementsList.Clear();
                int index = 1;
                List<ElementContainer> elementContainers = GetElements(Container, ref index);
               
                ElementsList.AddRange(elementContainers);
                OnPropertyChanged(() => DataSetElementIdx);
                OnPropertyChanged(() => ElementsList);
                OnPropertyChanged(() => HasElementList);
                OnPropertyChanged(() => IsAddEnabled);
                OnPropertyChanged(() => IsUpdateEnabled);
            }
        }

        /// <summary>
        /// Flattens a tree into its leaf elements in tree order. Inside an array, each entry's
        /// leaves get Arrayindex 1, 2, 3 and so on; outside arrays they get 0. For example, an
        /// array of three INT8 entries followed by a plain element yields 1, 2, 3, 0. The counter
        /// is shared through ref, and a dataset node resets it to 0.
        /// </summary>
        private List<ElementContainer> GetElements(TreeElementContainer element, ref int arrayIndex) {
            var output = new List<ElementContainer>();
            if(element.IsDataset) {
                arrayIndex = 0;
                foreach (var child in element.Children) {
                    output.AddRange(GetElements(child, ref arrayIndex));
                }
            } else if (element.IsArray) {
                arrayIndex = 1;
                foreach (var childArray in element.ArrayElements) {
                    output.AddRange(GetElements(childArray, ref arrayIndex));
                    arrayIndex++;
                }
                arrayIndex = 0;
            } else if (element.IsElement) {
                output.Add(new ElementContainer(element.Element) {Idx=element.ElementIdx, Arrayindex = arrayIndex});
            }

            return output;
        }

        /// <summary>
        /// Copies all devices of the LBus2 configuration into SlotList; DeviceContainer must be
        /// set.
        /// </summary>
        private void RecreateSlotList() {            
            SlotList.Clear();
            SlotList.AddRange(DeviceContainer.LBus2Config.LBus2Devices);
            OnPropertyChanged(() => SelectedDevice);
            OnPropertyChanged(() => SlotList);
            OnPropertyChanged(() => HasSlots);
            OnPropertyChanged(() => IsAddEnabled);
            OnPropertyChanged(() => IsUpdateEnabled);
        }

        /// <summary>
        /// Shared error text for the conflicts reported by CheckMappedData.
        /// </summary>
        private void SetErrorMessageText() {
            string errorMessage = String.Format("Can't map Element {0} ", ElementsList.ElementAt((int)DataSetElementIdx).Ident);
            errorMessage += String.Format("because another Element is referenced to slot {0}.", SelectedDevice.Slot);
            Inform(ResultCondition.Error, errorMessage, true);
        }

        #endregion

        /// <summary>
        /// Carries the edited offset across the selection change in
        /// OnSelectedElementMappingChanged.
        /// </summary>
        private ushort alterOffset;

        /// <summary>
        /// Event indexes are tree indexes, one above list positions. If the element already has a
        /// mapping in this telegram, that mapping becomes the selection. Otherwise the selection is
        /// cleared and the edit copy moves to the element. The previous offset is restored, because
        /// clearing the selection reloads the defaults.
        /// </summary>
        private void OnSelectedElementMappingChanged(SelectedElementChangedEvent selectedElementChangedEvent) {
            if ((IoMappingContainer != null) && (selectedElementChangedEvent != null)) {
                alterOffset = IoOffset;
                SelectedElementMapping = IoMappingContainer.ElementMappings.FirstOrDefault(iom => iom.DatasetElementIdx == selectedElementChangedEvent.SelectedElementIdx - 1);
                if (SelectedElementMapping == null) {
                    DataSetElementIdx = Convert.ToUInt16(selectedElementChangedEvent.SelectedElementIdx - 1);
                    IoOffset = alterOffset;
                }
                UpdateElementMappings(Container);
                OnPropertyChanged(() => Container);
                OnPropertyChanged(() => Mappings);
                OnPropertyChanged(() => HasMappings);
            }
        }

        /// <summary>
        /// Walks arrays and datasets recursively. Each leaf gets IsMapped when a mapping has
        /// DatasetElementIdx equal to its ElementIdx minus one. All leaves are unmapped when the
        /// telegram has no container.
        /// </summary>
        private void UpdateElementMappings(TreeElementContainer container) {
            if (container != null) {
                if (container.IsArray) {
                    foreach (TreeElementContainer arrayElement in container.ArrayElements) {
                        UpdateElementMappings(arrayElement);
                    }
                } else if (container.IsDataset) {
                    foreach (TreeElementContainer child in container.Children) {
                        UpdateElementMappings(child);
                    }
                } else if (container.IsElement) {
                    if ((IoMappingContainer == null) || (IoMappingContainer.ElementMappings == null)) {
                        container.IsMapped = false;
                    } else if (IoMappingContainer.ElementMappings.FirstOrDefault(em => em.DatasetElementIdx == container.ElementIdx - 1) != null) {
                        container.IsMapped = true;
                    } else {
                        container.IsMapped = false;
                    }
                }
                OnPropertyChanged(() => Container);
            }
        }
    }
}
