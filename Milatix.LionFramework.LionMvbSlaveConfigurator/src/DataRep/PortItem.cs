using Milatix.LionFramework.LionMvbSlaveConfigurator.Results;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator.DataRep
{
    /// <summary>
    /// A typed bit range inside a port: base of PV names, signals and check values.
    /// </summary>
    public abstract class PortItem : NsdbVMBase
    {
        protected PortItem(MVBDataType type, ushort bitOffset)
        {
            ItemType = type ?? MVBDataTypeCollection.Unknown;
            BitOffset = bitOffset;
        }

        public MVBDataType ItemType { get; protected set; }
        public ushort BitOffset { get; protected set; }
        public ushort WordLength { get { return ItemType.WordLength; } }
        public ushort BitLength { get { return ItemType.BitLength; } }
        public string DataTypeName { get { return ItemType.Name; } }

        public Port PortRef { get; internal set; }

        /// <summary>Check value guarding this item, or null.</summary>
        public CheckValue Referenz { get; internal set; }

        public string CVOffsetStr { get { return (Referenz != null) ? Referenz.BitOffset.ToString() : "-"; } }

        public abstract string Nature();

        /// <summary>True when the two bit ranges share at least one bit.</summary>
        public bool Overlaps(PortItem other)
        {
            return BitOffset < other.BitOffset + other.BitLength && other.BitOffset < BitOffset + BitLength;
        }

        /// <summary>
        /// Attaches the check value stored at cvOffset. OffsetInvalidCheckValue means "none" and is
        /// ignored; a check value beyond the port is reported and dropped.
        /// </summary>
        public void AddCheckValue(ref ResultSet rs, ushort cvOffset)
        {
            Referenz = null;
            if (cvOffset == CheckValue.OffsetInvalidCheckValue)
                return;

            var cv = new CheckValue(this, cvOffset);
            if (PortRef != null && cv.BitOffset + cv.BitLength > PortRef.BitLength)
            {
                rs.Add(new Result_Port_PortItem(ResultCondition.Warning, PortRef, cv));
                return;
            }
            Referenz = cv;
            OnPropertyChanged("CVOffsetStr");
        }

        public override string MenuEntryName { get { return ToString(); } }

        public override string ToString()
        {
            return Nature() + "[" + DataTypeName + " @" + BitOffset + "]";
        }
    }

    /// <summary>
    /// Check variable (ANTIVALENT2) that tells whether the item it guards is valid.
    /// </summary>
    public class CheckValue : PortItem
    {
        /// <summary>Offset code for "no check value" (all ones of the 10-bit field).</summary>
        public static ushort OffsetInvalidCheckValue = 0x3FF;

        public CheckValue(PortItem owner, ushort bitOffset)
            : base(MVBDataTypeCollection.GetByName("ANTIVALENT2"), bitOffset)
        {
            Owner = owner;
            PortRef = owner.PortRef;
        }

        public PortItem Owner { get; private set; }

        public override string Nature()
        {
            return "CheckValue";
        }
    }

    /// <summary>
    /// Connection of a PV name to a bit offset of an L-Bus module.
    /// </summary>
    public class LBusReference
    {
        public LBusReference(PVName pvName, EAModule module, ushort bitOffset)
        {
            RefPVName = pvName;
            RefEAModule = module;
            BitOffset = bitOffset;
        }

        public PVName RefPVName { get; private set; }
        public EAModule RefEAModule { get; private set; }
        public ushort BitOffset { get; private set; }
    }
}
