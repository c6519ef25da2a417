/*
 * Results report findings of loading, editing and placing items. The Result base stores a
 * condition and takes a unique ID from one counter shared by every subclass. The subclasses copy
 * the positions and lengths they report when they are built, but format their text only when
 * ResultDescription is read, so item names come from each item's ToString at that moment.
 */
using System.Threading;
using Milatix.LionFramework.LionMvbSlaveConfigurator.DataRep;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator.Results
{
    /// <summary>Success is the default value, which ResultSet treats as "nothing reported".</summary>
    public enum ResultCondition
    {
        /// <summary>
        /// Set to 0 explicitly so that default(ResultCondition) is Success; Warning is 1 and Error
        /// is 2.
        /// </summary>
        Success = 0,
        Warning,
        Error
    }

    /// <summary>
    /// One finding of a load, save, import or edit. Every result gets its own ID, so the same
    /// result shown twice is listed once.
    /// </summary>
    public abstract class Result
    {
        /// <summary>
        /// One counter for all subclasses, so no two results share an ID.
        /// </summary>
        static int _LastID;

        protected Result(ResultCondition condition)
        {
            Condition = condition;
            // Interlocked.Increment is atomic, so results created on several threads still get
            // distinct IDs; the first ID is 1.
            ID = Interlocked.Increment(ref _LastID);
        }

        public ResultCondition Condition { get; private set; }
        public int ID { get; private set; }
        public abstract string ResultDescription { get; }

        public override string ToString()
        {
            // The enum name comes first, as in "Warning: " followed by the description.
            return Condition + ": " + ResultDescription;
        }
    }

    public class Result_Text : Result
    {
        readonly string _Text;

        public Result_Text(ResultCondition condition, string text)
            : base(condition)
        {
            _Text = text;
        }

        public override string ResultDescription { get { return _Text; } }
    }

    /// <summary>An item that does not fit into its port (Item_Ref beyond Port_Ref).</summary>
    public class Result_Port_PortItem : Result
    {
        public Result_Port_PortItem(ResultCondition condition, Port port, PortItem item)
            : base(condition)
        {
            Port_Ref = port;
            // A port always spans from bit 0 to its full BitLength, so only the length needs
            // recording.
            Port_BitPosition = 0;
            Port_BitLength = port.BitLength;
            Item_Ref = item;
            Item_BitPosition = item.BitOffset;
            Item_BitLength = item.BitLength;
        }

        public Port Port_Ref { get; private set; }
        public ushort Port_BitPosition { get; private set; }
        public ushort Port_BitLength { get; private set; }
        public PortItem Item_Ref { get; private set; }
        public ushort Item_BitPosition { get; private set; }
        public ushort Item_BitLength { get; private set; }

        public override string ResultDescription
        {
            get
            {
                // For a 4-byte source at address 12 and a 16-bit item at bit 24 this reads "Port
                // Source 12 (32 bits): ", then the item, then " with 16 bits at bit 24 does not
                // fit into the port".
                return "Port " + Port_Ref.Ident + " (" + Port_BitLength + " bits): " + Item_Ref + " with " + Item_BitLength
                    + " bits at bit " + Item_BitPosition + " does not fit into the port";
            }
        }
    }

    /// <summary>Two items of a port that share bits.</summary>
    public class Result_Port_ItemItem : Result
    {
        public Result_Port_ItemItem(ResultCondition condition, PortItem item1, PortItem item2)
            : base(condition)
        {
            Item1_Ref = item1;
            Item1_BitPosition = item1.BitOffset;
            Item1_BitLength = item1.BitLength;
            Item2_Ref = item2;
            Item2_BitPosition = item2.BitOffset;
            Item2_BitLength = item2.BitLength;
        }

        public PortItem Item1_Ref { get; private set; }
        public ushort Item1_BitPosition { get; private set; }
        public ushort Item1_BitLength { get; private set; }
        public PortItem Item2_Ref { get; private set; }
        public ushort Item2_BitPosition { get; private set; }
        public ushort Item2_BitLength { get; private set; }

        public override string ResultDescription
        {
            get
            {
                // The port prefix comes from the second item and is left out when that item has no
                // PortRef; in CheckPlace the second item is the one already in the port.
                string port = (Item2_Ref.PortRef != null) ? "Port " + Item2_Ref.PortRef.Ident + ": " : "";
                return port + Item1_Ref + " at " + Item1_BitPosition + ":" + Item1_BitLength + " overlaps " + Item2_Ref
                    + " at " + Item2_BitPosition + ":" + Item2_BitLength;
            }
        }
    }

    /// <summary>A data item that could not be placed into an L-Bus module.</summary>
    public class Result_EAModule_Insert : Result
    {
        public Result_EAModule_Insert(ResultCondition condition, EAModule module, EADataItem newItem, EADataItem concernedItem, EAModuleInsertReason reason)
            : base(condition)
        {
            ModuleRef = module;
            NewItemRef = newItem;
            ConcernedItemRef = concernedItem;
            Reason = reason;
        }

        public EAModule ModuleRef { get; private set; }
        public EADataItem NewItemRef { get; private set; }
        public EADataItem ConcernedItemRef { get; private set; }
        public EAModuleInsertReason Reason { get; private set; }

        public override string ResultDescription
        {
            get
            {
                // The concerned item appears only when one is given, and the reason is written as
                // its enum name.
                return "I/O module " + ModuleRef + " can't place " + NewItemRef
                    + (ConcernedItemRef != null ? " in " + ConcernedItemRef : "") + ": " + Reason;
            }
        }
    }
}
