/*
 * Edits one telegram's source or destination, its MD or PD parameters and its SDT settings, and
 * writes accepted changes back into the telegram, its bus interface and the device. The public
 * container setters load working copies: EditSource, EditDestination and the private MD and PD
 * copies. Those copies are filled through the same public properties the view binds to, so every
 * loaded value raises change notifications. The IDataErrorInfo indexer validates fields and
 * records the results in flags that Apply checks before it writes anything. Clear restores the
 * last applied state and reloads the copies. TelegramContainer must be set before SourceContainer
 * or DestinationContainer, because loading a destination and several getters read it.
 */
namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Content
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Input;
    using Milatix.LionFramework.Data.Trdp;
    using Milatix.LionFramework.Infrastructure;
    using Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container;
    using Microsoft.Practices.Prism.Regions;
    using TelegramContainer = Container.TelegramContainer;

    /// <summary>
    /// View model behind one telegram's parameter page. It reports per-field errors through
    /// IDataErrorInfo and takes part in Prism region navigation through INavigationAware.
    /// </summary>
    public class TelegramParameterViewModel : TdbSil2BaseViewModel, ITelegramParameterViewModel, IDataErrorInfo, INavigationAware
    {

        #region Fields

        /// <summary>
        /// Working copy of the MD parameters; null when the telegram has no MD parameters, and then
        /// the Md* properties return fixed defaults.
        /// </summary>
        private MDParameterContainer _editMdParameter;
        /// <summary>
        /// Working copy of the PD parameters; null when the telegram has no PD parameters, and then
        /// the Pd* properties return fixed defaults.
        /// </summary>
        private PDParameterContainer _editPdParameter;

        /// <summary>
        /// Backing fields for the public container properties; the source, destination, MD and PD
        /// ones are the committed data that the working copies are loaded from.
        /// </summary>
        private DeviceContainer _deviceContainer;
        private BusInterfaceContainer _busInterfaceContainer;
        private TelegramContainer _telegramContainer;
        private SourceContainer _sourceContainer;
        private DestinationContainer _destinationContainer;
        private MDParameterContainer _mdParameterContainer;
        private PDParameterContainer _pdParameterContainer;

        /// <summary>
        /// Validation results written only by Validate as the binding queries each field.
        /// OnApplyCommand reads several of them. They start as false, so a rule that has not been
        /// evaluated yet counts as failing when Apply checks it.
        /// </summary>
        private bool IsSourceIdValid;
        private bool IsDestinationIdValid;
        private bool IsSmiValid;
        private bool IsSmi2Valid;
        private bool IsUdvValid;
        private bool IsNrxSafeValid;
        private bool IsRxPeriodValid;
        private bool IsTxPeriodValid;
        private bool IsUriValid;
        private bool IsPdCycleValid;
        private bool IsNguardValid;

        /// <summary>
        /// Base tooltip texts; SinkDestinationTT_Name and SinkDestinationTT_Uri extend them when
        /// the telegram is a sink.
        /// </summary>
        private string _destinationTT_Default_Name = "Name of the Destination";
        private string _destinationTT_Default_Uri = "Uri of the Destination";

        /// <summary>
        /// Every value of each enum, in declaration order, so the view can offer them as choices.
        /// </summary>
        private List<Switch> _switchList = new List<Switch>(Enum.GetValues(typeof(Switch)).Cast<Switch>());
        private List<Protocol> _protocolList = new List<Protocol>(Enum.GetValues(typeof(Protocol)).Cast<Protocol>());
        private List<ValidityBehavior> _validityBehaviourList = new List<ValidityBehavior>(Enum.GetValues(typeof(ValidityBehavior)).Cast<ValidityBehavior>());

        #endregion Fields


        #region Constructor

        public TelegramParameterViewModel()
        {
            // Apply is gated by OnCanApply. OnErrorCounterUpdate re-queries it whenever the error
            // count changes.
            ApplyCommand = new RelayCommand(OnApplyCommand, OnCanApply);
            ClearCommand = new RelayCommand(OnClearCommand);
        }
        /// <summary>
        /// Apply is allowed only when some working copy is dirty and no validation error is
        /// counted. For example, a dirty source with ErrorCounter 1 keeps Apply disabled.
        /// </summary>
        private bool OnCanApply(object arg)
        {
            return IsApplyEnabled && (ErrorCounter <= 0);
        }

        #endregion Constructor


        #region Properties

        public SourceContainer EditSource { get; set; }

        public DestinationContainer EditDestination { get; set; }

        /// <summary>
        /// Computed on every read with no backing field. This is why each editing setter raises a
        /// notification for it after writing.
        /// </summary>
        public bool IsApplyEnabled
        {
            get
            {
                // A null working copy counts as not dirty, so a telegram without, for example, MD
                // parameters never enables Apply through that part.
                bool isSourceDirty = EditSource != null && EditSource.IsDirty;
                bool isDestinationDirty = EditDestination != null && EditDestination.IsDirty;
                bool isMdDirty = _editMdParameter != null && _editMdParameter.IsDirty;
                bool isPdDirty = _editPdParameter != null && _editPdParameter.IsDirty;
                return isSourceDirty || isDestinationDirty || isMdDirty || isPdDirty;
            }
        }

        /// <summary>
        /// Pass-through to EditSource. It reads 0 while there is no working copy. The setter writes
        /// only a changed value, but it raises both notifications in every case, even when
        /// EditSource is null. The other source, destination, MD and PD properties below follow
        /// this same pattern.
        /// </summary>
        public uint SourceId
        {
            get
            {
                return EditSource == null ? 0 : EditSource.Id;
            }
            set
            {
                if (EditSource != null && value != EditSource.Id) EditSource.Id = value;

                OnPropertyChanged("SourceId");
                OnPropertyChanged("IsApplyEnabled");
            }
        }

        public string SourceName
        {
            get
            {
                return EditSource == null ? string.Empty : EditSource.Name;
            }
            set
            {
                if (EditSource != null && value != EditSource.Name) EditSource.Name = value;

                OnPropertyChanged("SourceName");
                OnPropertyChanged("IsApplyEnabled");
            }
        }

        public string SourceUri1
        {
            get
            {
                return EditSource == null ? string.Empty : EditSource.Uri1;
            }
            set
            {
                if (EditSource != null && value != EditSource.Uri1) EditSource.Uri1 = value;

                OnPropertyChanged("SourceUri1");
                OnPropertyChanged("IsApplyEnabled");
            }
        }

        public string SourceUri2
        {
            get
            {
                return EditSource == null ? string.Empty : EditSource.Uri2;
            }
            set
            {
                if (EditSource != null && value != EditSource.Uri2) EditSource.Uri2 = value;

                OnPropertyChanged("SourceUri2");
                OnPropertyChanged("IsApplyEnabled");
            }
        }

        /// <summary>
        /// Pass-through to EditDestination, with the same defaults and notification behaviour as
        /// the source properties.
        /// </summary>
        public UInt32 DestinationId
        {
            get
            {
                return EditDestination == null ? 0 : EditDestination.Id;
            }
            set
            {
                if (EditDestination != null && value != EditDestination.Id) EditDestination.Id = value;

                OnPropertyChanged("DestinationId");
                OnPropertyChanged("IsApplyEnabled");
            }
        }

        public string DestinationName
        {
            get
            {
                return EditDestination == null ? string.Empty : EditDestination.Name;
            }
            set
            {
                if (EditDestination != null && value != EditDestination.Name) EditDestination.Name = value;

                OnPropertyChanged("DestinationName");
                OnPropertyChanged("IsApplyEnabled");
            }
        }

        public string DestinationUri
        {
            get
            {
                return EditDestination == null ? string.Empty : EditDestination.Uri;
            }
            set
            {
                if (EditDestination != null && value != EditDestination.Uri) EditDestination.Uri = value;

                OnPropertyChanged("DestinationUri");
                OnPropertyChanged("IsApplyEnabled");
            }
        }

        /// <summary>
        /// Tooltip for the destination name. For a sink telegram it reads "Name of the Destination
        /// for the Join Multicast Group". It needs TelegramContainer to be set.
        /// </summary>
        public string SinkDestinationTT_Name
        {
            get
            {
                if (TelegramContainer.Direction == Directions.Sink)
                {
                    return string.Format("{0} for the Join Multicast Group", _destinationTT_Default_Name);
                }
                return _destinationTT_Default_Name;
            }
        }

        /// <summary>
        /// Same as SinkDestinationTT_Name, but for the destination URI tooltip.
        /// </summary>
        public string SinkDestinationTT_Uri
        {
            get
            {
                if (TelegramContainer.Direction == Directions.Sink)
                {
                    return string.Format("{0} for the Join Multicast Group", _destinationTT_Default_Uri);
                }
                return _destinationTT_Default_Uri;
            }
        }

        /// <summary>
        /// MD pass-throughs. Without an MD working copy they read 0, Switch.Off or Protocol.Tcp,
        /// and their setters change nothing.
        /// </summary>
        public uint MdConfirmTimeout
        {
            get
            {
                return _editMdParameter == null ? 0 : _editMdParameter.ConfirmTimeout;
            }
            set
            {
                if (_editMdParameter != null && value != _editMdParameter.ConfirmTimeout) _editMdParameter.ConfirmTimeout = value;

                OnPropertyChanged("MdConfirmTimeout");
                OnPropertyChanged("IsApplyEnabled");
            }
        }

        public uint MdReplyTimeout
        {
            get
            {
                return _editMdParameter == null ? 0 : _editMdParameter.ReplyTimeout;
            }
            set
            {
                if (_editMdParameter != null && value != _editMdParameter.ReplyTimeout) _editMdParameter.ReplyTimeout = value;

                OnPropertyChanged("MdReplyTimeout");
                OnPropertyChanged("IsApplyEnabled");
            }
        }

        public Switch MdMarshall
        {
            get
            {
                return _editMdParameter == null ? Switch.Off : _editMdParameter.Marshall;
            }
            set
            {
                if (_editMdParameter != null && value != _editMdParameter.Marshall) _editMdParameter.Marshall = value;

                OnPropertyChanged("MdMarshall");
                OnPropertyChanged("IsApplyEnabled");
            }
        }

        public Switch MdCallback
        {
            get
            {
                return _editMdParameter == null ? Switch.Off : _editMdParameter.Callback;
            }
            set
            {
                if (_editMdParameter != null && value != _editMdParameter.Callback) _editMdParameter.Callback = value;

                OnPropertyChanged("MdCallback");
                OnPropertyChanged("IsApplyEnabled");
            }
        }

        public Protocol MdProtocol
        {
            get
            {
                return _editMdParameter == null ? Protocol.Tcp : _editMdParameter.Protocol;
            }
            set
            {
                if (_editMdParameter != null && value != _editMdParameter.Protocol) _editMdParameter.Protocol = value;

                OnPropertyChanged("MdProtocol");
                OnPropertyChanged("IsApplyEnabled");
            }
        }

        /// <summary>
        /// PD pass-throughs. Without a PD working copy they read 0, Switch.Off, SwitchTriState.Off
        /// or ZeroOnTimeoutAndError, and their setters change nothing.
        /// </summary>
        public uint PdTimeout
        {
            get
            {
                return _editPdParameter == null ? 0 : _editPdParameter.Timeout;
            }
            set
            {
                if (_editPdParameter != null && value != _editPdParameter.Timeout) _editPdParameter.Timeout = value;

                OnPropertyChanged("PdTimeout");
                OnPropertyChanged("IsApplyEnabled");
            }
        }

        public uint PdCycle
        {
            get
            {
                return _editPdParameter == null ? 0 : _editPdParameter.Cycle;
            }
            set
            {
                if (_editPdParameter != null && value != _editPdParameter.Cycle) _editPdParameter.Cycle = value;

                OnPropertyChanged("PdCycle");
                OnPropertyChanged("IsApplyEnabled");
            }
        }

        public Switch PdMarshall
        {
            get
            {
                return _editPdParameter == null ? Switch.Off : _editPdParameter.Marshall;
            }
            set
            {
                if (_editPdParameter != null && value != _editPdParameter.Marshall) _editPdParameter.Marshall = value;

                OnPropertyChanged("PdMarshall");
                OnPropertyChanged("IsApplyEnabled");
            }
        }

        public SwitchTriState PdCallback
        {
            get
            {
                return _editPdParameter == null ? SwitchTriState.Off : _editPdParameter.Callback;
            }
            set
            {
                if (_editPdParameter != null && value != _editPdParameter.Callback) _editPdParameter.Callback = value;

                OnPropertyChanged("PdCallback");
                OnPropertyChanged("IsApplyEnabled");
            }
        }

        public ValidityBehavior PdValidityBehaviour
        {
            get
            {
                return _editPdParameter == null ? ValidityBehavior.ZeroOnTimeoutAndError : _editPdParameter.ValidityBehaviour;
            }
            set
            {
                if (_editPdParameter != null && value != _editPdParameter.ValidityBehaviour) _editPdParameter.ValidityBehaviour = value;

                OnPropertyChanged("PdValidityBehaviour");
                OnPropertyChanged("IsApplyEnabled");
            }
        }

        public uint PdRedundant
        {
            get
            {
                return _editPdParameter == null ? 0 : _editPdParameter.Redundant;
            }
            set
            {
                if (_editPdParameter != null && value != _editPdParameter.Redundant) _editPdParameter.Redundant = value;

                OnPropertyChanged("PdRedundant");
                OnPropertyChanged("IsApplyEnabled");
            }
        }

        /// <summary>
        /// SDT can be switched on only for a PD telegram whose DataSetId is not one of the device's
        /// diagnostic datasets. Reading it needs both DeviceContainer and TelegramContainer to be
        /// set.
        /// </summary>
        public bool IsEnabledSdt
        {
            get
            {
                return CanEnableSdt && !DeviceContainer.DiagnosticDatasets.Any(x => x.Id == TelegramContainer.DataSetId);
            }
        }

        /// <summary>
        /// Requires both the PD working copy and the committed PD container, so it is false until a
        /// PD parameter has been loaded.
        /// </summary>
        public bool CanEnableSdt
        {
            get
            {
                return _editPdParameter != null && HasPdParameter;
            }
        }

        /// <summary>
        /// Reads from EditSource when there is one, otherwise from EditDestination. At least one of
        /// them must be set, or the read throws.
        /// </summary>
        public bool IsSdtSelected
        {
            get
            {
                return EditSource == null ? EditDestination.IsSdtSelected : EditSource.IsSdtSelected;
            }
            set
            {
                // The value is written to every working copy that exists, so source and
                // destination stay in step. Notifications fire only when one of them actually
                // changed.
                bool changedFlag = false;

                if (EditSource != null && value != EditSource.IsSdtSelected)
                {
                    EditSource.IsSdtSelected = value;
                    changedFlag = true;
                }

                if (EditDestination != null && value != EditDestination.IsSdtSelected)
                {
                    EditDestination.IsSdtSelected = value;
                    changedFlag = true;
                }

                // Turning SDT on forces the PD validity behaviour to ZeroOnTimeoutAndError. This
                // goes through the property setter, so it also raises that property's
                // notifications.
                if (value)
                {
                    PdValidityBehaviour = ValidityBehavior.ZeroOnTimeoutAndError;
                }

                if (changedFlag)
                {
                    OnPropertyChanged("IsSdtSelected");
                    // IsSMI2Enabled depends on IsSdtSelected, so the view must re-read it; that
                    // read may also clear SMI2.
                    OnPropertyChanged("IsSMI2Enabled");
                    OnPropertyChanged("IsApplyEnabled");
                }
            }
        }

        /// <summary>
        /// The SDT pass-throughs notify only on a real change, unlike the source and destination
        /// properties. They write straight into the SDT object, which the working copy shares with
        /// the committed container it was loaded from.
        /// </summary>
        public uint Smi
        {
            get
            {
                return SDT == null ? 0 : SDT.Smi1;
            }
            set
            {
                if (SDT != null && value != SDT.Smi1)
                {
                    SDT.Smi1 = value;
                    OnPropertyChanged("Smi");
                    OnPropertyChanged("IsApplyEnabled");
                }
            }
        }

        /// <summary>
        /// Same reading and writing rules as IsSdtSelected. Checking it also forces
        /// ZeroOnTimeoutAndError.
        /// </summary>
        public bool IsSmi2Checked
        {
            get
            {
                return EditSource == null ? EditDestination.IsSmi2Checked : EditSource.IsSmi2Checked;
            }
            set
            {
                bool changedFlag = false;
                if (EditSource != null && value != EditSource.IsSmi2Checked)
                {
                    EditSource.IsSmi2Checked = value;
                    changedFlag = true;
                }

                if (EditDestination != null && value != EditDestination.IsSmi2Checked)
                {
                    EditDestination.IsSmi2Checked = value;
                    changedFlag = true;
                }

                if (value)
                {
                    PdValidityBehaviour = ValidityBehavior.ZeroOnTimeoutAndError;
                }

                if (changedFlag)
                {
                    OnPropertyChanged("IsSmi2Checked");
                    OnPropertyChanged("IsApplyEnabled");
                }
            }
        }

        public uint Smi2
        {
            get
            {
                return SDT == null ? 0 : SDT.Smi2;
            }
            set
            {
                if (SDT != null && value != SDT.Smi2)
                {
                    SDT.Smi2 = value;
                    OnPropertyChanged("Smi2");
                    OnPropertyChanged("IsApplyEnabled");
                }
            }
        }

        /// <summary>
        /// Reading this has side effects. When SDT is off or the telegram is not a sink, the getter
        /// unchecks SMI2 and sets Smi2 to 0 before returning false. For example, a source telegram
        /// with SDT selected reads false and has its Smi2 zeroed.
        /// </summary>
        public bool IsSMI2Enabled
        {
            get
            {
                if ((!IsSdtSelected) || (!HasDestination))
                {
                    IsSmi2Checked = false;
                    Smi2 = 0;
                }
                return IsSdtSelected && HasDestination;
            }
        }

        /// <summary>
        /// Stored as ushort. Validate accepts only 1 to 255 while SDT is selected.
        /// </summary>
        public ushort Udv
        {
            get
            {
                return SDT == null ? (ushort)0 : SDT.Udv;
            }
            set
            {
                if (SDT != null && value != SDT.Udv)
                {
                    SDT.Udv = value;
                    OnPropertyChanged("Udv");
                    OnPropertyChanged("IsApplyEnabled");
                }
            }
        }

        public ushort RxPeriod
        {
            get
            {
                return SDT == null ? (ushort)0 : SDT.RxPeriod;
            }
            set
            {
                if (SDT != null && value != SDT.RxPeriod)
                {
                    SDT.RxPeriod = value;
                    OnPropertyChanged("RxPeriod");
                    OnPropertyChanged("IsApplyEnabled");
                }
            }
        }

        public ushort TxPeriod
        {
            get
            {
                return SDT == null ? (ushort)0 : SDT.TxPeriod;
            }
            set
            {
                if (SDT != null && value != SDT.TxPeriod)
                {
                    SDT.TxPeriod = value;
                    OnPropertyChanged("TxPeriod");
                    OnPropertyChanged("IsApplyEnabled");
                }
            }
        }

        /// <summary>
        /// Stored as a byte, so 0 to 255 fit. Validate rejects values above 128 while SDT is
        /// selected.
        /// </summary>
        public byte NrxSafe
        {
            get
            {
                return SDT == null ? (byte)0 : SDT.NrxSafe;
            }
            set
            {
                if (SDT != null && value != SDT.NrxSafe)
                {
                    SDT.NrxSafe = value;
                    OnPropertyChanged("NrxSafe");
                    OnPropertyChanged("IsApplyEnabled");
                }
            }
        }

        /// <summary>
        /// Validate rejects 0 while SDT is selected.
        /// </summary>
        public ushort Nguard
        {
            get
            {
                return SDT == null ? (ushort)0 : SDT.NGuard;
            }
            set
            {
                if (SDT != null && value != SDT.NGuard)
                {
                    SDT.NGuard = value;
                    OnPropertyChanged("Nguard");
                    OnPropertyChanged("IsApplyEnabled");
                }
            }
        }

        /// <summary>
        /// Passed through like the other SDT fields; Validate has no rule for it.
        /// </summary>
        public uint CmThr
        {
            get
            {
                return SDT == null ? 0 : SDT.CmThr;
            }
            set
            {
                if (SDT != null && value != SDT.CmThr)
                {
                    SDT.CmThr = value;
                    OnPropertyChanged("CmThr");
                    OnPropertyChanged("IsApplyEnabled");
                }
            }
        }

        /// <summary>
        /// Menu label, for example "Door [Com-ID 1001 (PD/Source)]". It shows PD whenever a PD
        /// container is set, and MD otherwise. Any direction other than Source is shown as Sink.
        /// </summary>
        public override string MenuEntryName
        {
            get
            {
                return string.Format("{0} [Com-ID {1} ({2}/{3})]", 
                    TelegramContainer.Name, 
                    TelegramContainer.ComId, 
                    HasPdParameter ? "PD" : "MD", 
                    TelegramContainer.Direction == Directions.Source ? "Source": "Sink" );
            }
        }

        /// <summary>
        /// Device that owns the telegram. Apply needs it for the diagnostic dataset check, the
        /// safety checksum reset and writing back the bus interfaces.
        /// </summary>
        public DeviceContainer DeviceContainer
        {
            get { return _deviceContainer; }
            set
            {
                if (value != _deviceContainer)
                {
                    _deviceContainer = value;
                    OnPropertyChanged("DeviceContainer");
                }
            }
        }

        public BusInterfaceContainer BusInterfaceContainer
        {
            get { return _busInterfaceContainer; }
            set
            {
                if (value != _busInterfaceContainer)
                {
                    _busInterfaceContainer = value;
                    OnPropertyChanged("BusInterfaceContainer");
                }
            }
        }

        /// <summary>
        /// Raises IsEnabledSdt because that depends on the telegram's DataSetId.
        /// </summary>
        public TelegramContainer TelegramContainer
        {
            get { return _telegramContainer; }
            set
            {
                if (value != _telegramContainer)
                {
                    _telegramContainer = value;
                    OnPropertyChanged("TelegramContainer");
                    OnPropertyChanged("IsEnabledSdt");
                }
            }
        }

        /// <summary>
        /// Assigning a new source loads EditSource from it before notifying. Assigning the same
        /// instance again does nothing, so use Clear to reload from committed data.
        /// </summary>
        public SourceContainer SourceContainer
        {
            get { return _sourceContainer; }
            set
            {
                if (value != _sourceContainer)
                {
                    _sourceContainer = value;
                    // Loading happens before the notifications, so bindings that re-read HasSource
                    // or IsSdtSelected already see the new working copy.
                    setEditSource(_sourceContainer);
                    OnPropertyChanged("SourceContainer");
                    OnPropertyChanged("HasSource");
                    OnPropertyChanged("MenuEntryName");
                    OnPropertyChanged("IsSdtSelected");
                    OnPropertyChanged("IsSmi2Checked");
                }
            }
        }

        /// <summary>
        /// Assigning a new destination loads EditDestination from it. Loading reads
        /// TelegramContainer.IsSafeTelegram, so the telegram must already be set.
        /// </summary>
        public DestinationContainer DestinationContainer
        {
            get { return _destinationContainer; }
            set
            {
                if (value != _destinationContainer)
                {
                    _destinationContainer = value;
                    setEditDestination(_destinationContainer);
                    OnPropertyChanged("DestinationContainer");
                    OnPropertyChanged("HasDestination");
                    OnPropertyChanged("MenuEntryName");
                    OnPropertyChanged("IsSdtSelected");
                    OnPropertyChanged("IsSmi2Checked");
                }
            }
        }

        // SDT of the edited source, or of the edited destination if there is no source
        public SdtParameterContainer SDT
        {
            // Reading throws when neither working copy exists.
            get { return EditSource == null ? EditDestination.SDT : EditSource.SDT; }
            // The same SDT object is stored on every working copy that exists, so source and
            // destination share it. Every SDT-backed property is then re-notified so bindings pick
            // up the new object's values.
            set
            {
                if (EditSource != null)
                {
                    EditSource.SDT = value;
                    OnPropertyChanged("SDT");
                }

                if (EditDestination != null)
                {
                    EditDestination.SDT = value;
                    OnPropertyChanged("SDT");
                }

                OnPropertyChanged("Smi");
                OnPropertyChanged("Smi2");
                OnPropertyChanged("Udv");
                OnPropertyChanged("RxPeriod");
                OnPropertyChanged("TxPeriod");
                OnPropertyChanged("NrxSafe");
                OnPropertyChanged("Nguard");
                OnPropertyChanged("CmThr");
            }
        }

        /// <summary>
        /// There is no equality check, so every assignment reloads the MD working copy and raises
        /// the notifications. Passing null drops the working copy.
        /// </summary>
        public MDParameterContainer MdParameterContainer
        {
            get { return _mdParameterContainer; }
            set
            {
                _mdParameterContainer = value;
                setEditMdParameter(_mdParameterContainer);
                OnPropertyChanged("MdParameterContainer");
                OnPropertyChanged("HasMdParameter");
                OnPropertyChanged("MenuEntryName");
                OnPropertyChanged("IsEnabledSdt");
            }
        }

        /// <summary>
        /// Same as MdParameterContainer, for PD. A non-null value here also makes MenuEntryName
        /// show PD.
        /// </summary>
        public PDParameterContainer PdParameterContainer
        {
            get { return _pdParameterContainer; }
            set
            {
                _pdParameterContainer = value;
                setEditPdParameter(_pdParameterContainer);
                OnPropertyChanged("PdParameterContainer");
                OnPropertyChanged("HasPdParameter");
                OnPropertyChanged("MenuEntryName");
                OnPropertyChanged("IsEnabledSdt");
            }
        }

        /// <summary>
        /// Decided by the telegram direction alone, not by whether SourceContainer is set.
        /// </summary>
        public bool HasSource
        {
            get
            {
                return TelegramContainer.Direction == Directions.Source;
            }
        }

        /// <summary>
        /// True only for sink telegrams. SMI2 can be enabled only when this is true.
        /// </summary>
        public bool HasDestination
        {
            get
            {
                return TelegramContainer.Direction == Directions.Sink;
            }
        }

        public bool HasMdParameter
        {
            get
            {
                return MdParameterContainer != null;
            }
        }

        public bool HasPdParameter
        {
            get
            {
                return PdParameterContainer != null;
            }
        }

        /// <summary>
        /// Read-only to the view, since the setter is private and only notifies when the list
        /// instance changes.
        /// </summary>
        public List<Switch> SwitchList
        {
            get
            {
                return _switchList;
            }
            private set
            {
                if (value != _switchList)
                {
                    _switchList = value;
                    OnPropertyChanged("SwitchList");
                }
            }
        }

        public List<Protocol> ProtocolList
        {
            get
            {
                return _protocolList;
            }
            private set
            {
                if (value != _protocolList)
                {
                    _protocolList = value;
                    OnPropertyChanged("ProtocolList");
                }
            }
        }

        public List<ValidityBehavior> ValidityBehaviourList
        {
            get
            {
                return _validityBehaviourList;
            }
            private set
            {
                if (value != _validityBehaviourList)
                {
                    _validityBehaviourList = value;
                    OnPropertyChanged("ValidityBehaviourList");
                }
            }
        }

        public ICommand ApplyCommand { get; set; }

        public ICommand ClearCommand { get; set; }

        #endregion Properties


        #region Overrides

        /// <summary>
        /// The base class updates the error count first. The Apply command is then told to re-query
        /// OnCanApply, so the button reflects the new count at once.
        /// </summary>
        protected override void OnErrorCounterUpdate(int value)
        {
            base.OnErrorCounterUpdate(value);
            ((RelayCommand<object>)ApplyCommand).RaiseCanExecuteChanged(null);
        }

        #endregion Overrides


        #region Commands

        /// <summary>
        /// Clears earlier messages, runs a fixed chain of checks, and stops at the first failure
        /// without writing anything. If every check passes, it commits the working copies into the
        /// telegram, updates the menu icon, reloads the copies from the committed data, and pushes
        /// the telegram into the bus interface and the device.
        /// </summary>
        protected void OnApplyCommand(object sender)
        {
            // Perform Logical Input Validation
            Inform_Cleanup();
            // Old messages are removed before new ones can be added, so only the current Apply's
            // results are shown.
            RefreshInfoList();

            // SDT Validation, only the first invalid value is reported
            bool isEditing = EditSource != null || EditDestination != null;

            // Only the first failing SDT rule in this chain is reported, and Apply stops after
            // showing the error.
            if (isEditing && _editPdParameter != null && IsSdtSelected && SDT != null && !IsSmiValid)
            {
                // The SDT rules are checked only when a PD working copy exists, SDT applies, and
                // an SDT object is present. They are checked in this order: SMI, SMI2, UDV,
                // NRX_safe, TX Period, RX Period. Each uses the flag Validate last recorded.
                Inform(ResultCondition.Error, "Can't apply changes because SDT is not valid. SDT's SMI have to be >= 1000", true);
                return;
            }
            else if (isEditing && _editPdParameter != null && IsSmi2Checked && SDT != null && !IsSmi2Valid)
            {
                Inform(ResultCondition.Error, "Can't apply changes because SDT is not valid: SDT's SMI2 must be not 0", false);
                return;
            }
            else if (isEditing && _editPdParameter != null && IsSdtSelected && SDT != null && !IsUdvValid)
            {
                Inform(ResultCondition.Error, "Can't apply changes because SDT is not valid. SDT's UDV have to be between 1 and 255.", true);
                return;
            }
            else if (isEditing && _editPdParameter != null && IsSdtSelected && SDT != null && !IsNrxSafeValid)
            {
                Inform(ResultCondition.Error, "Can't apply changes because SDT is not valid. SDT's NRX_safe have to between 0 and 128.", true);
                return;
            }
            else if (isEditing && _editPdParameter != null && IsSdtSelected && SDT != null && !IsTxPeriodValid)
            {
                Inform(ResultCondition.Error, "Can't apply changes because TX Period is not valid. SDT's TX Period have to between 0 and 65535.", true);
                return;
            }
            else if (isEditing && _editPdParameter != null && IsSdtSelected && SDT != null && !IsRxPeriodValid)
            {
                Inform(ResultCondition.Error, "Can't apply changes because RX Period is not valid. SDT's RX Period have to between 0 and 65535.", true);
                return;
            }

            // Uri validation for PD Source
            if (SourceContainer != null || DestinationContainer != null)
            {
                // A PD source telegram must have a destination URI. For example, a PD source with
                // an empty DestinationUri stops here, and nothing is written.
                if (HasPdParameter && HasSource && string.IsNullOrEmpty(DestinationUri))
                {
                    Inform(ResultCondition.Error, "Uri can't be empty in an PD Source Telegramm.", true);
                    return;
                }
            }

            // Called only after every check has passed and before any data is written, so a
            // rejected Apply leaves the checksum untouched.
            DeviceContainer.ResetSafetyChecksum();

            // write the changes to the data
            if (EditSource != null && HasDestination)
            {
                // if Smi2 is not checked set Smi2 to 0
                if (!EditSource.IsSmi2Checked)
                {
                    // Dropping an unchecked SMI2 here keeps a leftover value from being committed
                    // with the source.
                    EditSource.SDT.Smi2 = 0;
                }

                // The SDT is committed first, then the source copy. The telegram's sources are
                // then replaced by this single edited source. This branch runs only for sink
                // telegrams.
                EditSource.SDT.ApplyChanges();
                EditSource.ApplyChanges();
                TelegramContainer.RemoveAllSources();
                TelegramContainer.AddSource(EditSource);
                TelegramContainer.ApplyChanges();
            }
            else
            {
                // For any other direction, the source working copy is only committed on itself and
                // is not re-added to the telegram.
                EditSource.ApplyChanges();
            }

            if (EditDestination != null)
            {
                // A safe sink destination has no SDT, so its SDT commit is skipped.
                if (EditDestination.SDT != null)
                {
                    EditDestination.SDT.ApplyChanges();
                }
                EditDestination.ApplyChanges();
                // The destination is handled like the source: all existing destinations are
                // removed and the edited one is added.
                TelegramContainer.RemoveAllDestinations();
                TelegramContainer.AddDestination(EditDestination);
                TelegramContainer.ApplyChanges();
            }

            if (_editMdParameter != null)
            {
                _editMdParameter.ApplyChanges();
                // Each parameter copy is committed and then handed to the telegram, and the
                // telegram commits after each update.
                TelegramContainer.UpdateMdParameter(_editMdParameter);
                TelegramContainer.ApplyChanges();
            }

            if (_editPdParameter != null)
            {
                _editPdParameter.ApplyChanges();
                TelegramContainer.UpdatePdParameter(_editPdParameter);
                TelegramContainer.ApplyChanges();
            }

            // in case of SDT get selected an menu items icon must be changed
            if (IsSdtSelected)
            {
                // The menu icon shows whether the telegram is now SDT-protected.
                MenuEntry.Icon = ImageDefinitions.trafficlight_green;
            }
            else
            {
                MenuEntry.Icon = ImageDefinitions.closedgreenbright_01;
            }
            
            
            // The working copies are reloaded from what was just committed, so the page starts
            // again from a clean baseline. The source is reloaded only for sink telegrams,
            // matching how it was written above.
            if (TelegramContainer.Sources.Count > 0 && HasDestination)
            {
                setEditSource(TelegramContainer.Sources[0]);
            }

            if (TelegramContainer.Destinations.Count > 0)
            {
                setEditDestination(TelegramContainer.Destinations[0]);
            }

            // PD is reloaded only when the telegram has no MD parameters. If PDParameter is also
            // null, the PD working copy is dropped.
            if (TelegramContainer.MDParameter != null)
            {
                setEditMdParameter(TelegramContainer.MDParameter);
            }
            else
            {
                setEditPdParameter(TelegramContainer.PDParameter);
            }

            // The bus interface is matched by NetworkId and the telegram by ComId. The update is
            // skipped when no bus interface matches.
            var editBi = DeviceContainer.BusInterfaces.FirstOrDefault(bi => bi.NetworkId == BusInterfaceContainer.NetworkId);

            if (editBi != null)
            {
                var editTel = editBi.Telegrams.FirstOrDefault(t => t.ComId == TelegramContainer.ComId);

                editBi.UpdateTelegram(editTel, TelegramContainer);
            }

            // The bus interface is committed before the device rebuilds its bus interfaces from
            // it. The final notification then lets the view see that nothing is dirty any more.
            BusInterfaceContainer.ApplyChanges();
            DeviceContainer.ApplyBusInterfaces();
            OnPropertyChanged("IsApplyEnabled");
        }

        /// <summary>
        /// Discards pending edits by resetting the telegram and its first source, first destination
        /// and MD or PD parameters to their last applied state. It then reloads the working copies
        /// from them, and writes nothing.
        /// </summary>
        protected void OnClearCommand(object sender)
        {
            // Perform Logical Input Validation
            Inform_Cleanup();
            RefreshInfoList();

            // reset data to the last applied date
            TelegramContainer.Reset();

            // Only the first source and the first destination are reset, matching Apply, which
            // keeps a single one of each.
            if (TelegramContainer.Sources.Count > 0)
            {
                TelegramContainer.Sources[0].Reset();
                if (TelegramContainer.Sources[0].SDT != null)
                {
                    TelegramContainer.Sources[0].SDT.Reset();
                }
                setEditSource(TelegramContainer.Sources[0]);
            }

            if (TelegramContainer.Destinations.Count > 0)
            {
                if (TelegramContainer.Destinations[0].SDT != null)
                {
                    TelegramContainer.Destinations[0].SDT.Reset();
                }
                TelegramContainer.Destinations[0].Reset();
                setEditDestination(TelegramContainer.Destinations[0]);
            }

            // PD is reset only when there are no MD parameters. In that case PDParameter must not
            // be null, because Reset is called on it.
            if (TelegramContainer.MDParameter != null)
            {
                TelegramContainer.MDParameter.Reset();
                setEditMdParameter(TelegramContainer.MDParameter);
            }
            else
            {
                // Reloading after the reset makes the working copy match the restored values
                // again.
                TelegramContainer.PDParameter.Reset();
                setEditPdParameter(TelegramContainer.PDParameter);
            }
        }

        #endregion Commands


        #region PrivateMethods

        /// <summary>
        /// Creates an empty working copy if needed and treats a null source as an empty one. Each
        /// field is then copied through the public setters, so the view is notified. The SDT object
        /// is shared, not copied, and is also stored on EditDestination if that exists.
        /// </summary>
        private void setEditSource(SourceContainer source)
        {
            if (EditSource == null)
            {
                EditSource = new SourceContainer(new Source());
            }

            if ( source == null)
            {
                source = new SourceContainer(new Source());
            }

            SourceId = source.Id;
            SourceName = source.Name;
            SourceUri1 = source.Uri1;
            SourceUri2 = source.Uri2;
            SDT = source.SDT;
            // IsSdtSelected is set after SDT so its notifications see the new SDT. Loading a
            // selected SDT also forces ZeroOnTimeoutAndError on the PD copy, if one exists.
            IsSdtSelected = source.IsSdtSelected;
            IsSmi2Checked = source.IsSmi2Checked;

            // Called after every field is copied, so the values just loaded are committed on the
            // working copy rather than left pending.
            EditSource.ApplyChanges();
        }

        /// <summary>
        /// Mirrors setEditSource. It needs TelegramContainer to be set, because it reads
        /// IsSafeTelegram and Direction.
        /// </summary>
        private void setEditDestination(DestinationContainer dest)
        {
            if (EditDestination == null)
            {
                EditDestination = new DestinationContainer(new Destination());
            }

            if (dest == null)
            {
                dest = new DestinationContainer(new Destination());
            }

            DestinationId = dest.Id;
            DestinationName = dest.Name;
            DestinationUri = dest.Uri;
            // A safe sink telegram keeps no SDT on its destination copy. This assignment bypasses
            // the SDT setter, so no SDT notifications are raised. SDT reads still resolve through
            // EditSource when one exists.
            if (TelegramContainer.IsSafeTelegram && TelegramContainer.Direction == Directions.Sink)   // at Subscribe
            {
                EditDestination.SDT = null;
            }
            else
            {
                SDT = dest.SDT;
            }

            IsSdtSelected = dest.IsSdtSelected;
            IsSmi2Checked = dest.IsSmi2Checked;

            EditDestination.ApplyChanges();
        }

        /// <summary>
        /// A null argument drops the MD working copy, so the Md* properties fall back to their
        /// defaults. No notifications are raised in that case.
        /// </summary>
        private void setEditMdParameter(MDParameterContainer md)
        {
            if (md != null)
            {
                if (_editMdParameter == null)
                {
                    _editMdParameter = new MDParameterContainer(new MDParameter());
                }

                // Goes through the public setters so each field raises its change notification.
                MdConfirmTimeout = md.ConfirmTimeout;
                MdReplyTimeout = md.ReplyTimeout;
                MdMarshall = md.Marshall;
                MdCallback = md.Callback;
                MdProtocol = md.Protocol;

                _editMdParameter.ApplyChanges();
            }
            else
            {
                _editMdParameter = null;
            }
        }

        /// <summary>
        /// Same as setEditMdParameter, for PD. Loading PdValidityBehaviour here can overwrite the
        /// value that IsSdtSelected forced while a source or destination was loading.
        /// </summary>
        private void setEditPdParameter(PDParameterContainer pd)
        {
            if (pd != null)
            {
                if (_editPdParameter == null)
                {
                    _editPdParameter = new PDParameterContainer(new PDParameter());
                }

                PdTimeout = pd.Timeout;
                PdCycle = pd.Cycle;
                PdMarshall = pd.Marshall;
                PdCallback = pd.Callback;
                PdValidityBehaviour = pd.ValidityBehaviour;
                PdRedundant = pd.Redundant;

                _editPdParameter.ApplyChanges();
            }
            else
            {
                _editPdParameter = null;
            }

        }

        #endregion


        #region Error Handling

        /// <summary>
        /// Object-level errors are never reported; every error is per field through the indexer.
        /// </summary>
        public string Error
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// The binding asks with a property name; an empty string means that field is valid.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                return Validate(columnName);
            }
        }

        /// <summary>
        /// Returns the message for one field and records the pass or fail flag that Apply reads.
        /// Some cases raise further notifications, which make the binding query those fields again
        /// and so re-run their rules. Names without a case come back as valid.
        /// </summary>
        private string Validate(string propertyName)
        {
            string errorMessage = string.Empty;


            switch (propertyName)
            {
                // When SDT is switched on, all SDT fields are re-validated, because their rules
                // apply only while SDT is selected.
                case "IsSdtSelected":
                    if (IsSdtSelected)
                    {
                        OnPropertyChanged("Udv");
                        OnPropertyChanged("NrxSafe");
                        OnPropertyChanged("Smi");
                        OnPropertyChanged("TxPeriod");
                        OnPropertyChanged("RxPeriod");
                        OnPropertyChanged("IsSmi2Checked");
                        OnPropertyChanged("Nguard");
                    }
                    break;

                case "Udv":
                    // Each rule first resets its flag to valid and sets it to invalid only on
                    // failure, so a passing value clears an earlier error.
                    IsUdvValid = true;
                    if ((SourceContainer != null || DestinationContainer != null) && SDT != null)
                    {
                        // For example, UDV 0 or 256 fails, and 1 or 255 passes. With SDT not
                        // selected, any value passes.
                        if ((SDT.Udv < 1 || SDT.Udv > 255) && IsSdtSelected)
                        {
                            errorMessage = "SDT's UDV have to be between 1 and 255.";
                            IsUdvValid = false;
                        }
                    }
                    break;

                case "NrxSafe":
                    IsNrxSafeValid = true;
                    if ((SourceContainer != null || DestinationContainer != null) && SDT != null)
                    {
                        // For example, 128 passes and 129 fails.
                        if ((SDT.NrxSafe > 128) && IsSdtSelected)
                        {
                            errorMessage = "SDT's NRX_safe have to be between 0 and 128.";
                            IsNrxSafeValid = false;
                        }
                    }
                    break;

                case "Smi":
                    IsSmiValid = true;
                    if ((SourceContainer != null || DestinationContainer != null) && SDT != null)
                    {
                        // For example, SMI 999 fails and 1000 passes.
                        if ((SDT.Smi1 < 1000) && IsSdtSelected)
                        {
                            errorMessage = "SDT's SMI have to be >= 1000";
                            IsSmiValid = false;
                        }
                    }
                    break;

                case "IsSmi2Checked":
                    // Checking SMI2 re-validates it. Unchecking it zeroes a non-zero SMI2 on both
                    // working copies, and leaves a zero or missing SDT alone.
                    if (IsSmi2Checked)
                    {
                        OnPropertyChanged("Smi2");
                    }
                    else
                    {
                        if (SDT == null || SDT.Smi2 == 0)
                        {
                            break;
                        }

                        if (EditSource != null && EditSource.SDT != null)
                        {
                            EditSource.SDT.Smi2 = 0;
                        }

                        if (EditDestination != null && EditDestination.SDT != null && EditDestination.SDT.Smi2 != 0)
                        {
                            EditDestination.SDT.Smi2 = 0;
                        }
                        OnPropertyChanged("Smi2");
                        OnPropertyChanged("IsApplyEnabled");
                    }
                    break;

                case "Smi2":
                    IsSmi2Valid = true;
                    if (SourceContainer != null || DestinationContainer != null)
                    {
                        // A zero SMI2 fails only while SMI2 is checked. The break skips the
                        // equality rule below in either case.
                        if (SDT != null && SDT.Smi2 == 0)
                        {
                            if (IsSmi2Checked)
                            {
                                errorMessage = "SDT's SMI2 must be not 0";
                                IsSmi2Valid = false;
                            }
                            break;
                        }
                    }

                    if ((SourceContainer != null || DestinationContainer != null) && SDT != null)
                    {
                        // SMI2 must differ from SMI. For example, SMI 1000 with SMI2 1000 fails,
                        // and SMI2 1001 passes.
                        if ((SDT.Smi2 == SDT.Smi1) && IsSmi2Checked)
                        {
                            errorMessage = "SDT's SMI value is exist";
                            IsSmi2Valid = false;
                        }
                    }
                    break;

                case "TxPeriod":
                    IsTxPeriodValid = true;
                    if ((SourceContainer != null || DestinationContainer != null) && SDT != null)
                    {
                        if ((SDT.TxPeriod < 0 || SDT.TxPeriod > 65535) && IsSdtSelected)
                        {
                            errorMessage = "SDT's TxPeriod have to be between 0 and 65535.";
                            IsTxPeriodValid = false;
                        }
                    }
                    break;

                case "RxPeriod":
                    IsRxPeriodValid = true;
                    if ((SourceContainer != null || DestinationContainer != null) && SDT != null)
                    {
                        if ((SDT.RxPeriod < 0 || SDT.RxPeriod > 65535) && IsSdtSelected)
                        {
                            errorMessage = "SDT's RxPeriod have to be between 0 and 65535.";
                            IsRxPeriodValid = false;
                        }
                    }
                    break;

                case "PdCycle":
                    IsPdCycleValid = true;
                    // The cycle is checked only for source telegrams with a destination container.
                    // The value is unsigned, so only 0 fails.
                    if (DestinationContainer != null && HasSource)
                    {
                        if (PdCycle <= 0)
                        {
                            errorMessage = "Cycle time have to be > 0.";
                            IsPdCycleValid = false;
                        }
                    }
                    break;

                case "Nguard":
                    IsNguardValid = true;
                    if (SourceContainer != null || DestinationContainer != null)
                    {
                        // NGuard is unsigned, so only 0 fails, and only while SDT is selected.
                        if (SDT != null && SDT.NGuard <= 0 && IsSdtSelected)
                        {
                            errorMessage = "SDT's NGuard have to be > 0.";
                            IsNguardValid = false;
                        }
                    }
                    break;
            }

            return errorMessage;
        }

        #endregion Error Handling


        #region INavigationAware methods

        /// <summary>
        /// Prism reuses this instance for every navigation request. The two navigation callbacks do
        /// nothing, so working copies and pending edits remain in place when the page is left and
        /// shown again.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }

        #endregion INavigationAware methods

    }
}
