/*
 * Lets the user inspect and edit the filter parameter string of one selected LBus2 device.
 * Selecting a device copies its Parameter into a working string and rebuilds several grids: a
 * 32-column bit header, input and output bit maps with each cell coloured by the data item
 * covering that bit, and a row of combo boxes built from the device's filter constants. Choosing
 * an entry in a combo box rewrites one byte of the working string. Apply writes the string back to
 * the device, and Restore copies the device's value back into it. Both commands reset the safety
 * checksum on DeviceContainer first, so DeviceContainer and SelectedDevice must be set before
 * either runs. A design-time class exposes only Parameter.
 */
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Container;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
    public class LBusSubdevicesViewModel : TdbBaseViewModel, ILBusSubdevicesViewModel
    {
        /// <summary>
        /// Device whose data drives every view; null means no selection, and the views are then
        /// built almost empty.
        /// </summary>
        private LBus2DeviceContainer _selectedDevice;
        private DeviceContainer _deviceContainer;
        /// <summary>
        /// Working copy of the device's parameter string; it differs from SelectedDevice.Parameter
        /// while there are edits not yet applied.
        /// </summary>
        private string _parameter;

        private bool _ActualItem_IsExistConfigFilter;
        /// <summary>
        /// Starts true and this class never assigns it; PrepareEAModuleViewArea only re-raises its
        /// notification.
        /// </summary>
        private bool _ActualItem_IsEnableConfigFilter = true;
        /// <summary>
        /// Combo box edited most recently; AssembleEditParameters patches only the byte at this
        /// box's ID.
        /// </summary>
        private ComboBoxItem _ActualItem_SelectedFilterComboBoxControl;

        //BusIf moduleview
        private ObservableCollection<DataPieceItem> _InputBitLine;
        /// <summary>
        /// One DataPieceItemLine per 32 bits; each line holds the same cell objects that are in the
        /// flat InputBitLine.
        /// </summary>
        private ObservableCollection<DataPieceItemLine> _InputBitLines;
        private ObservableCollection<DataPieceItem> _InputRowHeader;
        private ObservableCollection<DataPieceItem> _OutputBitLine;
        private ObservableCollection<DataPieceItemLine> _OutputBitLines;
        private ObservableCollection<DataPieceItem> _OutputRowHeader;

        /// <summary>
        /// Column header of 32 cells labelled 0 to 31, matching the 32 bits per row in the bit
        /// maps.
        /// </summary>
        private ObservableCollection<DataPieceItem> _EABitView_ColHeader;
        public ObservableCollection<ComboBoxItemLine> _EAFilterConfigView;
        private ObservableCollection<ComboBoxItem> _ActualItem_ConfigRowHeader;

        /// <summary>
        /// Raised with true each time the filter combo box collections gain items.
        /// </summary>
        public event Action<bool> ContentChanged;

        public LBusSubdevicesViewModel()
        {
            ApplyCommand = new RelayCommand(OnApplyCommand);
            RestoreCommand = new RelayCommand(OnRestoreCommand);
        }

        public Brush IsModifiedBrush
        {
            get
            {
                // Plain string inequality: any difference between the working copy and the device
                // value highlights the field, and an empty selection always yields white.
                if (HasSelectedItem && (SelectedDevice.Parameter != Parameter))
                    return TrdpColors.GetBrush(TrdpColorKey.IsModified);
                else
                    return Brushes.White;
            }
        }

        public override string MenuEntryName { get { return "LBus-Subdevices"; } }

        public DeviceContainer DeviceContainer
        {
            get
            {
                return _deviceContainer;
            }
            set
            {
                if (value != _deviceContainer)
                {
                    _deviceContainer = value;
                    OnPropertyChanged();
                }
            }
        }

        public LBus2DeviceContainer SelectedDevice
        {
            get
            {
                return _selectedDevice;
            }
            set
            {
                // Assigning null clears the selection and leaves the views empty. The order
                // matters: Parameter must be set before the views are rebuilt,
                // because the filter area reads the parameter string.
                if (value != _selectedDevice)
                {
                    _selectedDevice = value;
                    // A null selection forces the flag to false; otherwise the device decides
                    // whether filter config data exists.
                    ActualItem_IsExistConfigFilter = _selectedDevice != null ? _selectedDevice.IsExistFilterConfigData : false;
                    Parameter = _selectedDevice != null ? _selectedDevice.Parameter : null;
                    // Reads SelectedDevice, which is already assigned above, so the grids describe
                    // the new device.
                    PrepareEAModuleViewArea();
                    OnPropertyChanged();
                }
            }
        }

        public bool HasSelectedItem
        {
            get
            {
                return SelectedDevice != null;
            }
        }

        public bool IsApplyEnabled
        {
            get
            {
                // Example: if the device holds one string and the user has changed a single byte
                // in the working copy, the strings differ and Apply is enabled; restoring or
                // applying makes them equal again.
                return HasSelectedItem && (SelectedDevice.Parameter != Parameter);
            }
        }

        public string Parameter
        {
            get
            {
                return _parameter;
            }
            // Notifications are raised even when the value is unchanged, so IsApplyEnabled and
            // IsModifiedBrush re-evaluate after the device's own Parameter has changed, as in
            // OnApplyCommand.
            set
            {
                if (value != _parameter)
                {
                    _parameter = value;
                }

                OnPropertyChanged();
                OnPropertyChanged("IsApplyEnabled");
                OnPropertyChanged("IsModifiedBrush");
            }
        }


        public bool ActualItem_IsExistConfigFilter
        {
            get { return _ActualItem_IsExistConfigFilter; }
            set
            {
                if (_ActualItem_IsExistConfigFilter != value)
                {
                    _ActualItem_IsExistConfigFilter = value;
                    OnPropertyChanged("ActualItem_IsExistConfigFilter");
                }
            }
        }

        public bool ActualItem_IsEnableConfigFilter
        {
            get { return _ActualItem_IsEnableConfigFilter; }
            set
            {
                if (_ActualItem_IsEnableConfigFilter != value)
                {
                    _ActualItem_IsEnableConfigFilter = value;
                    OnPropertyChanged("ActualItem_IsEnableConfigFilter");
                }
            }
        }


        public ComboBoxItem ActualItem_SelectedFilterComboBoxControl
        {
            get { return _ActualItem_SelectedFilterComboBoxControl; }
            set
            {
                // No equality check: every assignment, including the same box, raises both
                // notifications.
                _ActualItem_SelectedFilterComboBoxControl = value;
                OnPropertyChanged("ActualItem_SelectedFilterComboBoxControl");
                OnPropertyChanged("ActualItem_ConfigRowHeader");
            }
        }

        public ICommand ApplyCommand { get; set; }

        public ICommand RestoreCommand { get; set; }
        /// <summary>
        /// The working string is copied to the device and then read back from it, so the working
        /// copy ends equal to whatever the device kept and IsApplyEnabled becomes false.
        /// ApplyChanges is then called on the device. The explicit notifications afterwards refresh
        /// bindings to SelectedDevice, which was not reassigned.
        /// </summary>
        private void OnApplyCommand(object sender)
        {
            DeviceContainer.ResetSafetyChecksum();
            SelectedDevice.Parameter = Parameter;
            Parameter = SelectedDevice.Parameter;
            SelectedDevice.ApplyChanges();

            OnPropertyChanged("Parameter");
            OnPropertyChanged("SelectedDevice");
            OnPropertyChanged("IsModifiedBrush");
            OnPropertyChanged("IsApplyEnabled");
        }

        /// <summary>
        /// Parameter is reset before the combo boxes are reconciled, because
        /// RestoreSelectedFilterComboBoxControl decodes the restored Parameter to find each box's
        /// byte.
        /// </summary>
        private void OnRestoreCommand(object sender)
        {
            DeviceContainer.ResetSafetyChecksum();
            Parameter = SelectedDevice.Parameter;
            RestoreSelectedFilterComboBoxControl();

            OnPropertyChanged("SelectedDevice");
            OnPropertyChanged("ActualItem_SelectedFilterComboBoxControl");
        }



        /// <summary>
        /// Three pairs of entries, one pair each for analogue, digital and diagnose values. In each
        /// pair the " / " entry uses the plain brush and the described entry uses the variant from
        /// GetBrush(key, true), which is the variant the bit map cells use.
        /// </summary>
        public LegendDescriptionContainer[] EADataItem_LegendList
        {
            get
            {
                List<LegendDescriptionContainer> list = new List<LegendDescriptionContainer>()
                {
                    new LegendDescriptionContainer(" / ", TrdpColors.GetBrush(TrdpColorKey.ValueAnalogue)),
                    new LegendDescriptionContainer("used / unused analogue value", TrdpColors.GetBrush(TrdpColorKey.ValueAnalogue, true)),

                    new LegendDescriptionContainer(" / ", TrdpColors.GetBrush(TrdpColorKey.ValueDigital)),
                    new LegendDescriptionContainer("used / unused digital value", TrdpColors.GetBrush(TrdpColorKey.ValueDigital, true)),

                    new LegendDescriptionContainer(" / ", TrdpColors.GetBrush(TrdpColorKey.ValueDiag)),
                    new LegendDescriptionContainer("used / unused diagnose value", TrdpColors.GetBrush(TrdpColorKey.ValueDiag, true)),

                };
                // A new array is built on every read.
                return list.ToArray();
            }
        }

        /*
         * BusInterfaceModule View
         */
        public ObservableCollection<DataPieceItem> InputBitLine
        {
            get { return _InputBitLine; }
            set { _InputBitLine = value; OnPropertyChanged("ActualItem_InputBitLine"); }
        }

        public ObservableCollection<DataPieceItemLine> InputBitLines
        {
            get { return _InputBitLines; }
            set { _InputBitLines = value; OnPropertyChanged("ActualItem_InputBitLines"); }
        }

        /// <summary>
        /// Read-only; it is replaced only when PrepareEAModuleViewArea writes the field through an
        /// out argument.
        /// </summary>
        public ObservableCollection<DataPieceItem> InputRowHeader
        {
            get { return _InputRowHeader; }
        }

        public ObservableCollection<DataPieceItem> OutputBitLine
        {
            get { return _OutputBitLine; }
            set { _OutputBitLine = value; OnPropertyChanged("ActualItem_OutputBitLine"); }
        }

        public ObservableCollection<DataPieceItemLine> OutputBitLines
        {
            get { return _OutputBitLines; }
            set { _OutputBitLines = value; OnPropertyChanged("ActualItem_OutputBitLines"); }
        }

        public ObservableCollection<DataPieceItem> OutputRowHeader
        {
            get { return _OutputRowHeader; }
        }

        // EAM view
        public ObservableCollection<DataPieceItem> EABitView_ColHeader
        {
            get { return _EABitView_ColHeader; }
        }

        public ObservableCollection<ComboBoxItemLine> EAFilterConfigView
        {
            get { return _EAFilterConfigView; }
            set { _EAFilterConfigView = value; OnPropertyChanged("EAFilterConfigView"); }
        }

        public ObservableCollection<ComboBoxItem> ActualItem_ConfigRowHeader
        {
            get { return _ActualItem_ConfigRowHeader; }
        }

        #region PrepareEAM_PopUpDisplay(LBus2DeviceContainer selectedDevice)
        /// <summary>
        /// Rebuilds every grid collection as a new instance. Because the fields are passed as out
        /// arguments, they are written directly, bypassing the setters, so the notifications are
        /// raised by hand after each step. With a null device, the result is the 32-cell header,
        /// empty config collections, and bit maps that hold only the blank row-header cell.
        /// </summary>
        private void PrepareEAModuleViewArea()
        {
            #region Prepare Header
            LBus2DeviceContainer selectedDevice = SelectedDevice;
            // Spaltenkopf erzeugen
            _EABitView_ColHeader = new ObservableCollection<DataPieceItem>();
            for (int j = 0; j < 32; j++)
            {
                _EABitView_ColHeader.Add(new DataPieceItem(j)
                {
                    Text = j.ToString(),
                    Foreground = TrdpColors.GetBrush(TrdpColorKey.GridHeaderForeground),
                    Background = TrdpColors.GetBrush(TrdpColorKey.GridHeaderBackground)
                }
                );
            }
            #endregion

            #region Tabelle der FilterWerte erzeugen
            // The new config row header is already stored in _ActualItem_ConfigRowHeader while its
            // items are added. SubscribeFilterConfigControlItem, which runs on each add, depends
            // on that, because it iterates the field.
            PrepareEAModuleConfigArea(selectedDevice, out _ActualItem_ConfigRowHeader, out _EAFilterConfigView);
            OnPropertyChanged("EAFilterConfigView");
            OnPropertyChanged("ActualItem_ConfigRowHeader");
            OnPropertyChanged("ActualItem_IsEnableConfigFilter");
            #endregion

            #region Input Data
            PrepareEAModuleOfType(true, selectedDevice, out _InputRowHeader, out _InputBitLine, out _InputBitLines);
            OnPropertyChanged("InputBitLine");
            OnPropertyChanged("InputBitLines");
            OnPropertyChanged("InputRowHeader");
            #endregion

            #region Output Data
            PrepareEAModuleOfType(false, selectedDevice, out _OutputRowHeader, out _OutputBitLine, out _OutputBitLines);
            OnPropertyChanged("OutputBitLine");
            OnPropertyChanged("OutputBitLines");
            OnPropertyChanged("OutputRowHeader");
            #endregion


            OnPropertyChanged("EABitView_ColHeader");
        }

        /// <summary>
        /// Builds InputByteLength or OutputByteLength times 8 cells, one per bit, and starts a new
        /// row every 32 bits. Example: 6 bytes give 48 cells in two lines of 32 and 16 cells, and
        /// the row header holds the blank cell followed by "0x0" and "0x20".
        /// </summary>
        private void PrepareEAModuleOfType(bool isInput, LBus2DeviceContainer eam
            , out ObservableCollection<DataPieceItem> RowHeader, out ObservableCollection<DataPieceItem> BitLine, out ObservableCollection<DataPieceItemLine> BitLines)
        {
            RowHeader = new ObservableCollection<DataPieceItem>();
            // The blank first entry comes before one label per row.
            RowHeader.Add(new DataPieceItem(0) { });

            BitLine = new ObservableCollection<DataPieceItem>();
            BitLines = new ObservableCollection<DataPieceItemLine>();

            if (eam != null)
            {
                int iByteLength;
                LBus2DeviceDataItem[] ldmi;

                if (isInput)
                {
                    iByteLength = eam.InputByteLength;
                    ldmi = eam.ListInputs.ToArray();
                }
                else
                {
                    iByteLength = eam.OutputByteLength;
                    ldmi = eam.ListOutputs.ToArray();
                }

                DataPieceItem DataItem = null;
                int bitoffset = 0;
                int linepos = 0;
                DataPieceItemLine DataLine = null;

                for (int i = 0; i < iByteLength; i++)
                {
                    // Checked once per byte, since bitoffset advances by 8 per byte; it is true at
                    // bits 0, 32, 64 and so on, that is, every fourth byte.
                    if (bitoffset % 32 == 0)
                    {
                        // bitoffset is a multiple of 32 here, so linepos is always 0 and every row
                        // label gets ID 0; the label text carries the hex bit offset, such as 32
                        // giving "0x20".
                        linepos = bitoffset % 32;
                        DataLine = new DataPieceItemLine();
                        BitLines.Add(DataLine);
                        RowHeader.Add(new DataPieceItem(linepos)
                        {
                            Text = "0x" + bitoffset.ToString("x"),
                            Foreground = TrdpColors.GetBrush(TrdpColorKey.GridHeaderForeground),
                            Background = TrdpColors.GetBrush(TrdpColorKey.GridHeaderBackground)
                        });
                    }
                    for (int j = 0; j < 8; j++)
                    {
                        DataItem = null;
                        // Every data item is tested for every bit, and when ranges overlap, the
                        // first item in list order supplies the cell.
                        List<LBus2DeviceDataItem> foundItem = ldmi.Where(x => x.IsInBitRange((UInt16)bitoffset)).ToList();
                        if (foundItem.Count > 0)
                        {
                            DataItem = EAModArea_CreateDPItem(bitoffset, foundItem[0]);
                        }

                        // Bits covered by no item get a plain cell that has only its position.
                        if (DataItem == null)
                        {
                            DataItem = new DataPieceItem(bitoffset);
                        }

                        BitLine.Add(DataItem);
                        // The same cell object goes into both the flat list and the current row,
                        // so a change to one shows in the other.
                        DataLine.DataLine.Add(DataItem);

                        bitoffset++;
                    }
                }
            }
        }

        private DataPieceItem EAModArea_CreateDPItem(int bitpos, LBus2DeviceDataItem item)
        {
            TrdpColorKey valueColor = TrdpColorKey.Unused;
            string text = "";
            switch (item.ItemType)
            {
                case LBus2DeviceItemType.InputDiag:
                    text = "dI";
                    valueColor = TrdpColorKey.ValueDiag;
                    break;
                case LBus2DeviceItemType.OutputDiag:
                    text = "dO";
                    valueColor = TrdpColorKey.ValueDiag;
                    break;
                case LBus2DeviceItemType.OutputAnalogue:
                case LBus2DeviceItemType.InputAnalogue:
                    valueColor = TrdpColorKey.ValueAnalogue;
                    text = "A" + (item.IsInput ? "I" : "O");
                    break;
                case LBus2DeviceItemType.OutputDigital:
                case LBus2DeviceItemType.InputDigital:
                    valueColor = TrdpColorKey.ValueDigital;
                    text = "D" + (item.IsInput ? "I" : "O");
                    break;
                default:
                    text = "X";
                    break;
            }

            DataPieceItem outItem = new DataPieceItem(bitpos)
            {
                Background = TrdpColors.GetBrush(valueColor, true),
                Text = text
            };

            // Thickness is a struct, so Left and Right are set on this local copy before it is
            // assigned.
            Thickness border = new Thickness(0, 1, 0, 1);

            if (item.BitOffset == bitpos)
            {
                border.Left = item.bIsFirstOfGroup ? 2.5 : 1;
            }

            if (item.LastBitOffset == bitpos)
            {
                border.Right = item.bIsLastOfGroup ? 2.5 : 1;
            }

            outItem.BorderThickness = border;

            return outItem;
        }

        /// <summary>
        /// Handlers are attached before any item is added, so each add raises ContentChanged and
        /// resubscribes the combo boxes. The branches read SelectedDevice rather than eam; when
        /// called from PrepareEAModuleViewArea both are the same object.
        /// </summary>
        private void PrepareEAModuleConfigArea(LBus2DeviceContainer eam, out ObservableCollection<ComboBoxItem> ConfigRowHeader, out ObservableCollection<ComboBoxItemLine> FilterConfigLine)
        {
            ConfigRowHeader = new ObservableCollection<ComboBoxItem>();
            ConfigRowHeader.CollectionChanged += ConfigRowHeader_CollectionChanged;

            FilterConfigLine = new ObservableCollection<ComboBoxItemLine>();
            FilterConfigLine.CollectionChanged += FilterConfigLine_CollectionChanged;

            if ((eam != null) && (eam.IsExistFilterConfigData))
            {
                ComboBoxItemLine line = new ComboBoxItemLine();
                // One combo box per filter area. Areas 1 to 4 use the title at the same index;
                // area 0 and any area from 5 up use title 0.
                for (int i = 0; i < SelectedDevice.FilterConfigAreaCount; i++)
                {
                    ComboBoxItem item = new ComboBoxItem(i);
                    switch (i)
                    {
                        case 1:
                            item.Label = SelectedDevice.FilterConstantTitle[1];
                            break;
                        case 2:
                            item.Label = SelectedDevice.FilterConstantTitle[2];
                            break;
                        case 3:
                            item.Label = SelectedDevice.FilterConstantTitle[3];
                            break;
                        case 4:
                            item.Label = SelectedDevice.FilterConstantTitle[4];
                            break;
                        default:
                            item.Label = SelectedDevice.FilterConstantTitle[0];
                            break;
                    }

                    foreach (EAFilterConstant constant in SelectedDevice.FilterConstantList)
                    {
                        // Every box offers every constant's Ident, in list order.
                        item.ItemValues.Add(constant.Ident);
                    }
                    byte[] currParam = new byte[16];
                    // The device's stored Parameter is decoded into 16 bytes, not the working
                    // copy, and this is repeated for each area; byte i preselects box i, so areas
                    // past index 15 cannot be read from it.
                    EAModuleHelper.ConvertString2Param(SelectedDevice.Parameter, ref currParam);
                    SearchSelectedItem(currParam[i], SelectedDevice.FilterConstantList, ref item);
                    ConfigRowHeader.Add(item);

                    // After the loop this holds the ID of the last box.
                    line.SelectedCboConrtol = item.ID;
                    line.ComboBoxLine.Add(item);
                }
                // Adding the line raises FilterConfigLine_CollectionChanged and thus
                // ContentChanged(true).
                FilterConfigLine.Add(line);
            }
            else if (eam != null)
            {
                // Without filter config data, four fixed, disabled drop-downs are shown, each
                // offering only the first constant. This branch also reads SelectedDevice, so it
                // runs only for a non-null device. This line is never added to FilterConfigLine.
                ComboBoxItemLine line = new ComboBoxItemLine();
                for (int i = 0; i < 4; i++)
                {
                    ComboBoxItem item = new ComboBoxItem(i);
                    item.Label = SelectedDevice.FilterConstantTitle[0];
                    item.ItemValues.Add(SelectedDevice.FilterConstantList[0].Ident);
                    item.SelectedItem = SelectedDevice.FilterConstantList[0].Ident;
                    ConfigRowHeader.Add(item);

                    line.SelectedCboConrtol = item.ID;
                    line.IsEnableCboConrtol = false;
                    // Copies the line's disabled state, so the exists flag becomes false.
                    ActualItem_IsExistConfigFilter = line.IsEnableCboConrtol;
                    line.ComboBoxLine.Add(item);
                }
            }
        }

        private void FilterConfigLine_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (ContentChanged != null)
            {
                ContentChanged(true);
            }
        }

        /// <summary>
        /// Runs once per added row-header item, and each run resubscribes every box in the current
        /// collection.
        /// </summary>
        void ConfigRowHeader_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            #region subscribe multiple comboboxitems
            SubscribeFilterConfigControlItem();
            #endregion

            if (ContentChanged != null)
            {
                ContentChanged(true);
            }
        }

        /// <summary>
        /// Removing the handler before adding it leaves exactly one subscription per box, even
        /// though this runs after each add. Every item must be a BaseViewModel, or the cast throws
        /// InvalidCastException.
        /// </summary>
        private void SubscribeFilterConfigControlItem()
        {
            foreach (var item in ActualItem_ConfigRowHeader)
            {
                BaseViewModel vm = (BaseViewModel)item;
                vm.PropertyChanged -= ConfigControlItem_PropertyChanged;
                vm.PropertyChanged += ConfigControlItem_PropertyChanged;
            }
        }

        /// <summary>
        /// Only SelectedItem changes count. The field is written directly, so no notification for
        /// ActualItem_SelectedFilterComboBoxControl is raised. IsDirty marks the box for
        /// RestoreSelectedFilterComboBoxControl.
        /// </summary>
        private void ConfigControlItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedItem")
            {
                _ActualItem_SelectedFilterComboBoxControl = (ComboBoxItem)sender;

                _ActualItem_SelectedFilterComboBoxControl.IsDirty = true;
                AssembleEditParameters();
                OnPropertyChanged("ActualItem_EditParameters");
                OnPropertyChanged("ActualItem_EditParametersLengthStr");
                OnPropertyChanged("ActualItem_Modified");
                OnPropertyChanged("ActualItem_ModifiedBrush");
            }
        }

        /// <summary>
        /// Decodes the working Parameter, finds the constant for the box's new entry, writes that
        /// constant's bValue into the byte at the box's ID, and re-encodes the result. An entry
        /// containing "filter", in any case, maps to the constant whose ConstantValue is -1; any
        /// other entry is matched by Ident. Parameter must be non-null. If decoding is skipped or
        /// fails, no constant is looked up and no byte changes before re-encoding.
        /// </summary>
        private void AssembleEditParameters()
        {
            if (ActualItem_SelectedFilterComboBoxControl != null)
            {
                EAFilterConstant constant = null;

                ComboBoxItem item = ActualItem_SelectedFilterComboBoxControl;

                byte[] currParam = new byte[16];
                if (Parameter.Length > 0)
                    if (EAModuleHelper.ConvertString2Param(Parameter, ref currParam))
                    {
                        byte bItem = currParam[item.ID];
                        string selectedItemValue = item.SelectedItem;
                        if (selectedItemValue.ToLower().Contains("filter"))
                        {
                            constant = SelectedDevice.FilterConstantList.FirstOrDefault(x => x.ConstantValue.Equals((short)-1));
                        }
                        else
                        {
                            constant = SelectedDevice.FilterConstantList.FirstOrDefault(x => x.Ident.Equals(selectedItemValue));
                        }
                    }

                if ((constant != null) && (!currParam[item.ID].Equals(constant.bValue)))
                {
                    currParam[item.ID] = constant.bValue;
                }
                // Going through the Parameter setter refreshes IsApplyEnabled and IsModifiedBrush.
                Parameter = EAModuleHelper.ConvertParam2String(currParam);
            }
        }

        /// <summary>
        /// Only boxes marked dirty are checked. A box whose selected constant's byte already equals
        /// the restored byte stays dirty. Otherwise the box is set to the constant with the
        /// matching bValue and then marked clean. IsDirty is cleared last, after setting
        /// SelectedItem, which can set it again through ConfigControlItem_PropertyChanged. ToList
        /// takes a snapshot of the dirty boxes before any are changed.
        /// </summary>
        private void RestoreSelectedFilterComboBoxControl()
        {
            var currItemConstatntName = ActualItem_ConfigRowHeader;

            byte[] newparam = new byte[16];
            if (Parameter.Length > 0)
                EAModuleHelper.ConvertString2Param(Parameter, ref newparam);

            var ll = SelectedDevice.FilterConstantList;
            foreach (var item in currItemConstatntName.Where(x => x.IsDirty).ToList())
            {
                if (!ll.FirstOrDefault(x => x.Ident.Equals(item.SelectedItem)).bValue.Equals(newparam[item.ID]))
                {
                    // Assigned through the property so that the selected-control and row-header
                    // notifications fire.
                    ActualItem_SelectedFilterComboBoxControl = item;
                    var const2 = ll.FirstOrDefault(x => x.bValue.Equals(newparam[item.ID]));
                    // If no constant has the restored byte, the selection stays as it was, but the
                    // box is still marked clean.
                    if (const2 != null)
                        ActualItem_SelectedFilterComboBoxControl.SelectedItem = const2.Ident;

                    ActualItem_SelectedFilterComboBoxControl.IsDirty = false;
                }
            }
        }


        /// <summary>
        /// Selects the first constant whose bValue equals bItem. If none matches and bItem is 0, it
        /// falls back to the constant with bValue 1. For any other unmatched byte, SelectedItem
        /// keeps its earlier value.
        /// </summary>
        private void SearchSelectedItem(byte bItem, List<EAFilterConstant> filterConstantList, ref ComboBoxItem currItem)
        {
            var item = filterConstantList.FirstOrDefault(x => x.bValue.Equals(bItem));
            if (item != null)
            {
                currItem.SelectedItem = item.Ident;
            }
            else
            {
                if (bItem.Equals((byte)0))
                {
                    item = filterConstantList.FirstOrDefault(x => x.bValue.Equals((byte)1));
                    currItem.SelectedItem = item.Ident;
                }
            }
        }

        #endregion
    }

    /* ===========================================*/
    /*
     * DesignTime Viewmodel
    */

    public class DesignTimeLBusSubdevicesViewModel : DesignTimeTabViewModel, ILBusSubdevicesViewModel
    {
        /// <summary>
        /// Unlike the runtime class, this Parameter raises PropertyChanged only when the value
        /// actually changes.
        /// </summary>
        private string _parameter;

        public DesignTimeLBusSubdevicesViewModel()
        {
        }

        public string Parameter
        {
            get
            {
                return _parameter;
            }
            set
            {
                if (value != _parameter)
                {
                    _parameter = value;
                    OnPropertyChanged();
                }
            }
        }
    }


}
