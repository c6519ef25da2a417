/*
 * Edits the elements of one data set through form fields that mirror the selected element.
 * Selecting an element copies its values into the fields. Add appends a new element at the next
 * free bit offset, while Update and Delete change the list and then lay every element out again
 * from offset 0. Offsets come from TypeBitLength and AlignedOffset. After each edit FinishEdit
 * applies the changes, resets the device's safety checksum and clears the selection.
 * DeviceContainer and DataSetContainer must be set before a command runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Container;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
    /// <summary>
    /// Edits the elements of one data set: add, update, delete and clear. An element type may be
    /// a built-in type or another data set (nesting); a set that already includes this one is not
    /// offered, so no cycle can be built.
    /// </summary>
    public class DatasetViewModel : TdbBaseViewModel, IDatasetViewModel
    {
        /// <summary>
        /// Depth limit passed to the helper that collects the data sets which include this one.
        /// </summary>
        private const int MaxDepth = 5;

        private DeviceContainer _deviceContainer;
        private DataSetContainer _dataSetContainer;
        private ElementContainer _selectedElement;
        private string _elementName;
        private TdbDataType _elementType;
        private uint _arraySize = 1;
        private float _elementScale = 1;
        private string _elementUnit;

        public DatasetViewModel()
        {
            // Add and Update stay disabled while any binding reports a validation error, counted
            // in ErrorCounter by ViewValidation. Update and Delete also need a selection, and
            // Clear is always enabled.
            AddCommand = new RelayCommand(OnAddCommand, o => ErrorCounter == 0);
            UpdateCommand = new RelayCommand(OnUpdateCommand, o => ErrorCounter == 0 && SelectedElement != null);
            DeleteCommand = new RelayCommand(OnDeleteCommand, o => SelectedElement != null);
            ClearCommand = new RelayCommand(OnClearCommand);
        }

        public ICommand AddCommand { get; private set; }
        public ICommand UpdateCommand { get; private set; }
        public ICommand DeleteCommand { get; private set; }
        public ICommand ClearCommand { get; private set; }

        /// <summary>
        /// Without a data set the name is "DataSet", which HeaderIdent then prefixes with "DataSet
        /// ".
        /// </summary>
        public override string MenuEntryName => DataSetContainer != null ? DataSetContainer.Ident : "DataSet";

        public string HeaderIdent => "DataSet " + MenuEntryName;

        public DeviceContainer DeviceContainer
        {
            get { return _deviceContainer; }
            set
            {
                _deviceContainer = value;
                OnPropertyChanged("DeviceContainer");
                // DataTypes depends on the device's data sets, so the view must read its list
                // again.
                OnPropertyChanged("DataTypes");
            }
        }

        public DataSetContainer DataSetContainer
        {
            get { return _dataSetContainer; }
            set
            {
                _dataSetContainer = value;
                OnPropertyChanged("DataSetContainer");
                OnPropertyChanged("Elements");
                OnPropertyChanged("DataTypes");
                OnPropertyChanged("HeaderIdent");
                // The old selection belongs to the previous set. Clearing it also disables Update
                // and Delete, while the form fields keep their last values.
                SelectedElement = null;
            }
        }

        public ObservableCollection<ElementContainer> Elements => DataSetContainer?.Elements;

        /// <summary>
        /// The built-in types, then every other data set that does not include this one.
        /// </summary>
        public List<TdbDataType> DataTypes
        {
            get
            {
                // A new list is built on each read, starting from a copy of the built-in types.
                // Without a device or a set, only these are offered.
                var list = new List<TdbDataType>(TdbDataTypeCollection.TdbDataTypeList);
                if (DeviceContainer == null || DataSetContainer == null)
                    return list;
                var included = new List<int>();
                DatasetsHelper.getIncludedDatasets(DeviceContainer.DataSets.ToList(), DataSetContainer, MaxDepth, included);
                foreach (var ds in DeviceContainer.DataSets)
                {
                    // This set itself is left out too, so an element can never have its own set as
                    // its type.
                    if (ds.Id != DataSetContainer.Id && !included.Contains((int)ds.Id))
                        list.Add(TdbDataTypeCollection.GetDataTypeByDatasetId(ds.Id, ds.Ident));
                }
                return list;
            }
        }

        public ElementContainer SelectedElement
        {
            get { return _selectedElement; }
            set
            {
                _selectedElement = value;
                OnPropertyChanged("SelectedElement");
                if (value != null)
                {
                    ElementName = value.Name;
                    // The type is looked up in DataTypes by TypeID and Ident, then by TypeID
                    // alone, so the selection is normally an object from the offered list. The
                    // element's own type object is used only when neither lookup matches.
                    ElementType = DataTypes.FirstOrDefault(t => t.TypeID == value.Type.TypeID && t.Ident == value.Type.Ident)
                                  ?? DataTypes.FirstOrDefault(t => t.TypeID == value.Type.TypeID) ?? value.Type;
                    ArraySize = value.ArraySize;
                    ElementScale = value.Scale;
                    ElementUnit = value.Unit;
                }
                // ElementOffset depends on the selection: it gives the selected element's offset,
                // or NextOffset when nothing is selected.
                OnPropertyChanged("ElementOffset");
                ((RelayCommand)UpdateCommand).RaiseCanExecuteChanged();
                ((RelayCommand)DeleteCommand).RaiseCanExecuteChanged();
            }
        }

        public string ElementName
        {
            get { return _elementName; }
            set { _elementName = value; OnPropertyChanged("ElementName"); }
        }

        public TdbDataType ElementType
        {
            get { return _elementType; }
            set { _elementType = value; OnPropertyChanged("ElementType"); }
        }

        public uint ArraySize
        {
            get { return _arraySize; }
            set { _arraySize = value; OnPropertyChanged("ArraySize"); }
        }

        /// <summary>
        /// Bit offset of the selected element, or of the next element to be added.
        /// </summary>
        public int ElementOffset => SelectedElement != null ? SelectedElement.Offset : NextOffset();

        public float ElementScale
        {
            get { return _elementScale; }
            set { _elementScale = value; OnPropertyChanged("ElementScale"); }
        }

        public string ElementUnit
        {
            get { return _elementUnit; }
            set { _elementUnit = value; OnPropertyChanged("ElementUnit"); }
        }

        /// <summary>
        /// Only Add and Update depend on ErrorCounter, so only they are asked to re-check
        /// CanExecute.
        /// </summary>
        protected override void OnErrorCounterUpdate(int value)
        {
            base.OnErrorCounterUpdate(value);
            ((RelayCommand)AddCommand).RaiseCanExecuteChanged();
            ((RelayCommand)UpdateCommand).RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Bit length of one element of the given type; a nested data set counts in whole bytes.
        /// </summary>
        private uint TypeBitLength(TdbDataType type)
        {
            // A TypeID above MAX_TYPE_ID is a data set id, and an unknown id yields length 0.
            // ApplyChanges runs first so the length is taken from the set's current edits.
            if (type.TypeID > TdbDataTypeCollection.MAX_TYPE_ID)
            {
                var ds = DeviceContainer.DataSets.FirstOrDefault(d => d.Id == type.TypeID);
                if (ds == null)
                    return 0;
                ds.ApplyChanges();
                return Helper.DataSetHelper.GetDataSetLength(ds.Entity, DeviceContainer.Entity);
            }
            return Helper.DataSetHelper.GetBitLengthFromType(type.Ident);
        }

        private int NextOffset()
        {
            // Offsets grow from the last element. For example, a last element at offset 16 with a
            // 16-bit type and array size 3 gives a next offset of 16 + 16 * 3 = 64. An array size
            // of 0 counts as 1.
            if (DataSetContainer == null || DataSetContainer.Elements.Count == 0)
                return 0;
            var last = DataSetContainer.Elements.Last();
            return last.Offset + (int)(TypeBitLength(last.Type) * Math.Max(1u, last.ArraySize));
        }

        /// <summary>
        /// Elements of 8 bits or more start on a byte boundary.
        /// </summary>
        private int AlignedOffset(int offset, TdbDataType type)
        {
            // Example: offset 13 with a 16-bit type gives 13 % 8 = 5, so 3 is added and the
            // element starts at 16. A type under 8 bits stays at 13.
            if (TypeBitLength(type) >= 8 && offset % 8 != 0)
                offset += 8 - offset % 8;
            return offset;
        }

        private Element BuildElement(int offset)
        {
            // A nested data set type is stored as its id in decimal text; a built-in type is
            // stored by its Ident.
            return new Element
            {
                Name = ElementName,
                Type = ElementType.TypeID > TdbDataTypeCollection.MAX_TYPE_ID ? ElementType.TypeID.ToString() : ElementType.Ident,
                ArraySize = ArraySize,
                Scale = ElementScale,
                Unit = ElementUnit,
                Offset = offset
            };
        }

        private bool CheckInput()
        {
            // Checks run in the order name, type, array size, and only the first failure is
            // reported. Scale and unit are not checked.
            if (string.IsNullOrWhiteSpace(ElementName))
            {
                Inform(ResultCondition.Error, "Element name is missing", true);
                return false;
            }
            if (ElementType == null)
            {
                Inform(ResultCondition.Error, "Element type is missing", true);
                return false;
            }
            if (ArraySize == 0)
            {
                Inform(ResultCondition.Error, "Array size must be at least 1", true);
                return false;
            }
            return true;
        }

        private void OnAddCommand(object obj)
        {
            if (!CheckInput())
                return;
            var appProperties = ServiceLocator.Instance.Resolve<AppProperties>();
            // The element limit comes from AppProperties. A Sil0 target uses the Sil0 value; any
            // other target, or none, uses the Sil2 value. With a maximum of 10, an 11th element is
            // refused.
            int max = DeviceContainer.TargetDevice != null && DeviceContainer.TargetDevice.Type == TargetDevice.Sil0
                ? appProperties.MaxCountDatasetsElementsSil0 : appProperties.MaxCountDatasetsElementsSil2;
            if (DataSetContainer.Elements.Count >= max)
            {
                Inform(ResultCondition.Error, "Can't add element. Reached maximum number of elements (" + max + ")", true);
                return;
            }
            // The new element goes behind the last one, aligned for its own type.
            var element = new ElementContainer(BuildElement(AlignedOffset(NextOffset(), ElementType)));
            DataSetContainer.AddElement(element);
            FinishEdit("Element " + element.Name + " added");
        }

        private void OnUpdateCommand(object obj)
        {
            if (SelectedElement == null || !CheckInput())
                return;
            // The rebuilt element keeps the old offset, aligned for the new type, and the old list
            // position. RecalculateOffsets then moves the elements behind it if its size changed.
            var element = new ElementContainer(BuildElement(AlignedOffset(SelectedElement.Offset, ElementType)));
            element.Position = SelectedElement.Position;
            DataSetContainer.UpdateElement(SelectedElement, element);
            RecalculateOffsets();
            FinishEdit("Element " + element.Name + " updated");
        }

        private void OnDeleteCommand(object obj)
        {
            if (SelectedElement == null)
                return;
            DataSetContainer.RemoveElement(SelectedElement);
            // Laying out the remaining elements again closes the gap left by the deleted one.
            RecalculateOffsets();
            FinishEdit("Element deleted");
        }

        private void OnClearCommand(object obj)
        {
            // Setting the selection to null also disables Update and Delete and refreshes
            // ElementOffset to the next free offset.
            SelectedElement = null;
            ElementName = string.Empty;
            ElementType = null;
            ArraySize = 1;
            ElementScale = 1;
            ElementUnit = string.Empty;
            Inform_Cleanup();
        }

        /// <summary>
        /// Lays the elements out again one after the other, so a changed size moves the ones behind it.
        /// </summary>
        private void RecalculateOffsets()
        {
            // Example: an element of a 1-bit type with array size 3 is placed at 0, so the running
            // offset becomes 3. A following 16-bit element is aligned to 8, and the next offset
            // becomes 24.
            int offset = 0;
            foreach (var element in DataSetContainer.Elements)
            {
                offset = AlignedOffset(offset, element.Type);
                element.Offset = offset;
                offset += (int)(TypeBitLength(element.Type) * Math.Max(1u, element.ArraySize));
            }
        }

        private void FinishEdit(string message)
        {
            // Elements are applied before their data set, then the device's checksum is reset and
            // its data sets are applied. Clearing the selection and raising ElementOffset leave
            // the form ready for the next Add.
            foreach (var element in DataSetContainer.Elements)
                element.ApplyChanges();
            DataSetContainer.ApplyChanges();
            DeviceContainer.ResetSafetyChecksum();
            DeviceContainer.ApplyDatasets();
            SelectedElement = null;
            OnPropertyChanged("ElementOffset");
            Inform(ResultCondition.Success, message, true);
        }
    }
}
