/*
 * Exposes the name plus the process, MD and PD parameters of a single bus interface as bindable
 * properties that read and write straight through to the BusInterfaceContainer's parameter
 * objects. Each setter writes only when a container is set and the value differs. It then raises
 * its own change, IsApplyEnabled and the Apply command's can-execute state. Apply resets the
 * device's safety checksum, hands the three parameter objects back to the container's update
 * methods and calls ApplyBusInterfaces. Clear restores the entity name and resets the parameter
 * objects. Swapping the container re-announces every bound property at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Content
{
    /// <summary>
    /// The ViewModel of one bus interface's process, MD and PD communication parameters. The
    /// fields edit the bus interface's parameter containers; Apply commits them to the device,
    /// Clear returns them to the last applied state.
    /// </summary>
    public class BusInterfaceParameterViewModel : TdbSil2BaseViewModel, IBusInterfaceParameterViewModel
    {
        /// <summary>
        /// AnnounceAll raises these names after a container swap, Apply or Clear. Each must match a
        /// property name exactly, and a new bound property needs an entry here or the view keeps
        /// showing its old value.
        /// </summary>
        private static readonly string[] PropertyNames =
        {
            "BusInterfaceName",
            "Process_CycleTime",
            "Process_TrafficShaping",
            "MD_Com_ConfirmTimeout",
            "MD_Com_ReplyTimeout",
            "MD_Com_ConnectTimeout",
            "MD_Com_TTL",
            "MD_Com_QOS",
            "MD_Com_Protocol",
            "MD_Com_Marshall",
            "MD_Com_UdpPort",
            "MD_Com_TcpPort",
            "MD_Com_NumSessions",
            "PD_Com_TimeoutValue",
            "PD_Com_TTL",
            "PD_Com_QOS",
            "PD_Com_Marshall",
            "PD_Com_ValidityBehaviour",
            "PD_Com_Port"
        };

        /// <summary>
        /// Null until a bus interface is assigned; until then every property reads its type's
        /// default and ignores writes.
        /// </summary>
        private BusInterfaceContainer _busInterfaceContainer;

        public BusInterfaceParameterViewModel()
        {
            // Apply is allowed only when something differs from the applied state and the error
            // count is zero. Announce and OnErrorCounterUpdate make the command re-query this
            // guard.
            ApplyCommand = new RelayCommand(OnApplyCommand, o => IsApplyEnabled && ErrorCounter == 0);
            ClearCommand = new RelayCommand(OnClearCommand);
        }

        public ICommand ApplyCommand { get; set; }
        public ICommand ClearCommand { get; set; }

        /// <summary>
        /// Must be set before Apply runs, because OnApplyCommand uses it without a null check.
        /// </summary>
        public DeviceContainer DeviceContainer { get; set; }

        public BusInterfaceContainer BusInterfaceContainer
        {
            get { return _busInterfaceContainer; }
            set
            {
                // Raises every property so the form switches to the new interface's values in one
                // step.
                _busInterfaceContainer = value;
                OnPropertyChanged("BusInterfaceContainer");
                AnnounceAll();
            }
        }

        public override string MenuEntryName
        {
            // With NetworkId 2 and Name "ETH1" the header reads "[2] ETH1"; before a container is
            // set it falls back to a fixed label.
            get { return _busInterfaceContainer == null ? "Bus-Interface" : string.Format("[{0}] {1}", _busInterfaceContainer.NetworkId, _busInterfaceContainer.Name); }
        }

        /// <summary>
        /// Enum.GetValues yields one entry per named constant, so aliases sharing a value would
        /// repeat; Distinct keeps each value once for the selection lists.
        /// </summary>
        public List<Switch> SwitchList { get { return Enum.GetValues(typeof(Switch)).Cast<Switch>().Distinct().ToList(); } }
        public List<Protocol> ProtocolList { get { return Enum.GetValues(typeof(Protocol)).Cast<Protocol>().Distinct().ToList(); } }
        public List<ValidityBehavior> ValidityBehaviourList { get { return Enum.GetValues(typeof(ValidityBehavior)).Cast<ValidityBehavior>().Distinct().ToList(); } }

        public bool IsApplyEnabled
        {
            get
            {
                // The name is compared with the entity's stored name, while the three parameter
                // objects report their own IsDirty flags. Any single difference enables Apply.
                return _busInterfaceContainer != null &&
                    (_busInterfaceContainer.Name != _busInterfaceContainer.Entity.Name || _busInterfaceContainer.TrdpProcess.IsDirty || _busInterfaceContainer.MDComParameter.IsDirty || _busInterfaceContainer.PDComParameter.IsDirty);
            }
        }

        public string BusInterfaceName
        {
            get { return _busInterfaceContainer == null ? null : _busInterfaceContainer.Name; }
            // Writing only on a real change keeps the dirty state and change events quiet when the
            // view echoes the current value back.
            set { if (_busInterfaceContainer != null && value != _busInterfaceContainer.Name) { _busInterfaceContainer.Name = value; Announce("BusInterfaceName"); } }
        }

        /// <summary>
        /// Every parameter property below follows the same pattern as BusInterfaceName: the default
        /// value without a container, and write-through plus Announce on a change.
        /// </summary>
        public uint Process_CycleTime
        {
            get { return _busInterfaceContainer == null ? default(uint) : _busInterfaceContainer.TrdpProcess.CycleTime; }
            set { if (_busInterfaceContainer != null && value != _busInterfaceContainer.TrdpProcess.CycleTime) { _busInterfaceContainer.TrdpProcess.CycleTime = value; Announce("Process_CycleTime"); } }
        }
        public Switch Process_TrafficShaping
        {
            get { return _busInterfaceContainer == null ? default(Switch) : _busInterfaceContainer.TrdpProcess.TrafficShaping; }
            set { if (_busInterfaceContainer != null && value != _busInterfaceContainer.TrdpProcess.TrafficShaping) { _busInterfaceContainer.TrdpProcess.TrafficShaping = value; Announce("Process_TrafficShaping"); } }
        }
        public uint MD_Com_ConfirmTimeout
        {
            get { return _busInterfaceContainer == null ? default(uint) : _busInterfaceContainer.MDComParameter.ConfirmTimeout; }
            set { if (_busInterfaceContainer != null && value != _busInterfaceContainer.MDComParameter.ConfirmTimeout) { _busInterfaceContainer.MDComParameter.ConfirmTimeout = value; Announce("MD_Com_ConfirmTimeout"); } }
        }
        public uint MD_Com_ReplyTimeout
        {
            get { return _busInterfaceContainer == null ? default(uint) : _busInterfaceContainer.MDComParameter.ReplyTimeout; }
            set { if (_busInterfaceContainer != null && value != _busInterfaceContainer.MDComParameter.ReplyTimeout) { _busInterfaceContainer.MDComParameter.ReplyTimeout = value; Announce("MD_Com_ReplyTimeout"); } }
        }
        public uint MD_Com_ConnectTimeout
        {
            get { return _busInterfaceContainer == null ? default(uint) : _busInterfaceContainer.MDComParameter.ConnectTimeout; }
            set { if (_busInterfaceContainer != null && value != _busInterfaceContainer.MDComParameter.ConnectTimeout) { _busInterfaceContainer.MDComParameter.ConnectTimeout = value; Announce("MD_Com_ConnectTimeout"); } }
        }
        public uint MD_Com_TTL
        {
            get { return _busInterfaceContainer == null ? default(uint) : _busInterfaceContainer.MDComParameter.TimeToLive; }
            set { if (_busInterfaceContainer != null && value != _busInterfaceContainer.MDComParameter.TimeToLive) { _busInterfaceContainer.MDComParameter.TimeToLive = value; Announce("MD_Com_TTL"); } }
        }
        public uint MD_Com_QOS
        {
            get { return _busInterfaceContainer == null ? default(uint) : _busInterfaceContainer.MDComParameter.QualityOfService; }
            set { if (_busInterfaceContainer != null && value != _busInterfaceContainer.MDComParameter.QualityOfService) { _busInterfaceContainer.MDComParameter.QualityOfService = value; Announce("MD_Com_QOS"); } }
        }
        public Protocol MD_Com_Protocol
        {
            get { return _busInterfaceContainer == null ? default(Protocol) : _busInterfaceContainer.MDComParameter.Protocol; }
            set { if (_busInterfaceContainer != null && value != _busInterfaceContainer.MDComParameter.Protocol) { _busInterfaceContainer.MDComParameter.Protocol = value; Announce("MD_Com_Protocol"); } }
        }
        public Switch MD_Com_Marshall
        {
            get { return _busInterfaceContainer == null ? default(Switch) : _busInterfaceContainer.MDComParameter.Marshall; }
            set { if (_busInterfaceContainer != null && value != _busInterfaceContainer.MDComParameter.Marshall) { _busInterfaceContainer.MDComParameter.Marshall = value; Announce("MD_Com_Marshall"); } }
        }
        public uint MD_Com_UdpPort
        {
            get { return _busInterfaceContainer == null ? default(uint) : _busInterfaceContainer.MDComParameter.UdpPort; }
            set { if (_busInterfaceContainer != null && value != _busInterfaceContainer.MDComParameter.UdpPort) { _busInterfaceContainer.MDComParameter.UdpPort = value; Announce("MD_Com_UdpPort"); } }
        }
        public uint MD_Com_TcpPort
        {
            get { return _busInterfaceContainer == null ? default(uint) : _busInterfaceContainer.MDComParameter.TcpPort; }
            set { if (_busInterfaceContainer != null && value != _busInterfaceContainer.MDComParameter.TcpPort) { _busInterfaceContainer.MDComParameter.TcpPort = value; Announce("MD_Com_TcpPort"); } }
        }
        public uint MD_Com_NumSessions
        {
            get { return _busInterfaceContainer == null ? default(uint) : _busInterfaceContainer.MDComParameter.NumberOfSessions; }
            set { if (_busInterfaceContainer != null && value != _busInterfaceContainer.MDComParameter.NumberOfSessions) { _busInterfaceContainer.MDComParameter.NumberOfSessions = value; Announce("MD_Com_NumSessions"); } }
        }
        public uint PD_Com_TimeoutValue
        {
            get { return _busInterfaceContainer == null ? default(uint) : _busInterfaceContainer.PDComParameter.TimeoutValue; }
            set { if (_busInterfaceContainer != null && value != _busInterfaceContainer.PDComParameter.TimeoutValue) { _busInterfaceContainer.PDComParameter.TimeoutValue = value; Announce("PD_Com_TimeoutValue"); } }
        }
        public uint PD_Com_TTL
        {
            get { return _busInterfaceContainer == null ? default(uint) : _busInterfaceContainer.PDComParameter.TimeToLive; }
            set { if (_busInterfaceContainer != null && value != _busInterfaceContainer.PDComParameter.TimeToLive) { _busInterfaceContainer.PDComParameter.TimeToLive = value; Announce("PD_Com_TTL"); } }
        }
        public uint PD_Com_QOS
        {
            get { return _busInterfaceContainer == null ? default(uint) : _busInterfaceContainer.PDComParameter.QualityOfService; }
            set { if (_busInterfaceContainer != null && value != _busInterfaceContainer.PDComParameter.QualityOfService) { _busInterfaceContainer.PDComParameter.QualityOfService = value; Announce("PD_Com_QOS"); } }
        }
        public Switch PD_Com_Marshall
        {
            get { return _busInterfaceContainer == null ? default(Switch) : _busInterfaceContainer.PDComParameter.Marshall; }
            set { if (_busInterfaceContainer != null && value != _busInterfaceContainer.PDComParameter.Marshall) { _busInterfaceContainer.PDComParameter.Marshall = value; Announce("PD_Com_Marshall"); } }
        }
        public ValidityBehavior PD_Com_ValidityBehaviour
        {
            get { return _busInterfaceContainer == null ? default(ValidityBehavior) : _busInterfaceContainer.PDComParameter.ValidityBehavior; }
            set { if (_busInterfaceContainer != null && value != _busInterfaceContainer.PDComParameter.ValidityBehavior) { _busInterfaceContainer.PDComParameter.ValidityBehavior = value; Announce("PD_Com_ValidityBehaviour"); } }
        }
        public uint PD_Com_Port
        {
            get { return _busInterfaceContainer == null ? default(uint) : _busInterfaceContainer.PDComParameter.Port; }
            set { if (_busInterfaceContainer != null && value != _busInterfaceContainer.PDComParameter.Port) { _busInterfaceContainer.PDComParameter.Port = value; Announce("PD_Com_Port"); } }
        }

        protected override void OnErrorCounterUpdate(int value)
        {
            // A changed error count changes ApplyCommand's guard, so the command is told to
            // re-query it.
            base.OnErrorCounterUpdate(value);
            ((RelayCommand)ApplyCommand).RaiseCanExecuteChanged(null);
        }

        /// <summary>
        /// Commits the edits to the bus interface and the device; the parameters are part of the
        /// TDB, so the safety checksum is reset.
        /// </summary>
        protected void OnApplyCommand(object sender)
        {
            // There is no null check here because the can-execute guard only passes with a
            // container present, so Apply reached through the command always has one. The checksum
            // is reset before anything is written.
            DeviceContainer.ResetSafetyChecksum();
            // Each edited parameter object is handed to the container's own update method, and
            // after that the device applies all bus interfaces.
            _busInterfaceContainer.UpdateTrdpProcess(_busInterfaceContainer.TrdpProcess);
            _busInterfaceContainer.UpdateMdComParameter(_busInterfaceContainer.MDComParameter);
            _busInterfaceContainer.UpdatePdComParameter(_busInterfaceContainer.PDComParameter);
            DeviceContainer.ApplyBusInterfaces();
            // The name may have changed, so the menu header is rebuilt from MenuEntryName.
            if (MenuEntry != null)
                MenuEntry.Header = MenuEntryName;
            Inform(ResultCondition.Success, "Bus interface parameters applied", true);
            // Re-raises all fields and IsApplyEnabled so the view picks up the state left by the
            // updates.
            AnnounceAll();
        }

        protected void OnClearCommand(object sender)
        {
            // ClearCommand has no can-execute guard, so this expects a container to be set. The
            // name goes back to the entity's, and Reset is called on each parameter object.
            _busInterfaceContainer.Name = _busInterfaceContainer.Entity.Name;
            _busInterfaceContainer.TrdpProcess.Reset();
            _busInterfaceContainer.MDComParameter.Reset();
            _busInterfaceContainer.PDComParameter.Reset();
            Inform_Cleanup();
            AnnounceAll();
        }

        private void Announce(string name)
        {
            // Raises the edited property, then IsApplyEnabled and the command state, because any
            // single edit can flip the dirty result.
            OnPropertyChanged(name);
            OnPropertyChanged("IsApplyEnabled");
            ((RelayCommand)ApplyCommand).RaiseCanExecuteChanged(null);
        }

        private void AnnounceAll()
        {
            // This does not re-query ApplyCommand; only Announce and OnErrorCounterUpdate do that.
            foreach (var name in PropertyNames)
                OnPropertyChanged(name);
            OnPropertyChanged("IsApplyEnabled");
        }
    }
}
