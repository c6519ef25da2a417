/*
 * Holds detached copies of a bus interface's process, MD and PD com parameter entities, which the
 * bound properties read and write. Setting BusInterfaceContainer or running Restore refills the
 * copies from that container's entities. Apply checks the values, gives fresh copies to the bus
 * interface in new containers and asks the device to apply its bus interfaces. IsModified marks
 * unapplied edits, and Apply is enabled only while no validation errors are counted.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Container;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
    /// <summary>
    /// Edits the process, MD and PD communication parameters of one bus interface. The values are
    /// edited here and written with Apply as new parameter entities; Restore reads them again.
    /// </summary>
    public class BusInterfaceParameterViewModel : TdbBaseViewModel, IBusInterfaceParameterViewModel
    {
        private DeviceContainer _deviceContainer;
        private BusInterfaceContainer _busInterfaceContainer;
        /// <summary>
        /// These start as empty entities so that the bound getters have an object to read before
        /// any bus interface is set.
        /// </summary>
        private TrdpProcess _process = new TrdpProcess();
        private MDComParameter _md = new MDComParameter();
        private PDComParameter _pd = new PDComParameter();

        public BusInterfaceParameterViewModel()
        {
            // CanExecute is queried again whenever the error counter changes; see
            // OnErrorCounterUpdate.
            ApplyCommand = new RelayCommand(OnApplyCommand, o => ErrorCounter == 0 && BusInterfaceContainer != null);
            // Restore drops unapplied edits by copying the entities again; with no bus interface
            // set it does nothing.
            RestoreCommand = new RelayCommand(o => ReadFromContainer());
        }

        public ICommand ApplyCommand { get; private set; }
        public ICommand RestoreCommand { get; private set; }

        /// <summary>
        /// For a bus interface named N with network id 2, this gives "N [2]".
        /// </summary>
        public override string MenuEntryName => BusInterfaceContainer != null
            ? string.Format("{0} [{1}]", BusInterfaceContainer.Name, BusInterfaceContainer.NetworkId) : "Bus interface";

        public string HeaderIdent => "Parameters of bus interface " + MenuEntryName;

        public DeviceContainer DeviceContainer
        {
            get { return _deviceContainer; }
            set { _deviceContainer = value; OnPropertyChanged("DeviceContainer"); }
        }

        public BusInterfaceContainer BusInterfaceContainer
        {
            get { return _busInterfaceContainer; }
            set
            {
                // Setting null makes ReadFromContainer return at once, so the previous edit copies
                // stay in place.
                _busInterfaceContainer = value;
                OnPropertyChanged("BusInterfaceContainer");
                OnPropertyChanged("HeaderIdent");
                ReadFromContainer();
                // An updated bus interface replaces its container (and its telegram containers),
                // so the telegram entries below are built anew on the containers the device holds.
                if (MenuEntry != null && value != null)
                {
                    MenuEntry.RemoveAll();
                    TdbNavigationViewModel.AddTelegramsEntry(DeviceContainer, MenuEntry, value);
                }
            }
        }

        /// <summary>
        /// A new list is built on each read.
        /// </summary>
        public List<Switch> SwitchList => new List<Switch> { Switch.On, Switch.Off };
        public List<Protocol> ProtocolList => new List<Protocol> { Protocol.UDP, Protocol.TCP };
        public List<ValidityBehavior> ValidityBehaviourList => new List<ValidityBehavior> { ValidityBehavior.Zero, ValidityBehavior.Keep };

        public string BusInterfaceName
        {
            get { return BusInterfaceContainer?.Name; }
            // The setter discards the value, so the name cannot be changed from this view.
            set { }
        }

        /// <summary>
        /// Each setter writes straight into the edit copy and calls Changed, even when the value is
        /// the same.
        /// </summary>
        public uint Process_CycleTime { get { return _process.CycleTime; } set { _process.CycleTime = value; Changed(); } }
        public Switch Process_TrafficShaping { get { return _process.TrafficShaping; } set { _process.TrafficShaping = value; Changed(); } }

        public uint MD_Com_ConfirmTimeout { get { return _md.ConfirmTimeout; } set { _md.ConfirmTimeout = value; Changed(); } }
        public uint MD_Com_ReplyTimeout { get { return _md.ReplyTimeout; } set { _md.ReplyTimeout = value; Changed(); } }
        public uint MD_Com_ConnectTimeout { get { return _md.ConnectTimeout; } set { _md.ConnectTimeout = value; Changed(); } }
        public uint MD_Com_TTL { get { return _md.TimeToLive; } set { _md.TimeToLive = value; Changed(); } }
        public uint MD_Com_QOS { get { return _md.QualityOfService; } set { _md.QualityOfService = value; Changed(); } }
        public Protocol MD_Com_Protocol { get { return _md.Protocol; } set { _md.Protocol = value; Changed(); } }
        public Switch MD_Com_Marshall { get { return _md.Marshall; } set { _md.Marshall = value; Changed(); } }
        public uint MD_Com_UdpPort { get { return _md.UdpPort; } set { _md.UdpPort = value; Changed(); } }
        public uint MD_Com_TcpPort { get { return _md.TcpPort; } set { _md.TcpPort = value; Changed(); } }
        public uint MD_Com_NumSessions { get { return _md.NumberOfSessions; } set { _md.NumberOfSessions = value; Changed(); } }

        public uint PD_Com_TimeoutValue { get { return _pd.TimeoutValue; } set { _pd.TimeoutValue = value; Changed(); } }
        public uint PD_Com_TTL { get { return _pd.TimeToLive; } set { _pd.TimeToLive = value; Changed(); } }
        public uint PD_Com_QOS { get { return _pd.QualityOfService; } set { _pd.QualityOfService = value; Changed(); } }
        public Switch PD_Com_Marshall { get { return _pd.Marshall; } set { _pd.Marshall = value; Changed(); } }
        public ValidityBehavior PD_Com_ValidityBehaviour { get { return _pd.ValidityBehavior; } set { _pd.ValidityBehavior = value; Changed(); } }
        public uint PD_Com_Port { get { return _pd.Port; } set { _pd.Port = value; Changed(); } }

        public bool IsModified { get; private set; }

        private void Changed()
        {
            // Only IsModified is announced here; the edited property's own change is not raised.
            IsModified = true;
            OnPropertyChanged("IsModified");
        }

        protected override void OnErrorCounterUpdate(int value)
        {
            // The base runs first, and then the Apply command queries CanExecute again so that its
            // enabled state follows the new error count.
            base.OnErrorCounterUpdate(value);
            ((RelayCommand)ApplyCommand).RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Copies the entities of the bus interface's containers into the edit copies.
        /// </summary>
        private void ReadFromContainer()
        {
            if (BusInterfaceContainer == null)
                return;
            // Each container's ApplyChanges runs before its Entity is copied, so the copy includes
            // whatever that call writes into the entity.
            BusInterfaceContainer.TrdpProcess.ApplyChanges();
            BusInterfaceContainer.MDComParameter.ApplyChanges();
            BusInterfaceContainer.PDComParameter.ApplyChanges();
            _process = Copy(BusInterfaceContainer.TrdpProcess.Entity);
            _md = Copy(BusInterfaceContainer.MDComParameter.Entity);
            _pd = Copy(BusInterfaceContainer.PDComParameter.Entity);
            IsModified = false;
            // An empty property name tells WPF bindings that all properties have changed, so every
            // field reloads from the new copies.
            OnPropertyChanged(string.Empty);
        }

        private void OnApplyCommand(object obj)
        {
            // A failed check reports an error and returns before anything is written to the bus
            // interface.
            if (Process_CycleTime == 0)
            {
                Inform(ResultCondition.Error, "Process cycle time must be greater than 0", true);
                return;
            }
            // Example: a QoS of 8 or a TTL of 256 on either side is rejected, while 7 and 255
            // pass.
            if (MD_Com_QOS > 7 || PD_Com_QOS > 7 || MD_Com_TTL > 255 || PD_Com_TTL > 255)
            {
                Inform(ResultCondition.Error, "QoS must be 0..7 and TTL 0..255", true);
                return;
            }
            // Fresh copies go to the new containers, so later edits here do not reach the applied
            // entities until the next Apply.
            BusInterfaceContainer.UpdateTrdpProcess(new TrdpProcessContainer(Copy(_process)));
            BusInterfaceContainer.UpdateMdComParameter(new MDComParameterContainer(Copy(_md)));
            BusInterfaceContainer.UpdatePdComParameter(new PDComParameterContainer(Copy(_pd)));
            // The bus interface applies its changes first, and then the device applies its bus
            // interfaces; without a device, the second step is skipped.
            BusInterfaceContainer.ApplyChanges();
            DeviceContainer?.ApplyBusInterfaces();
            IsModified = false;
            OnPropertyChanged("IsModified");
            Inform(ResultCondition.Success, "Bus interface parameters applied", true);
        }

        /// <summary>
        /// Member-wise copy through the XML serializer's public properties, so edits never touch
        /// the entity held by the device until they are applied.
        /// </summary>
        private static T Copy<T>(T source) where T : new()
        {
            var copy = new T();
            // A null source yields a default-constructed T rather than null.
            if (source == null)
                return copy;
            foreach (var p in typeof(T).GetProperties())
            {
                // Only readable, writable, non-indexed properties are copied, and their values are
                // assigned as they are, so a property holding an array or other object is shared
                // by source and copy.
                if (p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
                    p.SetValue(copy, p.GetValue(source, null), null);
            }
            return copy;
        }
    }
}
