/*
 * Drives the dataset editor, where a scratch ElementContainer holds the fields being typed. Add,
 * Update and Delete turn those fields into changes of the DataSetContainer, then apply the dataset
 * and the device after resetting the safety checksum. Selecting an element copies it into the
 * scratch element and marks that copy clean, so IsDirty afterwards reflects only the user's edits.
 * New elements go after the furthest-reaching existing element, with lengths from the type table
 * or, for nested datasets, the whole dataset length. The diagnostic port adds the dataset to, or
 * removes it from, the device's diagnostic datasets.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container;
using Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Helper;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Content
{
    /// <summary>
    /// The ViewModel of one dataset: edits its elements (add, update, clear, delete) and its
    /// diagnostic port. Offsets are in bits and follow from the elements before.
    /// </summary>
    public class DatasetViewModel : TdbSil2BaseViewModel, IDatasetViewModel, IDataErrorInfo
    {
        /// <summary>
        /// The device supplies nested types, diagnostics and the checksum. The dataset is the one
        /// being edited. The selected element is null while a new element is being entered.
        /// </summary>
        private DeviceContainer _deviceContainer;
        private DataSetContainer _dataSetContainer;
        private ElementContainer _selectedElement;
        // the element information that is currently edited in the GUI
        private ElementContainer _editElement;

        public DatasetViewModel()
        {
            // Add and Update are blocked only by validation errors; Add checks name and type
            // itself when it runs.
            AddCommand = new RelayCommand(OnAddCommand, OnCanAddOrUpdate);
            UpdateCommand = new RelayCommand(OnUpdateCommand, OnCanAddOrUpdate);
            ClearCommand = new RelayCommand(OnClearCommand);
            DeleteCommand = new RelayCommand(OnDeleteCommand);

            // Creates the scratch element before any binding reads ElementName and the other edit
            // properties, which dereference it without a null check.
            setEditElement(null);
        }

        #region Properties

        public ICommand AddCommand { get; set; }
        public ICommand UpdateCommand { get; set; }
        public ICommand ClearCommand { get; set; }
        public ICommand DeleteCommand { get; set; }

        public override string MenuEntryName
        {
            get { return _dataSetContainer == null ? "DataSet" : _dataSetContainer.Ident; }
        }

        public DeviceContainer DeviceContainer
        {
            get { return _deviceContainer; }
            set
            {
                if (value != _deviceContainer)
                {
                    _deviceContainer = value;
                    OnPropertyChanged("DeviceContainer");
                    // TypeList draws on the device's datasets, so it changes together with the
                    // device.
                    OnPropertyChanged("TypeList");
                }
            }
        }

        public DataSetContainer DataSetContainer
        {
            get { return _dataSetContainer; }
            set
            {
                if (value != _dataSetContainer)
                {
                    _dataSetContainer = value;
                    // Clearing the selection also resets the scratch element, so no edits carry
                    // over from the previous dataset.
                    SelectedElement = null;
                    OnPropertyChanged("DataSetContainer");
                    OnPropertyChanged("TypeList");
                    OnPropertyChanged("DiagPortType");
                }
            }
        }

        /// <summary>
        /// The built-in types, then every other dataset of the device as a nested type.
        /// </summary>
        public List<TdbDataType> TypeList
        {
            get
            {
                // Built anew each time it is read, as a new list with the built-in types copied
                // into it.
                var list = new List<TdbDataType>(TdbDataTypeCollection.TdbDataTypeList);
                // The edited dataset is left out, so an element can't take its own dataset as its
                // type.
                if (DeviceContainer != null)
                    list.AddRange(DeviceContainer.DataSets
                        .Where(ds => DataSetContainer == null || ds.Id != DataSetContainer.Id)
                        .Select(ds => TdbDataTypeCollection.GetDataTypeByDatasetId(ds.Id, ds.Name)));
                return list;
            }
        }

        public ElementContainer SelectedElement
        {
            get { return _selectedElement; }
            set
            {
                // Loads the selection into the scratch element; null loads a blank UINT8 element
                // instead.
                _selectedElement = value;
                setEditElement(_selectedElement);
                OnPropertyChanged("SelectedElement");
                OnPropertyChanged("HasSelectedItem");
                OnPropertyChanged("HeaderIdent");
            }
        }

        public bool HasSelectedItem
        {
            get { return SelectedElement != null; }
        }

        public string HeaderIdent
        {
            get { return HasSelectedItem ? "Selected Element" : "New Element"; }
        }

        public string ElementName
        {
            get { return _editElement.Name; }
            set
            {
                if (value != _editElement.Name)
                {
                    _editElement.Name = value;
                    OnPropertyChanged("ElementName");
                    AnnounceModification();
                }
            }
        }

        public TdbDataType ElementType
        {
            get { return _editElement.Type; }
            set
            {
                if (value != _editElement.Type)
                {
                    _editElement.Type = value;
                    OnPropertyChanged("ElementType");
                    AnnounceModification();
                }
            }
        }

        public uint ArraySize
        {
            get { return _editElement.ArraySize; }
            set
            {
                if (value != _editElement.ArraySize)
                {
                    _editElement.ArraySize = value;
                    OnPropertyChanged("ArraySize");
                    AnnounceModification();
                }
            }
        }

        /// <summary>
        /// The selected element's offset, or the offset a new element gets.
        /// </summary>
        public int ElementOffset
        {
            // Returns the stored offset for a selected element; otherwise it is recomputed on each
            // read from the current elements and the chosen type.
            get { return HasSelectedItem ? SelectedElement.Offset : NextOffset(); }
        }

        public float ElementScale
        {
            get { return _editElement.Scale; }
            set
            {
                if (value != _editElement.Scale)
                {
                    _editElement.Scale = value;
                    OnPropertyChanged("ElementScale");
                    AnnounceModification();
                }
            }
        }

        public string ElementUnit
        {
            get { return _editElement.Unit; }
            set
            {
                if (value != _editElement.Unit)
                {
                    _editElement.Unit = value;
                    OnPropertyChanged("ElementUnit");
                    AnnounceModification();
                }
            }
        }

        public IEnumerable<DiagnosticPortType> DiagPortTypeList
        {
            get { return Enum.GetValues(typeof(DiagnosticPortType)).Cast<DiagnosticPortType>().Distinct(); }
        }

        /// <summary>
        /// None takes the dataset out of the diagnostic datasets; any other port makes it one.
        /// </summary>
        public DiagnosticPortType DiagPortType
        {
            // A dataset not flagged as diagnostic reads None, whatever port it has stored.
            get { return _dataSetContainer != null && _dataSetContainer.IsDiagnostic ? _dataSetContainer.DiagPortType : DiagnosticPortType.None; }
            set
            {
                // Because the comparison goes through the getter, picking None on a non-diagnostic
                // dataset does nothing. DeviceContainer must be set, since it is used unchecked
                // below.
                if (_dataSetContainer == null || value == DiagPortType)
                    return;

                DeviceContainer.ResetSafetyChecksum();
                _dataSetContainer.DiagPortType = value;
                _dataSetContainer.IsDiagnostic = value != DiagnosticPortType.None;
                if (_dataSetContainer.IsDiagnostic)
                {
                    // Checked first so that switching from one port to another doesn't add the
                    // dataset twice.
                    if (!DeviceContainer.DiagnosticDatasets.Contains(_dataSetContainer))
                        DeviceContainer.AddDiagnosticDataset(_dataSetContainer);
                }
                else
                {
                    DeviceContainer.RemoveDiagnosticDataset(_dataSetContainer);
                    // Turning diagnostics off also drops the dataset's entry from the diagnostics
                    // configuration, then re-applies that configuration. The removal is skipped
                    // when no entry carries this dataset's ID.
                    var diag = DeviceContainer.LBus2Config.Diagnostics.FirstOrDefault(d => d.DatasetId == _dataSetContainer.Id);
                    if (diag != null)
                        DeviceContainer.LBus2Config.Diagnostics.Remove(diag);
                    DeviceContainer.LBus2Config.ApplyDiagnostics();
                }
                if (MenuEntry != null)
                    MenuEntry.Icon = _dataSetContainer.IsDiagnostic ? ImageDefinitions.ed_Diagnostic : ImageDefinitions.ed_Edit;
                OnPropertyChanged("DiagPortType");
            }
        }

        public bool IsEditModified
        {
            get { return _editElement.IsDirty; }
        }

        public bool IsUpdateEnabled
        {
            get { return HasSelectedItem && IsEditModified; }
        }

        public Brush IsModifiedBrush
        {
            // White while the scratch element matches what was loaded, and the modified color once
            // any field differs.
            get { return !_editElement.IsDirty ? Brushes.White : TrdpColors.GetBrush(TrdpColorKey.IsModified, false); }
        }

        #endregion

        #region Commands

        protected override void OnErrorCounterUpdate(int value)
        {
            // Validation errors gate Add and Update, so both re-query their guard when the count
            // changes.
            base.OnErrorCounterUpdate(value);
            ((RelayCommand)AddCommand).RaiseCanExecuteChanged(null);
            ((RelayCommand)UpdateCommand).RaiseCanExecuteChanged(null);
        }

        private bool OnCanAddOrUpdate(object arg)
        {
            return ErrorCounter == 0;
        }

        protected void OnAddCommand(object sender)
        {
            // The name and type are checked here rather than in the guard, so the user gets an
            // error result instead of a disabled button.
            if (string.IsNullOrEmpty(ElementName) || ElementType == null)
            {
                Inform(ResultCondition.Error, "Can't add element: name and type are required", true);
                return;
            }

            // Dataset changes affect the safety checksum.
            DeviceContainer.ResetSafetyChecksum();

            var element = new ElementContainer(NewEntity());
            // Computed before the element is added, so the new element is not counted in its own
            // offset.
            element.Offset = NextOffset();
            // ApplyChanges runs on the element, then on the dataset, and then the device applies
            // all datasets, going from innermost to outermost.
            element.ApplyChanges();
            DataSetContainer.AddElement(element);
            DataSetContainer.ApplyChanges();
            DeviceContainer.ApplyDatasets();

            Inform(ResultCondition.Success, string.Format("Element {0} added", element.Name), true);
            // Returns the form to a blank new element, ready for the next entry.
            SelectedElement = null;
        }

        protected void OnUpdateCommand(object sender)
        {
            if (!HasSelectedItem)
                return;

            DeviceContainer.ResetSafetyChecksum();

            var element = new ElementContainer(NewEntity());
            // The replacement keeps the selected element's offset and position; only the edited
            // fields come from the form.
            element.Offset = SelectedElement.Offset;
            element.Position = SelectedElement.Position;
            element.ApplyChanges();
            DataSetContainer.UpdateElement(SelectedElement, element);
            DataSetContainer.ApplyChanges();
            DeviceContainer.ApplyDatasets();

            Inform(ResultCondition.Success, string.Format("Element {0} updated", element.Name), true);
            // Selecting the replacement reloads it into the scratch element, which marks the form
            // clean again.
            SelectedElement = element;
        }

        protected void OnClearCommand(object sender)
        {
            Inform_Cleanup();
            RefreshInfoList();
            // Drops the selection, which also discards any unapplied edits in the form.
            SelectedElement = null;
        }

        protected void OnDeleteCommand(object sender)
        {
            if (!HasSelectedItem)
                return;

            DeviceContainer.ResetSafetyChecksum();
            DataSetContainer.RemoveElement(SelectedElement);
            DataSetContainer.ApplyChanges();
            DeviceContainer.ApplyDatasets();
            // Clearing the selection resets the form to a new element whose offset follows the
            // remaining elements.
            SelectedElement = null;
        }

        #endregion

        #region private Methods

        /// <summary>
        /// Builds the stored element from the form; ElementType must not be null, since its Ident
        /// is read.
        /// </summary>
        private Element NewEntity()
        {
            return new Element
            {
                Name = ElementName,
                Type = ElementType.Ident,
                ArraySize = ArraySize,
                Scale = ElementScale,
                Unit = ElementUnit,
            };
        }

        /// <summary>
        /// The first bit after the element that ends last. Byte-sized types start on a byte.
        /// </summary>
        private int NextOffset()
        {
            if (DataSetContainer == null)
                return 0;

            int next = 0;
            // Takes the furthest end over all elements rather than the end of the last one, and an
            // array size of 0 counts as 1. For example, a 16-bit element at 0 with array size 3
            // ends at 48, and a 1-bit element at 48 with size 0 ends at 49, so next is 49.
            foreach (var e in DataSetContainer.Elements)
                next = Math.Max(next, e.Offset + BitLength(e.Type) * (int)Math.Max(1, e.ArraySize));

            // For a type of 8 bits or more, 49 rounds up to 56 (8 - 49 % 8 = 7). A type under 8
            // bits, or no type at all, stays at 49.
            if (ElementType != null && BitLength(ElementType) >= 8 && next % 8 != 0)
                next += 8 - next % 8;
            return next;
        }

        private int BitLength(TdbDataType type)
        {
            if (type == null)
                return 0;
            // Type IDs above MAX_TYPE_ID are looked up as dataset IDs among the device's datasets;
            // a dataset that isn't found counts as zero bits.
            if (type.TypeID > TdbDataTypeCollection.MAX_TYPE_ID && DeviceContainer != null)
            {
                // A nested dataset takes its whole length.
                var nested = DeviceContainer.DataSets.FirstOrDefault(ds => ds.Id == type.TypeID);
                // The dataset length is multiplied by 8 so it matches the bit lengths used for the
                // other types.
                return nested == null ? 0 : (int)DataSetHelper.GetDataSetLength(nested.Entity, DeviceContainer.Entity) * 8;
            }
            return (int)DataSetHelper.GetBitLengthFromType(type.Ident);
        }

        private void setEditElement(ElementContainer element)
        {
            // Created once and reused; later calls only overwrite its fields.
            if (_editElement == null)
                _editElement = new ElementContainer(new Element { Type = "UINT8", ArraySize = 1, Scale = 1 });

            if (element == null)
                element = new ElementContainer(new Element { Name = string.Empty, Type = "UINT8", ArraySize = 1, Scale = 1 });

            // The values go through the property setters so the view is notified of each field.
            ElementName = element.Name;
            // Picks the matching instance from TypeList so the type selector finds it among its
            // items. If none matches, the element's own type object is used.
            ElementType = TypeList.FirstOrDefault(t => t.Equals(element.Type)) ?? element.Type;
            ArraySize = element.ArraySize;
            ElementScale = element.Scale;
            ElementUnit = element.Unit;

            // Takes the loaded values as the clean state, so IsEditModified stays false until the
            // user edits a field.
            _editElement.ApplyChanges();
            AnnounceModification();
            // The offset depends on the selection, so it is re-raised on every load.
            OnPropertyChanged("ElementOffset");
        }

        private void AnnounceModification()
        {
            OnPropertyChanged("IsEditModified");
            OnPropertyChanged("IsUpdateEnabled");
            OnPropertyChanged("IsModifiedBrush");
        }

        /// <summary>
        /// The whole-object error is always empty; only the indexer reports problems.
        /// </summary>
        public string Error
        {
            get { return string.Empty; }
        }

        public string this[string columnName]
        {
            get
            {
                // Only ElementName and ArraySize are validated; every other property reports no
                // error.
                switch (columnName)
                {
                    case "ElementName":
                        return string.IsNullOrEmpty(ElementName) ? "Name is required" : string.Empty;
                    case "ArraySize":
                        return ArraySize == 0 ? "Array size has to be at least 1" : string.Empty;
                }
                return string.Empty;
            }
        }

        #endregion
    }
}
