/*
 * Keeps one MVB port of ByteLength bytes with two separate item lists, PV names and signals. Add
 * admits an item only when CheckPlace reports nothing: the item must lie inside the port and must
 * not overlap an item of the same kind. Add sets the item's PortRef and Remove clears it, so
 * PortRef shows which port holds the item. The SDT display getters read SDTv2Ref and return 0 or
 * false while it is null, because the property is settable after the constructor fills it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Milatix.LionFramework.LionMvbSlaveConfigurator.Results;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator.DataRep
{
    /// <summary>
    /// MVB process data port of the slave with its PV names, signals, sink-time supervision and
    /// SDTv2 parameters.
    /// </summary>
    public class Port : NsdbVMBase
    {
        readonly ObservableCollection<PVName> _PVNames = new ObservableCollection<PVName>();
        readonly ObservableCollection<Signal> _Signals = new ObservableCollection<Signal>();
        ushort _STS;

        public Port(NSDB owner, PortType type, ushort address, ushort byteLength)
        {
            Owner = owner;
            Type = type;
            Address = address;
            ByteLength = byteLength;
            SDTv2Ref = new SDTv2();
        }

        public NSDB Owner { get; private set; }
        public PortType Type { get; private set; }
        public ushort Address { get; private set; }
        public ushort ByteLength { get; private set; }
        /// <summary>
        /// Derived, not stored: a port of 4 bytes has 4 * 8 = 32 bits, and CheckPlace tests items
        /// against this bound.
        /// </summary>
        public ushort BitLength { get { return (ushort)(ByteLength * 8); } }

        public SDTv2 SDTv2Ref { get; set; }

        /// <summary>Sink-time supervision in base cycles (0 = off).</summary>
        public ushort STS
        {
            get { return _STS; }
            // STSBaseCycles only mirrors STS, so a binding to either name has to be told of each
            // change.
            set { _STS = value; OnPropertyChanged("STS"); OnPropertyChanged("STSBaseCycles"); }
        }

        public ushort STSBaseCycles { get { return STS; } }

        /// <summary>
        /// A source at address 12 gives "Source 12"; a sink at address 12 gives "Sink 12".
        /// </summary>
        public string Ident { get { return (Type == PortType.Source ? "Source " : "Sink ") + Address; } }

        public override string MenuEntryName { get { return "Port " + Ident; } }

        public ObservableCollection<PVName> PVNames { get { return _PVNames; } }
        public ObservableCollection<Signal> Signals { get { return _Signals; } }
        /// <summary>
        /// A new list is built and sorted by BitOffset on each read; the order of PVNames itself
        /// stays the insertion order.
        /// </summary>
        public IList<PVName> SortedPVNames { get { return _PVNames.OrderBy(x => x.BitOffset).ToList(); } }
        public IList<Signal> SortedSignals { get { return _Signals.OrderBy(x => x.BitOffset).ToList(); } }

        #region SDTv2 display

        public bool SDTv2Checked { get { return SDTv2Ref != null && SDTv2Ref.SDTValid; } }
        /// <summary>SDT configured with user data version 2, as the SDTv2 norm requires.</summary>
        public bool SDT_NormConformance { get { return SDTv2Checked && SDTv2Ref.UDV == 2; } }
        public uint SDT_SMI { get { return SDTv2Ref != null ? SDTv2Ref.SMI : 0; } }
        public byte SDT_UDV { get { return SDTv2Ref != null ? SDTv2Ref.UDV : (byte)0; } }
        public ushort SDT_Ttx_period { get { return SDTv2Ref != null ? SDTv2Ref.Ttx_period : (ushort)0; } }
        public ushort SDT_Trx_period { get { return SDTv2Ref != null ? SDTv2Ref.Trx_period : (ushort)0; } }
        public byte SDT_Nrx_safe { get { return SDTv2Ref != null ? SDTv2Ref.Nrx_safe : (byte)0; } }
        public ushort SDT_Tguard { get { return SDTv2Ref != null ? SDTv2Ref.Tguard : (ushort)0; } }
        public uint SDT_CMThr { get { return SDTv2Ref != null ? SDTv2Ref.CMThr : 0; } }

        #endregion

        /// <summary>
        /// Adds the PV name unless it leaves the port or overlaps another PV name; each conflict
        /// is one warning and the PV name is then not added.
        /// </summary>
        public ResultSet Add(PVName pv)
        {
            var rs = CheckPlace(pv, _PVNames);
            // The set CheckPlace built is returned unchanged, so the caller sees every conflict
            // that stopped the add.
            if (rs.Condition == ResultCondition.Success)
            {
                pv.PortRef = this;
                _PVNames.Add(pv);
            }
            return rs;
        }

        public ResultSet Add(Signal sig)
        {
            var rs = CheckPlace(sig, _Signals);
            if (rs.Condition == ResultCondition.Success)
            {
                sig.PortRef = this;
                _Signals.Add(sig);
            }
            return rs;
        }

        ResultSet CheckPlace<T>(T item, IEnumerable<T> others) where T : PortItem
        {
            var rs = new ResultSet();
            // The sum is computed as int, so it cannot wrap: in a 32-bit port an item at bit 24
            // with 16 bits ends at 40 > 32 and is reported, and an item of zero length is also
            // reported.
            if (item.BitLength == 0 || item.BitOffset + item.BitLength > BitLength)
                rs.Add(new Result_Port_PortItem(ResultCondition.Warning, this, item));
            // Only the same list is searched, so a PV name is never checked against a signal; each
            // overlapping item adds its own warning, and adding the same instance twice is refused
            // because it overlaps itself.
            foreach (var other in others.Where(o => o.Overlaps(item)))
                rs.Add(new Result_Port_ItemItem(ResultCondition.Warning, item, other));
            return rs;
        }

        /// <summary>Removes the PV name together with its L-Bus connection.</summary>
        public void Remove(PVName pv)
        {
            // The L-Bus connection is dropped even when the PV name is not in this port.
            pv.DisconnectFromEAModule();
            // PortRef is cleared only when the item was actually found in this port.
            if (_PVNames.Remove(pv))
                pv.PortRef = null;
        }

        public void Remove(Signal sig)
        {
            if (_Signals.Remove(sig))
                sig.PortRef = null;
        }

        public void RemoveAll()
        {
            // The loop takes index 0 until the list is empty, because Remove changes the
            // collection; each PV name is also disconnected from its module.
            while (_PVNames.Count > 0)
                Remove(_PVNames[0]);
            while (_Signals.Count > 0)
                Remove(_Signals[0]);
        }
    }
}
