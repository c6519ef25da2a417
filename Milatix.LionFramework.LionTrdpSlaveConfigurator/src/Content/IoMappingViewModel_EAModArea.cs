/*
 * Draws the bit view of the selected I/O module and the legends beside it. PrepareEAModuleViewArea
 * lays out one DataPieceItem per bit of the module's input or output bytes, 32 bits to a line.
 * Each bit is coloured by the device data item covering it and by whether any mapping on the same
 * slot references it. EAModBitLine holds the same items in bit order, so its index is the bit
 * offset. EAModArea_MarkEARange uses that to highlight an element's range, and the click callbacks
 * set the offset or publish the mapping under the cursor.
 */
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Container;
using Milatix.LionFramework.Data.TrdpToTdb;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Helper;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
    public partial class IoMappingViewModel : BaseMappingViewModel, IIoMappingViewModel
    {
        // Definition and documentation of properties used in the TrdpWizard_MAPPING_EntryView.xaml

        #region Legend Items

        public LegendDescriptionContainer[] EADataItem_LegendList
        {
            // Builds three legend pairs. In each, the plain brush stands beside " / " and the
            // variant fetched with true stands beside the text, matching the brushes
            // EAModArea_CreateDPItem uses for referenced and unreferenced bits.
            get
            {
                List<LegendDescriptionContainer> list = new List<LegendDescriptionContainer>()
                {
                    new LegendDescriptionContainer(
                                " / ",
                                TrdpColors.GetBrush(TrdpColorKey.ValueAnalogue)),
                };
                Brush tmp = TrdpColors.GetBrush(TrdpColorKey.ValueAnalogue, true);
                list.Add(new LegendDescriptionContainer("used / unused analogue value", tmp));
                list.Add(new LegendDescriptionContainer(
                                " / "
                                , TrdpColors.GetBrush(TrdpColorKey.ValueDigital)));
                tmp = TrdpColors.GetBrush(TrdpColorKey.ValueDigital, true);
                list.Add(new LegendDescriptionContainer("used / unused digital value", tmp));

                list.Add(new LegendDescriptionContainer(
                                " / "
                                , TrdpColors.GetBrush(TrdpColorKey.ValueDiag)));
                tmp = TrdpColors.GetBrush(TrdpColorKey.ValueDiag, true);
                list.Add(new LegendDescriptionContainer("used / unused diagnose value", tmp));
                return list.ToArray();
            }
        }

        /// <summary>
        /// A single entry carrying the dataset colour.
        /// </summary>
        public LegendDescriptionContainer[] DatasetItem_LegendList {
            get {
                return new List<LegendDescriptionContainer>() {
                                new LegendDescriptionContainer(
                                            "DataSet-Element",
                                            TrdpColors.GetBrush(TrdpColorKey.Dataset)),
                                }.ToArray();
            }
        }

        #endregion End Legend Item Descriptions.

        #region Effective Application view Area properties

        /// <summary>
        /// Flat list of all bit items, where position i is bit i of the module area.
        /// </summary>
        private ObservableCollection<DataPieceItem> _EAModBitLine = null;
        public ObservableCollection<DataPieceItem> EAModBitLine
        {
            get
            {
                return _EAModBitLine;
            }
            set
            {
                _EAModBitLine = value;
                OnPropertyChanged(() => EAModBitLine);
            }
        }

        /// <summary>
        /// The same items grouped into lines of 32 bits for display.
        /// </summary>
        private ObservableCollection<DataPieceItemLine> _EAModBitLines = null;
        public ObservableCollection<DataPieceItemLine> EAModBitLines
        {
            get
            {
                return _EAModBitLines;
            }
            set
            {
                _EAModBitLines = value;
                OnPropertyChanged(() => EAModBitLines);
            }
        }

        /// <summary>
        /// One entry precedes the per-line entries, followed by one entry for each 32-bit line.
        /// </summary>
        private ObservableCollection<DataPieceItem> _EABitView_RowHeader = null;
        public ObservableCollection<DataPieceItem> EABitView_RowHeader
        {
            get
            {
                return _EABitView_RowHeader;
            }
        }

        /// <summary>
        /// Holds 32 entries labelled 0 to 31, one per bit column.
        /// </summary>
        private ObservableCollection<DataPieceItem> _EABitView_ColHeader = null;
        public ObservableCollection<DataPieceItem> EABitView_ColHeader
        {
            get
            {
                return _EABitView_ColHeader;
            }
        }

        #endregion End Effective Application view Area properties.


        /// <summary>
        /// Element lists per dataset. The cache is rebuilt at each PrepareEAModuleViewArea, so
        /// EAModArea_CreateDPItem, which runs once per covered bit, builds each dataset's list for
        /// regular mappings only once per layout.
        /// </summary>
        private Dictionary<DataSetContainer, List<ElementContainer> > ElementContainterCache = new Dictionary<DataSetContainer, List<ElementContainer>>();

        /// <summary>
        /// Rebuilds the whole bit view for the selected device. It creates the column headers
        /// first, then, when both a device and a telegram exist, one item for every bit. Without
        /// them the view keeps only its headers and empty lists.
        /// </summary>
        private void PrepareEAModuleViewArea()
        {
            OnPropertyChanged(() => HasSources);
            OnPropertyChanged(() => HasDestinations);

            ElementContainterCache = new Dictionary<DataSetContainer, List<ElementContainer>>();

            LBus2DeviceContainer currDevice = SelectedDevice;
            //======== 
            // Column Header
            _EABitView_ColHeader = new ObservableCollection<DataPieceItem>();
            {
                for (int i = 0; i < 32; i++)
                {
                    _EABitView_ColHeader.Add(new DataPieceItem(i)
                    {
                        Text = i.ToString(),
                        Foreground = TrdpColors.GetBrush(TrdpColorKey.GridHeaderForeground),
                        Background = TrdpColors.GetBrush(TrdpColorKey.GridHeaderBackground),
                    });
                }
            }

            //======== 
            // Row Header

            _EABitView_RowHeader = new ObservableCollection<DataPieceItem>();
            // This row header entry has no text and precedes the per-line headers.
            _EABitView_RowHeader.Add(new DataPieceItem(0));

            //======== 
            // View Area

            EAModBitLine = new ObservableCollection<DataPieceItem>();
            EAModBitLines = new ObservableCollection<DataPieceItemLine>();

            if (currDevice == null || TelegramContainer == null) {
                return; // nothing to do, no Device Selected 
            }

            // BitAreaSize counts bytes; each byte yields eight bit items in the loop below.
            int BitAreaSize = 0;
            LBus2DeviceDataItem[] DataItemList;
            // Source telegrams use the device inputs; every other direction uses the outputs.
            if (TelegramContainer.Direction == Directions.Source) //  Telegram ist SOURCE (INBOUND)
            {
                BitAreaSize = currDevice.InputByteLength;
                DataItemList = currDevice.ListInputs.ToArray();
            }
            else
            {
                BitAreaSize = currDevice.OutputByteLength ;
                DataItemList = currDevice.ListOutputs.ToArray();
            }

            int bitoffset = 0;
            int headerRow = 0;
            Brush rowHeaderForeground = TrdpColors.GetBrush(TrdpColorKey.GridHeaderForeground);
            Brush rowHeaderBackground = TrdpColors.GetBrush(TrdpColorKey.GridHeaderBackground);
            DataPieceItemLine currDataItemLine = null;

            double totTime = 0;
            double validTime = 0;

            //  loop for resulting row and col count in view area.
            for (int i = 0; i < BitAreaSize; i++)
            {
                // new bit line starts. 
                if (bitoffset % 32 == 0)
                {
                    headerRow = bitoffset % 32;

                    // add new line for display
                    currDataItemLine = new DataPieceItemLine();
                    // A new line starts every 32 bits, that is every fourth byte. For example, a
                    // 6-byte area gives 48 bits in two lines with row headers 0x0 and 0x20, the
                    // second line holding 16 items.
                    EAModBitLines.Add(currDataItemLine);

                    //  add new row header
                    _EABitView_RowHeader.Add(new DataPieceItem(headerRow)
                    {
                        Text = "0x" + bitoffset.ToString("x"),
                        Foreground = rowHeaderForeground,
                        Background = rowHeaderBackground,
                    });

                }

                // loop for 8 bit per Byte
                for (int n = 0; n < 8; n++)
                {
                    DataPieceItem currDataItem = null;

                    // Collects the device data items whose bit range contains the current bit.
                    // Bits outside every item get a plain item with no text.
                    var tmp = DataItemList.ToList();
                    List<LBus2DeviceDataItem> currDataItemList = tmp.Where(x => x.IsInBitRange((ushort)bitoffset)).ToList();

                    if (currDataItemList.Count > 0)
                    {
                        DateTime timeStart = DateTime.Now;
                        // Only the first covering data item decides the label and colour.
                        currDataItem = EAModArea_CreateDPItem(bitoffset, currDataItemList[0]);
                        TimeSpan tstamp = DateTime.Now - timeStart;
                        totTime += tstamp.TotalMilliseconds;
                        validTime += 1;
                    }

                    if (currDataItem == null)
                    {
                        currDataItem = new DataPieceItem(bitoffset);
                    }

                    EAModBitLine.Add(currDataItem);
                    currDataItemLine.DataLine.Add(currDataItem);

                    bitoffset++;
                }
            }

            // New items start unmarked, so the edited element's range is marked again after the
            // rebuild.
            if(HasElementList && ElementsList.Count > _editElementMapping.DatasetElementIdx) { 
                TdbDataType refElType = ElementsList[(int)_editElementMapping.DatasetElementIdx].Type;
                EAModArea_MarkEARange(_editElementMapping.IoOffset, refElType, true);
            }

            double avgTime = totTime / validTime;

            OnPropertyChanged(() => EAModBitLine);
            OnPropertyChanged(() => EAModBitLines);
            OnPropertyChanged(() => EABitView_RowHeader);
            OnPropertyChanged(() => EABitView_ColHeader);

            OnPropertyChanged(() => _EAModBitLine);
            OnPropertyChanged(() => _EAModBitLines);
            OnPropertyChanged(() => _EABitView_RowHeader);
            OnPropertyChanged(() => _EABitView_ColHeader);
        }

        #region Effective Application View Area Callbacks
        
        /// <summary>
        /// Double-clicking a bit moves the edit offset there, which shifts the highlighted range.
        /// </summary>
        private void EAModuleArea_MouseDblClick(Int32 id)
        {
            this.IoOffset = (UInt16)id;
        }

        /// <summary>
        /// Publishes the clicked bit only when it lies inside a mapping of this telegram on the
        /// selected slot. The range length comes from getDataTypeLength on the type name. For
        /// example, a UINT16 mapping at offset 8 covers bits 8 to 23, so a click on 20 matches and
        /// a click on 24 does not.
        /// </summary>
        private void EAModuleArea_MouseClickCB(Int32 id)
        {            
            bool bClickHasHighlightedEA = false;
            foreach (ElementMappingContainer eMap in IoMappingContainer.ElementMappings)
            {
                ElementContainer currEC = ElementsList[(int)eMap.DatasetElementIdx];
                int currDIO = eMap.IoOffset;
                int currElType_BitLength = getDataTypeLength(currEC.Type.Name);
                int currDIOEnd = currDIO + currElType_BitLength;

                if (id >= currDIO && id < currDIOEnd)
                {
                    if(this.SelectedDevice.Slot == eMap.IoSlot)
                    {
                        bClickHasHighlightedEA = true;
                        break;
                    }
                }
            }

            if(bClickHasHighlightedEA == true) { 
                EventAggregator.GetEvent<SelectededMappingChangedEvent>()
                    .Publish(new SelectededMappingChangedEvent()
                    {
                        Offset=id,
                        Slot=SelectedDevice.Slot,
			            ComID=TelegramContainer.ComId
                    });                
            }
        }

        /// <summary>
        /// Bit length by type name. Any unlisted name gives 0, which makes the clicked range empty.
        /// </summary>
        public int getDataTypeLength(string type) {
            switch(type) {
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
      
        #endregion End Effective Application View Area Callbacks



        /// <summary>
        /// Sets IsSelected on the items from start_idx across the type's bit length, stopping at
        /// the end of the bit view.
        /// </summary>
        private void EAModArea_MarkEARange (int start_idx, TdbDataType DType, bool bSelected)
        {
            // Before the first layout there are no items to mark.
            if(EAModBitLine == null)
            {
                return; // no data in Bits view area
            }

            // A type with no basic bit length is treated as a nested dataset: its Ident is parsed
            // as a dataset id and that dataset's total length is used.
            UInt32 DataLength = DataSetHelper.GetBitLengthFromType(DType.Ident, false);
            if (DataLength == 0)
                {
                uint result = 0;
                UInt32.TryParse(DType.Ident, out result);
                DataLength = DataSetHelper.GetDataSetLength(DeviceContainer.DataSets.FirstOrDefault(ds => ds.Id == result).Entity, this.DeviceContainer.Entity, false);
            }

            for (int i = start_idx; i < start_idx + DataLength; i++) { 
                if(i >= _EAModBitLine.Count) { break; }
                    _EAModBitLine[i].IsSelected = bSelected;
                }
        }

        /// <summary>
        /// Builds the item for one bit. The label and colour come from the device data item type:
        /// AI/AO for analogue, DI/DO for digital, dI/dO for diagnose, X otherwise. The unreferenced
        /// colour variant is used when no regular or safe mapping on the selected slot covers the
        /// bit.
        /// </summary>
        private DataPieceItem EAModArea_CreateDPItem(int bitpos, LBus2DeviceDataItem item)
        {
            TrdpColorKey brushKey = TrdpColorKey.Unused;
            string Description = "";

            switch(item.ItemType)
            {
                case LBus2DeviceItemType.InputAnalogue:
                case LBus2DeviceItemType.OutputAnalogue:
                    brushKey = TrdpColorKey.ValueAnalogue;
                    Description = "A" + ((item.IsInput) ? "I" : "O");
                    break;

                case LBus2DeviceItemType.InputDigital:
                case LBus2DeviceItemType.OutputDigital:
                    brushKey = TrdpColorKey.ValueDigital;
                    Description = "D" + ((item.IsInput) ? "I" : "O") ;
                    break;

                case LBus2DeviceItemType.InputDiag:                    
                    Description = "dI";
                    brushKey = TrdpColorKey.ValueDiag;
                    break;
                case LBus2DeviceItemType.OutputDiag:
                    Description = "dO";
                    brushKey = TrdpColorKey.ValueDiag;
                    break;

                case LBus2DeviceItemType.OutputUnused:
                default:
                    Description = "X";
                    break;
            }
            
            var referencedBy = new List<ElementMappingContainer>();
            // Each mapping's ComId is searched only among the telegrams of the first bus
            // interface. Mappings count only when that telegram's IsSource differs from the item's
            // IsInput.
            foreach (var iomc in DeviceContainer.LBus2Config.IoMappings){
                var refTelegram = DeviceContainer.BusInterfaces[0].Telegrams.FirstOrDefault(t => t.ComId == iomc.ComId);
                if (refTelegram != null ) {
                    DataSetContainer dataset = DeviceContainer.DataSets.FirstOrDefault(ds => ds.Id == refTelegram.DataSetId); 
                    if (dataset != null) {
                        uint arrayIndex = 1;
                        int i = 0;

                        List<ElementContainer> datasetElements = new List<ElementContainer>();

                        // Reuses the list built earlier in this layout for the same dataset.
                        if (ElementContainterCache.ContainsKey(dataset))
                        {
                            datasetElements = ElementContainterCache[dataset];
                        }
                        else
                        {
                            // GetElements needs a freshly built tree; arrayIndex and i serve only
                            // as its counters.
                            datasetElements = GetElements(new TreeElementContainer(dataset.Entity, DeviceContainer.Entity, DeviceContainer, ref arrayIndex, false), ref i);
                            ElementContainterCache.Add(dataset, datasetElements);
                        }

                        // A mapping covers bitpos when bitpos lies between IoOffset and IoOffset +
                        // length − 1. For example, an INT8 at offset 16 covers bits 16 to 23.
                        if (refTelegram != null && (refTelegram.IsSource != item.IsInput) && (datasetElements.Count > _editElementMapping.DatasetElementIdx)) {
                            referencedBy.AddRange(iomc.ElementMappings.Where(em => (em.IoSlot == SelectedDevice.Slot) &&
                                                                                   (bitpos <= (em.IoOffset + (DataSetHelper.GetBitLengthFromType(datasetElements[(int)em.DatasetElementIdx].Type.Ident, false) - 1))) &&
                                                                                   (bitpos >= em.IoOffset)));
                        }
                    }
                }
            }

            var referencedSafeBy = new List<SafeElementMappingContainer>();
            foreach (var siomc in DeviceContainer.LBus2Config.SafeIoMappings){
                var refTelegram = DeviceContainer.BusInterfaces[0].Telegrams.FirstOrDefault(t => t.ComId == siomc.ComId);
                if (refTelegram != null) { 
                    DataSetContainer dataset = DeviceContainer.DataSets.FirstOrDefault(ds => ds.Id == refTelegram.DataSetId);
                    if (dataset != null) {
                        uint arrayIndex = 1;
                        int i = 0;
                        // Safe mappings rebuild the element list on every call instead of using
                        // the cache.
                        var datasetElements = GetElements(new TreeElementContainer(dataset.Entity, DeviceContainer.Entity, DeviceContainer, ref arrayIndex, false), ref i);
                        if (refTelegram != null && (refTelegram.IsSource != item.IsInput) && (datasetElements.Count > _editElementMapping.DatasetElementIdx)) {
                            referencedSafeBy.AddRange(siomc.SafeElementMappings.Where(sem => (sem.IoSlot == SelectedDevice.Slot) &&
                                                                                   (bitpos <= (sem.IoOffset + (DataSetHelper.GetBitLengthFromType(datasetElements[(int)sem.DatasetElementIdx].Type.Ident, false) - 1))) &&
                                                                                   (bitpos >= sem.IoOffset) ));
                        }
                    }
                }
            }

            var currDataItem = new DataPieceItem(bitpos);

            // Passing true requests the unreferenced variant of the brush.
            currDataItem.Background = TrdpColors.GetBrush(brushKey, (referencedBy.Count + referencedSafeBy.Count == 0));
            currDataItem.cbMouseSimpleClick = EAModuleArea_MouseClickCB;
            currDataItem.cbMouseDblClick = EAModuleArea_MouseDblClick;
            currDataItem.Text = Description;

            // With more than one reference, the tooltip lists each referencing mapping. IsInvalid
            // is set when the edited element already has a mapping on this slot at an offset other
            // than the edited one.
            if (referencedBy.Count > 1) {
                currDataItem.IsInvalid = (IoMappingContainer.ElementMappings.Where(em => em.DatasetElementIdx == DataSetElementIdx && em.IoSlot == SelectedDevice.Slot).Where(em => em.IoOffset != IoOffset).FirstOrDefault()) != null;
                string toolTip = "I/O DataItem is referenced " + referencedBy.Count + " times:";
                foreach (var refItem in referencedBy) {
                    toolTip += ("\n • Port " + refItem.DatasetElementIdx + " : " + refItem.DatasetElementIdx);
                }
                currDataItem.ToolTip = toolTip;
            }
            // When both counts exceed one, the safe references replace the tooltip and IsInvalid
            // set above.
            if (referencedSafeBy.Count > 1) {
                currDataItem.IsInvalid = (IoMappingContainer.ElementMappings.Where(em => em.DatasetElementIdx == DataSetElementIdx && em.IoSlot == SelectedDevice.Slot).Where(em => em.IoOffset != IoOffset).FirstOrDefault()) != null;
                string toolTip = "I/O DataItem is referenced " + referencedSafeBy.Count + " times:";
                foreach (var refItem in referencedSafeBy) {
                    toolTip += ("\n • Port " + refItem.DatasetElementIdx + " : " + refItem.DatasetElementIdx);
                }
                currDataItem.ToolTip = toolTip;
            }

            // Top and bottom borders are always 1. The item's first and last bits get side borders
            // of 1, or 2.5 at group boundaries.
            Thickness  Border = new Thickness(0, 1, 0, 1);

            if (item.BitOffset == bitpos)
            {
                Border.Left = (item.bIsFirstOfGroup) ? 2.5 : 1;
            }
            
            if (item.LastBitOffset == bitpos)
            {
                Border.Right = (item.bIsLastOfGroup) ? 2.5 : 1;
            }

            currDataItem.BorderThickness = Border;

            return currDataItem;
        }
    }
}
