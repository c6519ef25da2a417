/*
 * View-model node of a dataset tree. The DataSet constructor builds a root, and the Element
 * constructor recursively builds nodes, expanding nested datasets (numeric types of 1000 or more)
 * into Children and arrays into ArrayElements, while a counter passed by ref numbers the leaf
 * elements in depth-first order. Every populated node subscribes to two aggregator events:
 * SelectedElementChangedEvent keeps tree selection consistent, and SelectededMappingChangedEvent
 * highlights the leaf whose mapped IO range covers a chosen slot offset, or ends or clears
 * selection. Child HasError changes bubble upward, so arrays and datasets report an error when any
 * child has one.
 */
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Container;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Content;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Helper;
using Microsoft.Practices.Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator
{
    public class TreeElementContainer : BaseViewModel
    {
        /// <summary>
        /// Raised only from the HasError setter when the value changes; a parent subscribes to each
        /// child's event in its collection handlers.
        /// </summary>
        public event Action HasErrorChanged;

        /// <summary>
        /// Visual selection levels applied by setSelectionState: notSelected has border 0,
        /// simpleSelected border 1, and Selected border 2 plus extra-bold text.
        /// </summary>
        private enum SelectionState
        {
            notSelected,
            simpleSelected,
            Selected,
        }

        /// <summary>
        /// Resolved in each constructor from the ServiceLocator and used both to subscribe to
        /// selection events and to publish them.
        /// </summary>
        private IEventAggregator _eventAggregator;

        public Device Device { get; private set; }

        public DeviceContainer DeviceContainer { get; private set; }

        public int ElementIdx { get; private set; }

        public uint DatasetId { get; private set; }

        public Element Element { get; private set; }

        public string Type { get; private set; }

        public int Multiplicity { get; private set; }

        public bool MultiplicityVisible { get; private set; }

        public bool IsDataset { get; private set; }

        public bool IsElement { get; private set; }

        public bool IsArray { get; private set; }

        public bool IsSaveMapping { get; private set; }

        public string Name { get; private set; }

        private SelectionState selectionState { get; set; }

        /// <summary>
        /// selectionState is a plain property without change notification, so the dependent brush
        /// and font-weight properties are raised here by hand after the border and IsSelected are
        /// set.
        /// </summary>
        private void setSelectionState(SelectionState state)
        {
            selectionState = state;
            switch (state)
            {
                case SelectionState.notSelected:
                    {
                        BorderThickness = 0;
                        IsSelected = false;
                    }
                    break;
                case SelectionState.simpleSelected:
                    {
                        BorderThickness = 1;
                        IsSelected = true;
                    }
                    break;
                case SelectionState.Selected:
                    {
                        BorderThickness = 2;
                        IsSelected = true;
                    }
                    break;
            }
            OnPropertyChanged("SelectedForeground");
            OnPropertyChanged("SelectedFontWeight");
        }


        private bool _isSelected = false;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (value != _isSelected)
                {
                    _isSelected = value;
                    OnPropertyChanged();
                }
            }
        }

        private int _BorderThickness = 0;
        public int BorderThickness
        {
            get { return _BorderThickness; }
            set
            {
                if (value != _BorderThickness)
                {
                    _BorderThickness = value;
                    OnPropertyChanged();
                    OnPropertyChanged("SelectedFontWeight");
                }
            }
        }

        public System.Windows.Media.Brush SelectedForeground
        {
            get
            {
                if (IsSelected)
                {
                    return Brushes.Black;
                }

                return Brushes.Black;
            }
        }

        /// <summary>
        /// Only the Selected state yields extra-bold; simpleSelected keeps normal weight even
        /// though IsSelected is true.
        /// </summary>
        public FontWeight SelectedFontWeight
        {
            get
            {
                if (IsSelected && selectionState == SelectionState.Selected)
                {
                    return FontWeights.ExtraBold;
                }
                return FontWeights.Normal;
            }
        }


        private bool _isMapped = false;
        public bool IsMapped
        {
            get { return _isMapped; }
            set
            {
                if (value != _isMapped)
                {
                    _isMapped = value;
                    OnPropertyChanged();
                }
            }
        }

        private bool _hasError = false;
        /// <summary>
        /// The setter raises HasErrorChanged after PropertyChanged and only on a real change, so a
        /// parent recomputes its own HasError and, if that flips, notifies its own parent;
        /// propagation stops at the first level whose aggregate stays the same.
        /// </summary>
        public bool HasError
        {
            get { return _hasError; }
            set
            {
                if (value != _hasError)
                {
                    _hasError = value;
                    OnPropertyChanged();

                    if (HasErrorChanged != null)
                        HasErrorChanged();
                }
            }
        }

        public ObservableCollection<TreeElementContainer> Children { get; private set; }
        public ObservableCollection<TreeElementContainer> ArrayElements { get; set; }

        public ICommand SelectionCommand { get; private set; }

        /// <summary>
        /// Builds the root node for a dataset. The Device and DeviceContainer properties are not
        /// assigned here, so the root ignores mapping events through the null check in
        /// OnSelectElement.
        /// </summary>
        public TreeElementContainer(DataSet dataset, Device device, DeviceContainer DeviceContainer, ref uint elementIdx, bool isSaveMapping)
        {
            if (dataset == null)
                throw new ArgumentNullException("dataset");

            if (device == null)
                throw new ArgumentNullException("device");

            string path;
            // A depth above 5 shows an error box and returns early, leaving the node unpopulated:
            // its collections stay null and no events are subscribed.
            if (DatasetsHelper.DetermineDepth(DeviceContainer.DataSets.ToList(), 5, out path) > 5)
            {
                MessageBox.Show("Dataset depth > 5 [" + path + "], please check the Datasetconfiguration.", "Dataset Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            Children = new ObservableCollection<TreeElementContainer>();
            ArrayElements = new ObservableCollection<TreeElementContainer>();
            SelectionCommand = new RelayCommand(OnSelected);
            _eventAggregator = ServiceLocator.Instance.Resolve<IEventAggregator>();
            _eventAggregator.GetEvent<SelectedElementChangedEvent>().Subscribe(OnSelectedElementChanged);
            _eventAggregator.GetEvent<SelectededMappingChangedEvent>().Subscribe(OnSelectElement);

            // fill element info
            Children.CollectionChanged += Children_CollectionChanged;
            // Handlers are attached before any child is added, so that each child's
            // HasErrorChanged gets wired to this node.
            ArrayElements.CollectionChanged += ArrayElements_CollectionChanged;

            DatasetId = dataset.Id;
            IsSaveMapping = isSaveMapping;

            // The root is a dataset whose Type is its numeric id as text, with multiplicity 1 kept
            // hidden.
            IsDataset = true;
            Type = dataset.Id.ToString();
            Name = dataset.Name;
            Multiplicity = 1;
            MultiplicityVisible = false;


            // add all child elements
            if (dataset.Elements != null)
            {
                foreach (var element in dataset.Elements)
                {

                    // index restarts at 0 for each top-level element because it only drives array
                    // slot naming, whereas elementIdx is shared by ref so leaf numbers run on
                    // through the whole tree.
                    int index = 0;
                    TreeElementContainer child = new TreeElementContainer(element, device, DeviceContainer, false, ref elementIdx, ref index, isSaveMapping);
                    Children.Add(child);
                }
            }

        }

        /// <summary>
        /// Builds a node for one element. isArrayElement marks a single slot of an array, index
        /// counts the slots of that array, and elementIdx is the running leaf number that the
        /// caller continues with after return.
        /// </summary>
        public TreeElementContainer(Element element, Device device, DeviceContainer deviceContainer, bool isArrayElement, ref uint elementIdx, ref int index, bool isSaveMapping)
        {
            if (element == null)
                throw new ArgumentNullException("element");

            if (device == null)
                throw new ArgumentNullException("device");


            Device = device;
            DeviceContainer = deviceContainer;
            Children = new ObservableCollection<TreeElementContainer>();
            ArrayElements = new ObservableCollection<TreeElementContainer>();
            SelectionCommand = new RelayCommand(OnSelected);
            _eventAggregator = ServiceLocator.Instance.Resolve<IEventAggregator>();
            _eventAggregator.GetEvent<SelectedElementChangedEvent>().Subscribe(OnSelectedElementChanged);
            _eventAggregator.GetEvent<SelectededMappingChangedEvent>().Subscribe(OnSelectElement);

            // fill element info
            Children.CollectionChanged += Children_CollectionChanged;
            ArrayElements.CollectionChanged += ArrayElements_CollectionChanged;


            Element = element;
            IsSaveMapping = isSaveMapping;
            Type = element.Type;
            Name = element.Name;

            // Slots get one-based suffixes: an array X of size 3 called with index 0 leaves the
            // header named X and bumps index to 1, and the three slots built below with the same
            // index become X[1], X[2], X[3].
            if (index > 0 & isArrayElement && Element.ArraySize > 1)
            {
                Name = Name + "[" + index.ToString() + "]";
            }
            index++;

            // Only a non-slot element with ArraySize above 1 becomes an array header; the slots
            // themselves are never arrays.
            if (!isArrayElement && Element.ArraySize > 1)
            {
                IsArray = true;
            }


            // A result of 0 from ConvertDataSetElementType means the type names a nested dataset.
            // It must parse as a uint of at least 1000, otherwise ArgumentException is thrown, and
            // the dataset must exist on the device, otherwise InvalidOperationException is thrown.
            if (element.Type.ConvertDataSetElementType() == 0)
            {
                uint datasetId = 0;
                if (uint.TryParse(element.Type, out datasetId) && datasetId >= 1000)
                {
                    DatasetId = datasetId;
                    IsDataset = true;

                    var dataSet = device.DataSets.FirstOrDefault(ds => ds.Id == datasetId);

                    if (dataSet != null)
                    {
                        // Dataset nodes carry ElementIdx -1 and consume no leaf number; all such
                        // nodes share that value in selection events.
                        ElementIdx = -1;
                   

                        // Non-short-circuit OR: children are expanded for a plain nested dataset
                        // and for each array slot, but not for an array header, whose content
                        // lives in ArrayElements instead.
                        if ((!IsArray)|isArrayElement)
                        {
                            // add all child elements
                            foreach (var subElement in dataSet.Elements)
                            {
                                int i = 0;
                                TreeElementContainer child = new TreeElementContainer(subElement, device, deviceContainer, false, ref elementIdx, ref i, isSaveMapping);
                                Children.Add(child);

                            }
                        }
                    }
                    else
                    {
                        throw new InvalidOperationException("Dataset not found - " + datasetId);
                    }


                }
                else
                {
                    throw new ArgumentException("invalid element type");
                }
            }
            else
            {
                // A leaf takes the current counter value, and the counter is incremented below
                // once the node is finished; with a counter starting at 1, as TestMappingWindow
                // passes, the first leaf gets 1 and matches DatasetElementIdx 0 in
                // OnSelectElement.
                IsDataset = false;
                ElementIdx = (int)elementIdx;
                IsElement = true;
            }

            // Each slot reuses the same Element with isArrayElement true and shares the index and
            // the counter. The header then drops IsElement and IsDataset and takes ElementIdx -1,
            // so it consumes no leaf number: a UINT8 array of 3 met with the counter at 5 gives
            // slots 5, 6, 7 and leaves the counter at 8.
            if (IsArray)
            {
                for (int i = 0; i < element.ArraySize; i++)
                {
                    TreeElementContainer child = new TreeElementContainer(element, device, deviceContainer, true, ref elementIdx, ref index, isSaveMapping);
                    ArrayElements.Add(child);
                }
                IsElement = false;
                IsDataset = false;
                ElementIdx = -1;
                Multiplicity = (int)element.ArraySize;
            }
            else
            {
                Multiplicity = 1;
            }

            if (IsElement)
            {
                elementIdx++;
            }

            // Only array headers can reach a Multiplicity above 1, since slots and plain elements
            // get 1.
            if (Multiplicity > 1)
            {
                MultiplicityVisible = true;
            }
            else
            {
                MultiplicityVisible = false;
            }


        }

        #region EventHandling


        /// <summary>
        /// Reacts to a selection made on the mapping side. Root nodes have no DeviceContainer and
        /// stop here.
        /// </summary>
        private void OnSelectElement(SelectededMappingChangedEvent obj)
        {

            if (DeviceContainer == null)
                return;

            //reset Element if mapping Process stops
            if (obj.CMD == spezialCommand.end)
            {
                // Only the node in Selected state republishes itself with CheckInTreeContainer
                // true, so nodes with a different ElementIdx fall back to notSelected.
                if (selectionState == SelectionState.Selected)
                {
                    _eventAggregator.GetEvent<SelectedElementChangedEvent>().Publish(new SelectedElementChangedEvent()
                    {
                        SelectedElementIdx = ElementIdx,
                        Element = Element,
                        Container = this,
                        CheckInTreeContainer = true,
                    });
                }

                return;
            }


            //reset element selection and can stop here
            if (obj.CMD == spezialCommand.clear)
            {
                // On clear, the node whose ElementIdx is 1 becomes Selected and every other node
                // becomes unselected.
                if (ElementIdx == 1)
                {
                    setSelectionState(SelectionState.Selected);
                    return;
                }
                setSelectionState(SelectionState.notSelected);
                return;
            }


            // Find mapping for current comId and slot
            IoMappingContainer mapping = null;
            SafeIoMappingContainer safeMapping = null;

            // IsSaveMapping picks safe or plain IO mappings. A mapping matches when its ComId
            // equals the event's and it holds an entry for this element on the event's slot, the
            // entry's DatasetElementIdx being ElementIdx - 1 (zero-based). Non-leaf nodes, with
            // ElementIdx -1, look for -2.
            if (IsSaveMapping)
            {
                safeMapping = DeviceContainer.LBus2Config.SafeIoMappings.FirstOrDefault(m => m.ComId == obj.ComID && m.SafeElementMappings.FirstOrDefault(e => e.DatasetElementIdx == ElementIdx - 1 && e.IoSlot == obj.Slot) != null);
            }
            else
            {
                mapping = DeviceContainer.LBus2Config.IoMappings.FirstOrDefault(m => m.ComId == obj.ComID && m.ElementMappings.FirstOrDefault(e => e.DatasetElementIdx == ElementIdx - 1 && e.IoSlot == obj.Slot) != null);
            }

            //if currenty selected element is displayed in element tree
            //check if current element is included in selected mapping

            ElementMappingContainer mappingItem = null;
            SafeElementMappingContainer safeMappingItem = null;


            // The entry is searched again inside the found mapping to read its IoOffset; only one
            // of the two lookups above ran, so at most one item is set.
            if (mapping != null)
            {
                mappingItem = mapping.ElementMappings.FirstOrDefault(e => e.DatasetElementIdx == ElementIdx - 1 && e.IoSlot == obj.Slot);
            }

            if (safeMapping != null)
            {
                safeMappingItem = safeMapping.SafeElementMappings.FirstOrDefault(e => e.DatasetElementIdx == ElementIdx - 1 && e.IoSlot == obj.Slot);
            }



            // -1 marks that no mapping entry covers this element on the slot.
            int startOffset = -1;
            if (mappingItem != null)
            {
                startOffset = mappingItem.IoOffset;
            }

            if (safeMappingItem != null)
            {
                startOffset = safeMappingItem.IoOffset;
            }




            if (startOffset >= 0)
            {
                // The element's range runs from startOffset up to, but excluding, startOffset plus
                // getDataTypeLength: an INT16 entry at offset 32 covers 32 to 47, so event offset
                // 40 selects it and 48 does not; unknown types give length 0 and never match.
                int endOffset = startOffset + getDataTypeLength();

                // User do it by hand -> select ios of Element
                if (IsElement && IsMapped && obj != null && (obj.Offset >= startOffset && obj.Offset < endOffset))
                {
                    // Requires a leaf that is flagged as mapped; dataset and array nodes always
                    // fall through to notSelected.
                    setSelectionState(SelectionState.simpleSelected);

                    // Publishing with CheckInTreeContainer false lets OnSelectedElementChanged
                    // promote the node with this ElementIdx to Selected and demote other selected
                    // nodes to simpleSelected.
                    _eventAggregator.GetEvent<SelectedElementChangedEvent>().Publish(new SelectedElementChangedEvent()
                    {
                        SelectedElementIdx = ElementIdx,
                        Element = Element,
                        Container = this,
                        CheckInTreeContainer = false,
                    });
                    return;
                }
                setSelectionState(SelectionState.notSelected);
            }
            else
            {
                setSelectionState(SelectionState.notSelected);
                return;
            }

        }

        /// <summary>
        /// Command handler for a click in the tree: nodes with another ElementIdx drop their
        /// selection, while nodes sharing it, such as all non-leaf nodes at -1, keep theirs; this
        /// node then shows as Selected.
        /// </summary>
        private void OnSelected(object obj)
        {
            _eventAggregator.GetEvent<SelectedElementChangedEvent>().Publish(new SelectedElementChangedEvent()
            {
                SelectedElementIdx = ElementIdx,
                Element = Element,
                Container = this,
                CheckInTreeContainer = true
            });
            setSelectionState(SelectionState.Selected);
        }


        /// <summary>
        /// Two modes: with CheckInTreeContainer true, every node whose ElementIdx differs is
        /// cleared; with false, only nodes that are already selected react, becoming Selected on a
        /// matching index and simpleSelected otherwise.
        /// </summary>
        private void OnSelectedElementChanged(SelectedElementChangedEvent eventArgs)
        {
            if (eventArgs.CheckInTreeContainer)
            {

                if (eventArgs.SelectedElementIdx != ElementIdx)
                {
                    setSelectionState(SelectionState.notSelected);
                }

                return;
            }
            else
            {
                if (IsSelected)
                {

                    if (eventArgs.SelectedElementIdx == ElementIdx)
                    {
                        setSelectionState(SelectionState.Selected);
                    }
                    else
                    {
                        setSelectionState(SelectionState.simpleSelected);
                    }

                    return;
                }
            }
        }

        #endregion

        #region TreeUpdate

        /// <summary>
        /// Keeps HasErrorChanged subscriptions in step with ArrayElements; only Add and Remove
        /// actions wire or unwire handlers.
        /// </summary>
        private void ArrayElements_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {

            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                for (int i = 0; i < e.NewItems.Count; i++)
                {
                    (e.NewItems[i] as TreeElementContainer).HasErrorChanged += container_HasErrorChanged; ;

                }
            }

            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                for (int i = 0; i < e.OldItems.Count; i++)
                {
                    (e.OldItems[i] as TreeElementContainer).HasErrorChanged -= container_HasErrorChanged;
                }
            }
        }

        /// <summary>
        /// Recomputes this node's error flag from its slots or its children; leaf nodes, being
        /// neither array nor dataset, are left unchanged.
        /// </summary>
        private void container_HasErrorChanged()
        {
            if (IsArray)
            {
                HasError = ArrayElements.Any(e => e.HasError);
            }
            else if (IsDataset)
            {
                HasError = Children.Any(e => e.HasError);
            }
        }

        /// <summary>
        /// Same wiring as for ArrayElements, applied to Children.
        /// </summary>
        private void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                for (int i = 0; i < e.NewItems.Count; i++)
                {
                    (e.NewItems[i] as TreeElementContainer).HasErrorChanged += container_HasErrorChanged; ;

                }
            }

            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                for (int i = 0; i < e.OldItems.Count; i++)
                {
                    (e.OldItems[i] as TreeElementContainer).HasErrorChanged -= container_HasErrorChanged;
                }
            }
        }

        /// <summary>
        /// Length per TRDP type name, used for the offset range in OnSelectElement: BOOL8 gives 1,
        /// ANTIVALENT8 gives 2, the other listed types give the number in their name, and any other
        /// name, including nested dataset ids, gives 0.
        /// </summary>
        public int getDataTypeLength()
        {
            switch (Type)
            {
                case "BITSET8":
                    return 8;
                case "BOOL8":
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
        #endregion
    }
}
