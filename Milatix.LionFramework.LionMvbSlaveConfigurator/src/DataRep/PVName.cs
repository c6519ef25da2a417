/*
 * Defines two port items: PVName, a process value that can be linked to a bit range of an L-Bus
 * module's data, and Signal, a named value with a group and a cycle time. Each setter raises
 * change notification for its own property and for the text properties derived from it, so bound
 * views refresh. A PVName's link is an LBusReference that is also registered in the module's
 * ListLBusRefs; connecting and disconnecting keep both sides in step.
 */
using Milatix.LionFramework.LionMvbSlaveConfigurator.Results;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator.DataRep
{
    /// <summary>
    /// Process value of a port that is mapped to I/O data of an L-Bus module.
    /// </summary>
    public class PVName : PortItem
    {
        string _Name;
        FailsafeBehavior _FailsafeAction;

        /// <summary>
        /// FailsafeAction starts as HoldLastValue, the enum's zero value, until it is set.
        /// </summary>
        public PVName(MVBDataType type, ushort bitOffset, string name)
            : base(type, bitOffset)
        {
            _Name = name;
        }

        public string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
                OnPropertyChanged("Name");
            }
        }

        public FailsafeBehavior FailsafeAction
        {
            get { return _FailsafeAction; }
            set
            {
                _FailsafeAction = value;
                OnPropertyChanged("FailsafeAction");
                // FailsafeStr is derived from FailsafeAction, so it is notified as well.
                OnPropertyChanged("FailsafeStr");
            }
        }

        public string FailsafeStr { get { return FailsafeAction.ToString(); } }

        /// <summary>Stable key of this PV name inside its port (companion XML).</summary>
        public string Ident { get { return BitOffset + ":" + DataTypeName; } }

        /// <summary>
        /// Set only by ConnectToEAModule and cleared by DisconnectFromEAModule.
        /// </summary>
        public LBusReference LBusReferenz { get; private set; }

        /// <summary>1-based slot of the connected module, "-" when not connected.</summary>
        public string LBusSlotNr
        {
            get
            {
                // "-" also appears once the module has been removed from its station, because
                // Remove clears the module's Station.
                if (LBusReferenz == null || LBusReferenz.RefEAModule.Station == null)
                    return "-";
                // Example: a module at list index 2 shows slot "3".
                return (LBusReferenz.RefEAModule.Station.GetModuleIdx(LBusReferenz.RefEAModule) + 1).ToString();
            }
        }

        public string LBusOffset { get { return (LBusReferenz != null) ? LBusReferenz.BitOffset.ToString() : "-"; } }

        /// <summary>
        /// Connects this PV name to the module's data at bitOffset, replacing an earlier
        /// connection. A missing module or a range outside the module's data is reported.
        /// </summary>
        public ResultSet ConnectToEAModule(EAModule module, ushort bitOffset)
        {
            var rs = new ResultSet();
            // The old link is dropped first, so a null module leaves the PV name unconnected
            // rather than keeping its previous module.
            DisconnectFromEAModule();
            if (module == null)
            {
                rs.Add(new Result_Text(ResultCondition.Warning, ToString() + ": L-Bus module not found, PV name is not connected"));
                return rs;
            }

            // A source port is sent by the slave and so takes the module's input data; a sink port
            // maps to output data. A PV name without a port counts as input.
            bool bInput = PortRef == null || PortRef.Type == PortType.Source;
            // Example: 16 bits at offset 8 on a module with 2 input bytes and no diagnosis gives
            // 24 > 16, a warning; the connection is still made.
            if (bitOffset + BitLength > module.DataBitLength(bInput))
                rs.Add(new Result_Text(ResultCondition.Warning, ToString() + ": bit " + bitOffset + " exceeds the data of I/O module " + module));

            // The link is stored on both sides even when a range warning was added above.
            LBusReferenz = new LBusReference(this, module, bitOffset);
            module.ListLBusRefs.Add(LBusReferenz);
            OnPropertyChanged("LBusSlotNr");
            OnPropertyChanged("LBusOffset");
            return rs;
        }

        public void DisconnectFromEAModule()
        {
            if (LBusReferenz == null)
                return;
            // Removing the reference from the module's list keeps ListLBusRefs in step with the PV
            // names that point to the module.
            LBusReferenz.RefEAModule.ListLBusRefs.Remove(LBusReferenz);
            LBusReferenz = null;
            OnPropertyChanged("LBusSlotNr");
            OnPropertyChanged("LBusOffset");
        }

        /// <summary>
        /// Returns a fixed tag naming the item kind.
        /// </summary>
        public override string Nature()
        {
            return "PVName";
        }
    }

    /// <summary>
    /// Named diagnostic signal of a port.
    /// </summary>
    public class Signal : PortItem
    {
        /// <summary>
        /// CycleTime starts at 0, and both names start empty rather than null.
        /// </summary>
        ushort _CycleTime;
        string _SignalGroupName = "";
        string _SignalName = "";

        public Signal(MVBDataType type, ushort bitOffset)
            : base(type, bitOffset)
        {
        }

        public ushort CycleTime
        {
            get { return _CycleTime; }
            set { _CycleTime = value; OnPropertyChanged("CycleTime"); }
        }

        public string SignalGroupName
        {
            get { return _SignalGroupName; }
            set { _SignalGroupName = value; OnPropertyChanged("SignalGroupName"); }
        }

        public string SignalName
        {
            get { return _SignalName; }
            set { _SignalName = value; OnPropertyChanged("SignalName"); }
        }

        public override string Nature()
        {
            return "Signal";
        }
    }
}
