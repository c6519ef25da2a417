using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Milatix.LionFramework.LionMvbSlaveConfigurator.Results;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator.DataRep
{
    /// <summary>
    /// The I/O station of an NSDB: its L-Bus modules in slot order. The list index is the module
    /// number stored with each PV name.
    /// </summary>
    public class EAStation : NsdbVMBase
    {
        readonly ObservableCollection<EAModule> _ModuleList = new ObservableCollection<EAModule>();

        public EAStation(NSDB owner)
        {
            Owner = owner;
        }

        public NSDB Owner { get; private set; }

        public override string MenuEntryName { get { return "L-Bus Station"; } }

        public IList<EAModule> ModuleList { get { return _ModuleList; } }

        /// <summary>The module at index, or null past the end.</summary>
        public EAModule Module(int index)
        {
            return (index >= 0 && index < _ModuleList.Count) ? _ModuleList[index] : null;
        }

        /// <summary>Appends the module; a null module (unknown in the LDD) is reported.</summary>
        public ResultSet Add(EAModule module)
        {
            var rs = new ResultSet();
            if (module == null)
            {
                rs.Add(new Result_Text(ResultCondition.Warning, "I/O module is not known in the device database and was not added"));
                return rs;
            }
            module.Station = this;
            _ModuleList.Add(module);
            return rs;
        }

        public void Remove(EAModule module)
        {
            if (_ModuleList.Remove(module))
                module.Station = null;
        }

        public int GetModuleIdx(EAModule module)
        {
            return _ModuleList.IndexOf(module);
        }
    }

    /// <summary>
    /// Byte lengths of an L-Bus module's data areas. Diagnosis lengths are bits when
    /// diagFromDataAreas is set (summed from the data areas), otherwise bytes of the timing data.
    /// </summary>
    public class EALengthDescr
    {
        public EALengthDescr(ushort inByte, ushort inBitBytes, ushort inDiag, ushort outByte, ushort outBitBytes, ushort outDiag, bool diagFromDataAreas)
        {
            InByte = inByte;
            InBitBytes = inBitBytes;
            OutByte = outByte;
            OutBitBytes = outBitBytes;
            InDiagBits = (ushort)(diagFromDataAreas ? inDiag : inDiag * 8);
            OutDiagBits = (ushort)(diagFromDataAreas ? outDiag : outDiag * 8);
            DiagFromDataAreas = diagFromDataAreas;
        }

        public ushort InByte { get; private set; }
        public ushort InBitBytes { get; private set; }
        public ushort OutByte { get; private set; }
        public ushort OutBitBytes { get; private set; }
        public ushort InDiagBits { get; private set; }
        public ushort OutDiagBits { get; private set; }
        public bool DiagFromDataAreas { get; private set; }
    }

    /// <summary>
    /// One data item (a byte, a bit or a diagnosis range) of an L-Bus module.
    /// </summary>
    public class EADataItem
    {
        public bool bIsFirstOfGroup;
        public bool bIsLastOfGroup;

        public EADataItem(EAModule module, ushort bitOffset, ushort bitLength, EAItemType type)
        {
            Module = module;
            BitOffset = bitOffset;
            BitLength = bitLength;
            ItemType = type;
        }

        public EAModule Module { get; private set; }
        public ushort BitOffset { get; private set; }
        public ushort BitLength { get; private set; }
        public EAItemType ItemType { get; private set; }

        public bool IsInput
        {
            get { return ItemType == EAItemType.InputBit || ItemType == EAItemType.InputByte || ItemType == EAItemType.InputDiag; }
        }

        public bool IsDiag
        {
            get { return ItemType == EAItemType.InputDiag || ItemType == EAItemType.OutputDiag; }
        }

        public override string ToString()
        {
            return "EADataItem[" + ItemType + " " + BitOffset + ":" + BitLength + "]";
        }
    }

    public enum EAModuleInsertReason
    {
        OutOfRange,
        Overlap
    }

    /// <summary>
    /// An L-Bus I/O module of the station, built from its LDD entry.
    /// </summary>
    public class EAModule
    {
        readonly List<EADataItem> _Items = new List<EADataItem>();

        public EAModule(ushort typeId, EALengthDescr lengthDescr)
        {
            TypeID = typeId;
            LengthDescr = lengthDescr;
            Parameters = new byte[NSDBPVNamesRecord.SubStationRec.KonfigDataBytelen];
            ListLBusRefs = new List<LBusReference>();
            FilterConstantTitle = new List<string>();
            FilterConstantList = new List<EAFilterConstant>();
        }

        public ushort TypeID { get; private set; }
        public EALengthDescr LengthDescr { get; private set; }
        public IList<EADataItem> Items { get { return _Items; } }
        public List<LBusReference> ListLBusRefs { get; private set; }
        public EAStation Station { get; internal set; }

        /// <summary>16 configuration bytes (filter constants) of the sub-station record.</summary>
        public byte[] Parameters { get; set; }

        public bool IsExistFilterConfigData { get; set; }
        public int FilterConfigAreaCount { get; set; }
        public List<string> FilterConstantTitle { get; private set; }
        public List<EAFilterConstant> FilterConstantList { get; private set; }

        public string Category { get; set; }
        public string ImagePath { get; set; }
        public string TypeName { get; set; }
        public string OrderNumber { get; set; }
        public bool IsSDTModule { get; set; }

        /// <summary>Bits of the input (or output) data the module offers, diagnosis included.</summary>
        public int DataBitLength(bool bInput)
        {
            return bInput
                ? (LengthDescr.InByte + LengthDescr.InBitBytes) * 8 + LengthDescr.InDiagBits
                : (LengthDescr.OutByte + LengthDescr.OutBitBytes) * 8 + LengthDescr.OutDiagBits;
        }

        /// <summary>
        /// Inserts the item unless it leaves its area (data or diagnosis of its direction) or
        /// overlaps an item of the same area; then returns the reason and inserts nothing.
        /// </summary>
        public Result Insert(EADataItem item)
        {
            int areaBits = item.IsDiag
                ? (item.IsInput ? LengthDescr.InDiagBits : LengthDescr.OutDiagBits)
                : (item.IsInput ? LengthDescr.InByte + LengthDescr.InBitBytes : LengthDescr.OutByte + LengthDescr.OutBitBytes) * 8;

            var concerned = _Items.FirstOrDefault(x => x.IsInput == item.IsInput && x.IsDiag == item.IsDiag
                && x.BitOffset < item.BitOffset + item.BitLength && item.BitOffset < x.BitOffset + x.BitLength);
            if (concerned != null)
                return new Result_EAModule_Insert(ResultCondition.Warning, this, item, concerned, EAModuleInsertReason.Overlap);
            if (item.BitOffset + item.BitLength > areaBits)
                return new Result_EAModule_Insert(ResultCondition.Warning, this, item, null, EAModuleInsertReason.OutOfRange);

            _Items.Add(item);
            return null;
        }

        public override string ToString()
        {
            return (TypeName ?? "") + " (ID " + TypeID + ")";
        }
    }
}
