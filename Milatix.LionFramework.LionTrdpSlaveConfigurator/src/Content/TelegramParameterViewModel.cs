/*
 * Edits the settings of one TRDP telegram for a data-bound view: its source, destination, MD or PD
 * parameters and SDT fields. Assigning the Source, Destination, MdParameter or PdParameter
 * container fills a separate edit copy through the setEdit* methods. Every bound property then
 * reads and writes those copies and raises IsApplyEnabled. The IDataErrorInfo indexer validates
 * SDT and PD fields and stores each result in a private flag. OnApplyCommand checks those flags,
 * writes the copies back into TelegramContainer and switches the telegram's I/O mapping between
 * its IoMapping and SafeIoMapping forms. OnClearCommand resets the stored telegram and reloads the
 * copies from it.
 */
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Container;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
	/// <summary>
	/// Implements IDataErrorInfo for per-field messages and INavigationAware for Prism navigation.
	/// Whether Apply is enabled combines the dirty state of the edit copies with the ErrorCounter
	/// kept by the base class.
	/// </summary>
	public class TelegramParameterViewModel : TdbBaseViewModel, ITelegramParameterViewModel, IDataErrorInfo, INavigationAware
	{
		#region Private Fields

		/// <summary>
		/// Edit copy of the telegram's MD parameters. It is null when MdParameterContainer is null,
		/// and then every Md* property shows its default and ignores writes.
		/// </summary>
		private MDParameterContainer _editMdParameter;
		/// <summary>
		/// Edit copy of the PD parameters. CanEnableSdt, the SDT checks in OnApplyCommand and the
		/// Pd* properties all depend on it being non-null.
		/// </summary>
		private PDParameterContainer _editPdParameter;
		private DeviceContainer _deviceContainer;
		private BusInterfaceContainer _busInterfaceContainer;
		private TelegramContainer _telegramContainer;
		private SourceContainer _sourceContainer;
		private DestinationContainer _destinationContainer;
		/// <summary>
		/// Containers as handed in from outside. Assigning one reloads the matching edit copy, and
		/// the bound fields never write to these directly.
		/// </summary>
		private MDParameterContainer _mdParameterContainer;
		private PDParameterContainer _pdParameterContainer;

		/// <summary>
		/// Results of the last Validate call for each field. They start false and are set only
		/// inside Validate. An OnApplyCommand check therefore passes only after the view has asked
		/// the indexer about that field at least once.
		/// </summary>
		private Boolean IsSourceIdValid;
		private Boolean IsDestinationIdValid;
		private Boolean IsSmiValid;
		private Boolean IsSmi2Valid;
		private Boolean IsUdvValid;
		private Boolean IsNrxSafeValid;
		private Boolean IsRxPeriodValid;
		private Boolean IsTxPeriodValid;
		private Boolean IsUriValid;
		private Boolean IsPdCycleValid;

		/// <summary>
		/// Base tooltip texts. SinkDestinationTT_Name and SinkDestinationTT_Uri extend them with a
		/// multicast-group suffix for sink telegrams.
		/// </summary>
		private String _destinationTT_Default_Name = "Name of the Destination";
		private String _destinationTT_Default_Uri = "Uri of the Destination";

		/// <summary>
		/// Each of these three lists holds every value of its enum. Each is built once per instance
		/// and exposed through SwitchList, ProtocolList and ValidityBehaviourList.
		/// </summary>
		private List<Data.Trdp.Switch> _switchList =
			new List<Data.Trdp.Switch>(Enum.GetValues(typeof(Data.Trdp.Switch)).Cast<Data.Trdp.Switch>());

		private List<Data.Trdp.Protocol> _protocolList =
			new List<Data.Trdp.Protocol>(Enum.GetValues(typeof(Data.Trdp.Protocol)).Cast<Data.Trdp.Protocol>());

		private List<Data.Trdp.ValidityBehavior> _validityBehaviourList =
			new List<Data.Trdp.ValidityBehavior>(Enum.GetValues(typeof(Data.Trdp.ValidityBehavior)).Cast<Data.Trdp.ValidityBehavior>());

		#endregion

		#region Constructors

		public TelegramParameterViewModel()
		{
			// ApplyCommand's CanExecute is OnCanApply. It is re-queried from the handler below and
			// from OnErrorCounterUpdate.
			ApplyCommand = new RelayCommand(OnApplyCommand, OnCanApply);
			ClearCommand = new RelayCommand(OnClearCommand);
			// RelayCommand asks CanExecute again only when told, so each IsApplyEnabled change is passed on.
			PropertyChanged += (s, e) => { if (e.PropertyName == "IsApplyEnabled") ((RelayCommand)ApplyCommand).RaiseCanExecuteChanged(); };
		}

		/// <summary>
		/// Перевірка на активність кнопки
		/// </summary>
		private bool OnCanApply(Object arg)
		{
			// Apply needs at least one dirty edit copy and an ErrorCounter of 0. For example, one
			// changed PdCycle with ErrorCounter 0 enables it, while any counted error disables it
			// whatever was changed.
			return (this.IsApplyEnabled && (ErrorCounter == 0));
		}

		#endregion

		#region Data Members

		/// <summary>
		/// Редагований блок з даними
		/// </summary>
		public SourceContainer EditSource
		{
			// Edit copy of the source, created by setEditSource on first load. The Source* and SDT
			// properties read and write this copy, not SourceContainer.
			get;
			set;
		}

		/// <summary>
		/// Редагований блок з даними
		/// </summary>
		public DestinationContainer EditDestination
		{
			// Edit copy of the destination, created by setEditDestination on first load. The
			// Destination* properties work on it instead of DestinationContainer.
			get;
			set;
		}

		/// <summary>
		/// Перевірка на модифікацію даних
		/// </summary>
		public Boolean IsApplyEnabled
		{
			get
			{
				// A copy that was never created counts as clean, so the result is the OR of the
				// dirty flags of the copies that exist. For example, a PD-only telegram whose
				// PdTimeout changed yields true even with no source or MD copy.
				Boolean isDirtySource = (EditSource == null)
					? false
					: EditSource.IsDirty;
				
				Boolean isDirtyDestination = (EditDestination == null)
					? false
					: EditDestination.IsDirty;
				
				Boolean isDirtyMdParameter = (_editMdParameter == null)
					? false
					: _editMdParameter.IsDirty;

				Boolean isDirtyPdParameter = (_editPdParameter == null)
					? false
					: _editPdParameter.IsDirty;
				
				return isDirtySource || isDirtyDestination || isDirtyMdParameter || isDirtyPdParameter;
			}
		}

		/// <summary>
		/// Id редагованого джерела
		/// </summary>
		public UInt32 SourceId
		{
			get
			{
				// Without a source copy the field shows 0. The string fields of this kind show an
				// empty string in the same case.
				if (EditSource == null)
					return 0u;

				return EditSource.Id;
			}

			// Every field setter from here down to PdRedundant follows this pattern. The copy is
			// written only when it exists and the value differs, but both notifications are raised
			// every time, so the view re-reads the value and the Apply state.
			set
			{
				if ((EditSource != null) && (value != EditSource.Id))
				{
					EditSource.Id = value;
				}

				OnPropertyChanged("SourceId");
				OnPropertyChanged("IsApplyEnabled");
			}
		}
		
		/// <summary>
		/// Ім’я джерела
		/// </summary>
		public String SourceName
		{
			get
			{
				if (EditSource == null)
					return String.Empty;

				return EditSource.Name;
			}

			set
			{
				if ((EditSource != null) && (value != EditSource.Name))
				{
					EditSource.Name = value;
				}

				OnPropertyChanged("SourceName");
				OnPropertyChanged("IsApplyEnabled");
			}
		}

		/// <summary>
		/// Перше джерело uri
		/// </summary>
		public String SourceUri1
		{
			get
			{
				if (EditSource == null)
					return String.Empty;

				return EditSource.Uri1;
			}

			set
			{
				if ((EditSource != null) && (value != EditSource.Uri1))
				{
					EditSource.Uri1 = value;
				}

				OnPropertyChanged("SourceUri1");
				OnPropertyChanged("IsApplyEnabled");
			}
		}

		/// <summary>
		/// Друге джерело uri
		/// </summary>
		public String SourceUri2
		{
			get
			{
				if (EditSource == null)
					return String.Empty;

				return EditSource.Uri2;
			}

			set
			{
				if ((EditSource != null) && (value != EditSource.Uri2))
				{
					EditSource.Uri2 = value;
				}

				OnPropertyChanged("SourceUri2");
				OnPropertyChanged("IsApplyEnabled");
			}
		}

		/// <summary>
		/// Id отримувана
		/// </summary>
		public UInt32 DestinationId
		{
			get
			{
				if (EditDestination == null)
					return 0u;

				return EditDestination.Id;
			}

			set
			{
				if ((EditDestination != null) && (value != EditDestination.Id))
				{
					EditDestination.Id = value;
				}

				OnPropertyChanged("DestinationId");
				OnPropertyChanged("IsApplyEnabled");
			}
		}

		/// <summary>
		/// Ім’я отримувана
		/// </summary>
		public String DestinationName
		{
			get
			{
				if (EditDestination == null)
					return String.Empty;

				return EditDestination.Name;
			}

			set
			{
				if ((EditDestination != null) && (value != EditDestination.Name))
				{
					EditDestination.Name = value;
				}

				OnPropertyChanged("DestinationName");
				OnPropertyChanged("IsApplyEnabled");
			}
		}

		/// <summary>
		/// Uri отримувана
		/// </summary>
		public String DestinationUri
		{
			get
			{
				if (EditDestination == null)
					return String.Empty;

				return EditDestination.Uri;
			}

			set
			{
				if ((EditDestination != null) && (value != EditDestination.Uri))
				{
					EditDestination.Uri = value;
				}

				OnPropertyChanged("DestinationUri");
				OnPropertyChanged("IsApplyEnabled");
			}
		}

		/// <summary>
		/// Имя по умолчанию для поля источника (Поля для отправки и добавления в группу Multicast)
		/// </summary>
		public String SinkDestinationTT_Name
		{
			get
			{
				// Reads TelegramContainer directly, so it must be set before the view queries
				// this. For a sink the text becomes "Name of the Destination for the Join
				// Multicast Group".
				if (TelegramContainer.Direction == Directions.Sink)
				{
					return String.Format("{0} for the Join Multicast Group", _destinationTT_Default_Name);
				}
				else
				{
					return _destinationTT_Default_Name;
				}
			}

		}

		/// <summary>
		/// Uri по умолчанию для поля источника (Поля для отправки и добавления в группу Multicast)
		/// </summary>
		public String SinkDestinationTT_Uri
		{
			get
			{
				if (TelegramContainer.Direction == Directions.Sink)
				{
					return String.Format("{0} for the Join Multicast Group", _destinationTT_Default_Uri);
				}
				else
				{
					return _destinationTT_Default_Uri;
				}
			}

		}

		/// <summary>
		/// Таймаут для MD-телеграм
		/// </summary>
		public UInt32 MdConfirmTimeout
		{
			get
			{
				if (_editMdParameter == null)
					return 0u;

				return _editMdParameter.ConfirmTimeout;
			}

			set
			{
				if ((_editMdParameter != null) && (value != _editMdParameter.ConfirmTimeout))
				{
					_editMdParameter.ConfirmTimeout = value;
				}

				OnPropertyChanged("MdConfirmTimeout");
				OnPropertyChanged("IsApplyEnabled");
			}
		}

		/// <summary>
		/// Таймаут відповіді для MD-телеграм
		/// </summary>
		public UInt32 MdReplyTimeout
		{
			get
			{
				if (_editMdParameter == null)
					return 0;

				return _editMdParameter.ReplyTimeout;
			}

			set
			{
				if ((_editMdParameter != null) && (value != _editMdParameter.ReplyTimeout))
				{
					_editMdParameter.ReplyTimeout = value;
				}

				OnPropertyChanged("MdReplyTimeout");
				OnPropertyChanged("IsApplyEnabled");
			}
		}

		public Data.Trdp.Switch MdMarshall
		{
			get
			{
				// Defaults when there is no MD copy: Off here, UDP for MdProtocol and 0 for both
				// timeouts.
				return (_editMdParameter == null)
					? Data.Trdp.Switch.Off
					: _editMdParameter.Marshall;
			}

			set
			{
				if ((_editMdParameter != null) && (value != _editMdParameter.Marshall))
				{
					_editMdParameter.Marshall = value;
				}

				OnPropertyChanged("MdMarshall");
				OnPropertyChanged("IsApplyEnabled");
			}
		}

		public Data.Trdp.Protocol MdProtocol
		{
			get
			{
				return (_editMdParameter == null)
					? Data.Trdp.Protocol.UDP
					: _editMdParameter.Protocol;
			}

			set
			{
				if ((_editMdParameter != null) && (value != _editMdParameter.Protocol))
				{
					_editMdParameter.Protocol = value;
				}

				OnPropertyChanged("MdProtocol");
				OnPropertyChanged("IsApplyEnabled");
			}
		}

		public UInt32 PdTimeout
		{
			get
			{
				if (_editPdParameter == null)
					return 0u;
				
				return _editPdParameter.Timeout;
			}

			set
			{
				if ((_editPdParameter != null) && (value != _editPdParameter.Timeout))
				{
					_editPdParameter.Timeout = value;
				}

				OnPropertyChanged("PdTimeout");
				OnPropertyChanged("IsApplyEnabled");
			}
		}

		public UInt32 PdCycle
		{
			get
			{
				if (_editPdParameter == null)
					return 0u;
				
				return _editPdParameter.Cycle;
			}

			set
			{
				if ((_editPdParameter != null) && (value != _editPdParameter.Cycle))
				{
					_editPdParameter.Cycle = value;
				}

				OnPropertyChanged("PdCycle");
				OnPropertyChanged("IsApplyEnabled");
			}
		}

		public Data.Trdp.Switch PdMarshall
		{
			get
			{
				return (_editPdParameter == null)
					? Data.Trdp.Switch.Off
					: _editPdParameter.Marshall;
			}

			set
			{
				if ((_editPdParameter != null) && (value != _editPdParameter.Marshall))
				{
					_editPdParameter.Marshall = value;
				}

				OnPropertyChanged("PdMarshall");
				OnPropertyChanged("IsApplyEnabled");
			}
		}

		public Data.Trdp.ValidityBehavior PdValidityBehaviour
		{
			get
			{
				// ZeroData is shown when there is no PD copy. It is the same value that
				// IsSdtSelected and IsSmi2Checked force when set to true.
				return (_editPdParameter == null)
					? Data.Trdp.ValidityBehavior.ZeroData
					: _editPdParameter.ValidityBehaviour;
			}

			set
			{
				if ((_editPdParameter != null) && (value != _editPdParameter.ValidityBehaviour))
				{
					_editPdParameter.ValidityBehaviour = value;
				}

				OnPropertyChanged("PdValidityBehaviour");
				OnPropertyChanged("IsApplyEnabled");
			}
		}

		public UInt32 PdRedundant
		{
			get
			{
				if (_editPdParameter == null)
					return 0u;

				return _editPdParameter.Redundant;
			}

			set
			{
				if ((_editPdParameter != null) && (value != _editPdParameter.Redundant))
				{
					_editPdParameter.Redundant = value;
				}

				OnPropertyChanged("PdRedundant");
				OnPropertyChanged("IsApplyEnabled");
			}
		}

		public Boolean IsEnabledSdt
		{
			get
			{
				// SDT can be enabled only for a PD telegram on a SlaveA target device whose data
				// set is not the device's diagnostic data set. With no diagnostic data set the
				// last condition holds. For example, DataSetId 5 with diagnostic Id 5 disables it.
				return
					CanEnableSdt &&
					DeviceContainer.TargetDevice.Type == Data.Trdp.TargetDevice.SlaveA &&
					(DeviceContainer.DiagnosticDataset == null ||
					(DeviceContainer.DiagnosticDataset != null && TelegramContainer.DataSetId != DeviceContainer.DiagnosticDataset.Id));
			}
		}

		public Boolean CanEnableSdt
		{
			get
			{
				// True only for PD telegrams. An MD telegram has no _editPdParameter, so it cannot
				// select SDT.
				return (_editPdParameter != null);
			}
		}

		public Boolean IsSdtSelected
		{
			get
			{
				// Reads the source copy when it exists and otherwise the destination copy, so one
				// of the two must have been loaded.
				if (EditSource != null)
					return EditSource.IsSdtSelected;
				else
					return EditDestination.IsSdtSelected;
			}

			set
			{
				// Writes the flag into every existing copy. Choosing true also forces
				// PdValidityBehaviour to ZeroData, even when neither copy changed. The
				// notifications, including IsSMI2Enabled which depends on this flag, are raised
				// only if a copy actually changed.
				Boolean isModyfied = false;

				if ((EditSource != null) &&
					(value != EditSource.IsSdtSelected))
				{
					EditSource.IsSdtSelected = value;
					isModyfied = true;
				}

				if ((EditDestination != null) &&
					(value != EditDestination.IsSdtSelected))
				{
					EditDestination.IsSdtSelected = value;
					isModyfied = true;
				}

				if(value)
					PdValidityBehaviour = Data.Trdp.ValidityBehavior.ZeroData;

				if (isModyfied)
				{
					OnPropertyChanged("IsSdtSelected");
					OnPropertyChanged("IsSMI2Enabled");
					OnPropertyChanged("IsApplyEnabled");
				}
			}
		}

		/// <summary>
		/// Source Message Identifier для SDT
		/// </summary>
		public UInt32 Smi
		{
			get
			{
				// SDT fields read 0 when the selected copy has no SDT. Unlike the fields above,
				// their setters notify only when the stored value really changes.
				if (SDT == null)
					return 0u;

				return SDT.Smi1;
			}

			set
			{
				if ((SDT != null) && (value != SDT.Smi1))
				{
					SDT.Smi1 = value;

					OnPropertyChanged("Smi");
					OnPropertyChanged("IsApplyEnabled");
				}
			}
		}

		public Boolean IsSmi2Checked
		{
			get
			{
				if (EditSource != null)
					return EditSource.IsSmi2Checked;
				else
					return EditDestination.IsSmi2Checked;
			}

			set
			{
				Boolean isModyfied = false;

				// Same scheme as IsSdtSelected: both copies are updated, and checking the box
				// forces PdValidityBehaviour to ZeroData.
				if ((EditSource != null) &&
					(value != EditSource.IsSmi2Checked))
				{
					EditSource.IsSmi2Checked = value;
					isModyfied = true;
				}

				if ((EditDestination != null) &&
					(value != EditDestination.IsSmi2Checked))
				{
					EditDestination.IsSmi2Checked = value;
					isModyfied = true;
				}

				if (value)
					PdValidityBehaviour = Data.Trdp.ValidityBehavior.ZeroData;

				if (isModyfied)
				{
					OnPropertyChanged("IsSmi2Checked");
					OnPropertyChanged("IsApplyEnabled");
				}
			}
		}

		/// <summary>
		/// SMI2
		/// </summary>
		public UInt32 Smi2
		{
			get
			{
				if (SDT == null)
					return 0u;

				return SDT.Smi2;
			}

			set
			{
				if ((SDT != null) && (value != SDT.Smi2))
				{
					SDT.Smi2 = value;

					OnPropertyChanged("Smi2");
					OnPropertyChanged("IsApplyEnabled");
				}
			}
		}

		public Boolean IsSMI2Enabled
		{
			get
			{
				// Reading this has a side effect. When SDT is off or the telegram is not a sink,
				// it unchecks IsSmi2Checked and sets Smi2 to 0, so SMI2 cannot stay set while its
				// field is disabled. For a source-direction telegram this happens on every read.
				if (!(IsSdtSelected && HasDestination))
				{
					IsSmi2Checked = false;
					Smi2 = 0u;
				}
				return (IsSdtSelected && HasDestination);
			}
		}

		public UInt16 Udv
		{
			get
			{
				// Validate requires a UDV of 1 to 255 while SDT is selected.
				if (SDT == null)
					return 0;

				return SDT.Udv;
			}

			set
			{
				if ((SDT != null) && (value != SDT.Udv))
				{
					SDT.Udv = value;

					OnPropertyChanged("Udv");
					OnPropertyChanged("IsApplyEnabled");
				}
			}
		}

		/// <summary>
		/// Период времени в мс, который пройдёт перед тем, как SDT стек поймёт, что неактивен
		/// </summary>
		public UInt16 RxPeriod
		{
			get
			{
				if (SDT == null)
					return 0;

				return SDT.RxPeriod;
			}

			set
			{
				if ((SDT != null) && (value != SDT.RxPeriod))
				{
					SDT.RxPeriod = value;

					OnPropertyChanged("RxPeriod");
					OnPropertyChanged("IsApplyEnabled");
				}
			}
		}

		public UInt16 TxPeriod
		{
			get
			{
				if (SDT == null)
					return 0;

				return SDT.TxPeriod;
			}

			set
			{
				if ((SDT != null) && (value != SDT.TxPeriod))
				{
					SDT.TxPeriod = value;

					OnPropertyChanged("TxPeriod");
					OnPropertyChanged("IsApplyEnabled");
				}
			}
		}

		/// <summary>
		/// Допустимое количество потерь (пропусков) входящих данных
		/// </summary>
		public Byte NrxSafe
		{
			get
			{
				// Validate rejects values above 128 while SDT is selected.
				if (SDT == null)
					return 0;

				return SDT.NrxSafe;
			}

			set
			{
				if ((SDT != null) && (value != SDT.NrxSafe))
				{
					SDT.NrxSafe = value;

					OnPropertyChanged("NrxSafe");
					OnPropertyChanged("IsApplyEnabled");
				}
			}
		}

		public UInt16 Nguard
		{
			get
			{
				if (SDT == null)
					return 0;

				return SDT.NGuard;
			}

			set
			{
				if ((SDT != null) && (value != SDT.NGuard))
				{
					SDT.NGuard = value;

					OnPropertyChanged("Nguard");
					OnPropertyChanged("IsApplyEnabled");
				}
			}
		}

		public UInt32 CmThr
		{
			get
			{
				if (SDT == null)
					return 0u;

				return SDT.CmThr;
			}

			set
			{
				if ((SDT != null) && (value != SDT.CmThr))
				{
					SDT.CmThr = value;

					OnPropertyChanged("CmThr");
					OnPropertyChanged("IsApplyEnabled");
				}
			}
		}

		public override String MenuEntryName
		{
			get
			{
				// Builds the navigation label from the telegram. For example, name Speed, Com-ID
				// 1000, a PD parameter and sink direction give "Speed [Com-ID 1000 (PD/Sink)]". A
				// telegram without a PD parameter is labelled MD, and any direction other than
				// Source is labelled Sink.
				return String.Format("{0} [Com-ID {1} ({2}/{3})]",
					TelegramContainer.Name,
					TelegramContainer.ComId,
					HasPdParameter ? "PD" : "MD",
					(TelegramContainer.Direction == Directions.Source) ? "Source" : "Sink");
			}

		}

		public DeviceContainer DeviceContainer
		{
			get
			{
				return _deviceContainer;
			}

			set
			{
				// These container setters notify only when the reference changes, so reassigning
				// the same object does nothing.
				if (value != _deviceContainer)
				{
					_deviceContainer = value;
					OnPropertyChanged("DeviceContainer");
				}
			}
		}

		public BusInterfaceContainer BusInterfaceContainer
		{
			get
			{
				return _busInterfaceContainer;
			}

			set
			{
				if (value != _busInterfaceContainer)
				{
					_busInterfaceContainer = value;
					OnPropertyChanged("BusInterfaceContainer");
				}
			}
		}

		public TelegramContainer TelegramContainer
		{
			get
			{
				return _telegramContainer;
			}

			set
			{
				if (value != _telegramContainer)
				{
					_telegramContainer = value;
					OnPropertyChanged("TelegramContainer");
					// IsEnabledSdt reads TelegramContainer.DataSetId, so it is re-raised here.
					OnPropertyChanged("IsEnabledSdt");
				}
			}
		}

		public SourceContainer SourceContainer
		{
			get
			{
				return _sourceContainer;
			}

			set
			{
				if (value != _sourceContainer)
				{
					_sourceContainer = value;
					// The edit copy is loaded before the notifications, so bound properties
					// already see the new values when they re-read.
					this.setEditSource(_sourceContainer);
					OnPropertyChanged("SourceContainer");
					OnPropertyChanged("HasSource");
					OnPropertyChanged("MenuEntryName");
					OnPropertyChanged("IsSdtSelected");
					OnPropertyChanged("IsSmi2Checked");
					OnPropertyChanged("IsEnabledSdt");
				}
			}
		}

		public DestinationContainer DestinationContainer
		{
			get
			{
				return _destinationContainer;
			}

			set
			{
				if (value != _destinationContainer)
				{
					_destinationContainer = value;
					this.setEditDestination(_destinationContainer);
					OnPropertyChanged("DestinationContainer");
					OnPropertyChanged("HasDestination");
					OnPropertyChanged("MenuEntryName");
					OnPropertyChanged("IsSdtSelected");
					OnPropertyChanged("IsSmi2Checked");
					OnPropertyChanged("IsEnabledSdt");
				}
			}
		}

		public SdtParameterContainer SDT
		{
			get
			{
				// The source copy's SDT is used whenever a source copy exists. Otherwise the
				// destination copy must exist.
				return EditSource != null
					? EditSource.SDT
					: EditDestination.SDT;
			}

			set
			{
				// Writes to each existing copy, so after setEditSource or setEditDestination both
				// copies hold the same SDT value. Each SDT field is then re-raised so the view
				// re-reads and revalidates it.
				if(EditSource != null)
				{
					EditSource.SDT = value;
					OnPropertyChanged("SDT");
				}

				if(EditDestination != null)
				{
					EditDestination.SDT = value;
					OnPropertyChanged("SDT");
				}

				//SDT Параметры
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

		public MDParameterContainer MdParameterContainer
		{
			get
			{
				return _mdParameterContainer;
			}

			set
			{
				// There is no equality check, so each assignment reloads the MD copy. Null removes
				// the copy, which also disables the Md* fields.
				_mdParameterContainer = value;
				setEditMdParameter(_mdParameterContainer);
				OnPropertyChanged("MdParameterContainer");
				OnPropertyChanged("HasMdParameter");
				OnPropertyChanged("MenuEntryName");
				OnPropertyChanged("CanEnableSdt");
			}
		}

		public PDParameterContainer PdParameterContainer
		{
			get
			{
				return _pdParameterContainer;
			}

			set
			{
				// Same as for MD. Because CanEnableSdt follows the PD copy, it is re-raised here.
				_pdParameterContainer = value;
				setEditPdParameter(_pdParameterContainer);
				OnPropertyChanged("PdParameterContainer");
				OnPropertyChanged("HasPdParameter");
				OnPropertyChanged("MenuEntryName");
				OnPropertyChanged("CanEnableSdt");
			}
		}

		public Boolean HasSource
		{
			get
			{
				// Derived from the telegram direction, not from whether SourceContainer is set.
				return TelegramContainer.Direction == Directions.Source;
			}
		}

		public Boolean HasDestination
		{
			get
			{
				return TelegramContainer.Direction == Directions.Sink;
			}
		}

		public Boolean HasMdParameter
		{
			get
			{
				return MdParameterContainer != null;
			}
		}

		public Boolean HasPdParameter
		{
			get
			{
				return PdParameterContainer != null;
			}
		}

		public List<Data.Trdp.Switch> SwitchList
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

		public List<Data.Trdp.Protocol> ProtocolList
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

		public List<Data.Trdp.ValidityBehavior> ValidityBehaviourList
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

		public ICommand ApplyCommand
		{
			get;
			set;
		}

		public ICommand ClearCommand
		{
			get;
			set;
		}

		#endregion

		#region Protected Methods
		
		/// <summary>
		/// Метод обновления счетчика ошибок
		/// </summary>
		/// <param name="value">Новое значение счетчика ошибок</param>
		protected override void OnErrorCounterUpdate(Int32 value)
		{
			// Apply also depends on ErrorCounter, so the command re-checks CanExecute after each
			// counter change.
			base.OnErrorCounterUpdate(value);
			((RelayCommand)this.ApplyCommand).RaiseCanExecuteChanged();
		}

		/// <summary>
		/// Команда на апликацию (Применить)
		/// </summary>
		protected void OnApplyCommand(Object sender)
		{
			// Each check below returns at the first failure, before ResetSafetyChecksum or any
			// write. A rejected apply therefore leaves TelegramContainer and DeviceContainer
			// unchanged.
			Inform_Cleanup();
			RefreshInfoList();
			
#region SDT

			//Проверяем корректность введённых значений
			if (this.EditSource != null || this.EditDestination != null)
			{
				//Проверка корректности Smi для SDT
				if (_editPdParameter != null && this.IsSdtSelected && this.SDT != null && !this.IsSmiValid)
				{
					// SDT checks read the flags recorded by Validate and apply only to PD
					// telegrams with SDT selected. For example, a Smi1 of 999 makes IsSmiValid
					// false and stops here.
					Inform(ResultCondition.Error, "Can't apply changes because SDT is not valid. SDT's SMI have to be >= 1000", true);
					return;
				}
			}

			if (this.EditSource != null || this.EditDestination != null)
			{
				//Корректность Smi2 для SDT
				if (_editPdParameter != null && this.IsSmi2Checked && this.SDT != null && !this.IsSmi2Valid)
				{
					// SMI2 is checked whenever IsSmi2Checked is set, whether or not SDT is
					// selected.
					Inform(ResultCondition.Error, "Can't apply changes because SDT is not valid: SDT's SMI2 must be not 0", false);
					return;
				}
			}

			if (this.EditSource != null || this.EditDestination != null)
			{
				//Корректность udv для SDT
				if (_editPdParameter != null && this.IsSdtSelected && this.SDT != null && !this.IsUdvValid)
				{
					Inform(ResultCondition.Error, "Can't apply changes because SDT is not valid. SDT's UDV have to be between 1 and 255.", true);
					return;
				}
			}

			if (this.EditSource != null || this.EditDestination != null)
			{
				//Корректность NrxSafe для SDT
				if (_editPdParameter != null && this.IsSdtSelected && this.SDT != null && !this.IsNrxSafeValid)
				{
					Inform(ResultCondition.Error, "Can't apply changes because SDT is not valid. SDT's NRX_safe have to between 0 and 128.", true);
					return;
				}
			}

			if (this.EditSource != null || this.EditDestination != null)
			{
				//Корректность TxPeriod для SDT
				if (_editPdParameter != null && this.IsSdtSelected && this.SDT != null && !this.IsTxPeriodValid)
				{
					Inform(ResultCondition.Error, "Can't apply changes because TX Period is not valid. SDT's TX Period have to between 0 and 65535.", true);
					return;
				}
			}

			if (this.EditSource != null || this.EditDestination != null)
			{
				//Корректность RxPeriod для SDT
				if (_editPdParameter != null && this.IsSdtSelected && this.SDT != null && !this.IsRxPeriodValid)
				{
					Inform(ResultCondition.Error, "Can't apply changes because RX Period is not valid. SDT's RX Period have to between 0 and 65535.", true);
					return;
				}
			}

#endregion
			
#region PD IP
			if (this.SourceContainer != null || this.DestinationContainer != null)
			{
				// A PD source telegram with no destination URI is rejected. DestinationUri reads
				// the destination copy, so an empty or missing copy fails here.
				if (this.HasPdParameter && this.HasSource && String.IsNullOrEmpty(this.DestinationUri))
				{
					Inform(ResultCondition.Error, "Uri can't be empty in an PD Source Telegramm.", true);
					return;
				}
			}
#endregion

			// The device's safety checksum is reset before any change is written.
			DeviceContainer.ResetSafetyChecksum();

			// For a sink, the source copy replaces all of the telegram's sources. Before that,
			// SMI2 is zeroed when unchecked and the SDT changes are committed, so EditSource.SDT
			// must be non-null on this path. For a source-direction telegram the copy is only
			// committed, not re-added.
			if (EditSource != null && HasDestination)
			{
				if (!EditSource.IsSmi2Checked)
				{
					EditSource.SDT.Smi2 = 0;
				}

				EditSource.SDT.ApplyChanges();
				EditSource.ApplyChanges();

				TelegramContainer.RemoveAllSources();
				TelegramContainer.AddSource(EditSource);
				TelegramContainer.ApplyChanges();
			}
			else if (EditSource != null)
			{
				EditSource.ApplyChanges();
			}

			// The destination copy always replaces every destination of the telegram. Its SDT is
			// committed first when it has one.
			if (EditDestination != null)
			{
				if (EditDestination.SDT != null)
					EditDestination.SDT.ApplyChanges();

				EditDestination.ApplyChanges();

				TelegramContainer.RemoveAllDestinations();
				TelegramContainer.AddDestination(EditDestination);
				TelegramContainer.ApplyChanges();
			}

			// Each existing parameter copy is committed, stored in the telegram, and the telegram
			// is committed again.
			if (_editMdParameter != null)
			{
				_editMdParameter.ApplyChanges();
				TelegramContainer.UpdateMdParameter(_editMdParameter);
				TelegramContainer.ApplyChanges();
			}

			if (_editPdParameter != null)
			{
				_editPdParameter.ApplyChanges();
				TelegramContainer.UpdatePdParameter(_editPdParameter);
				TelegramContainer.ApplyChanges();
			}

			if (IsSdtSelected)
			{
#region IoMapping

				// With SDT selected, an IoMapping with this Com-ID is converted to a SafeIoMapping
				// and swapped in the LBus2 configuration. The menu entry gets the SafeIoMapping
				// icon, and its children are rebuilt around a SafeIoMappingViewModel.
				IoMappingContainer iom =
					DeviceContainer.LBus2Config.IoMappings.FirstOrDefault(
						mapping => mapping.ComId == TelegramContainer.ComId);

				if (iom != null)
				{
					SafeIoMappingContainer siom = (SafeIoMappingContainer)new IoMapping2SafeIoMappingConverter().Convert(
						iom, null, null, null);

					DeviceContainer.LBus2Config.RemoveIoMapping(iom);
					DeviceContainer.LBus2Config.AddSafeIoMapping(siom);

					MenuEntry.Icon = ImageDefinitions.SafeIoMapping;
					MenuEntry.RemoveAll();

					SafeIoMappingViewModel viewModel = new SafeIoMappingViewModel();

					viewModel.TelegramContainer = TelegramContainer;
					viewModel.DataSetContainer =
						DeviceContainer.DataSets.FirstOrDefault(ds => ds.Id == TelegramContainer.DataSetId);

					viewModel.DeviceContainer = DeviceContainer;

					// The view type stays IoMappingView in every branch; only the view model class
					// differs.
					viewModel.MenuEntry = new TdbNavItemVM(typeof(IoMappingView), viewModel, MenuEntry,
						MenuEntry.RegionManager);

				}
				else if (
					DeviceContainer.LBus2Config.SafeIoMappings.FirstOrDefault(
						siom => siom.ComId == TelegramContainer.ComId) != null)
				{
					// A mapping that is already a SafeIoMapping stays in place. Only the menu
					// entry is rebuilt so that it matches the SDT setting.
					MenuEntry.Icon = ImageDefinitions.SafeIoMapping;
					MenuEntry.RemoveAll();

					SafeIoMappingViewModel viewModel = new SafeIoMappingViewModel();

					viewModel.TelegramContainer = TelegramContainer;
					viewModel.DataSetContainer =
						DeviceContainer.DataSets.FirstOrDefault(ds => ds.Id == TelegramContainer.DataSetId);

					viewModel.DeviceContainer = DeviceContainer;

					viewModel.MenuEntry = new TdbNavItemVM(typeof(IoMappingView), viewModel, MenuEntry,
						MenuEntry.RegionManager);
				}

#endregion
			}
			else
			{
#region IoMapping

				// With SDT off, the reverse happens. A SafeIoMapping with this Com-ID is converted
				// back to an IoMapping, and the menu entry gets the Logger icon and an
				// IoMappingViewModel.
				SafeIoMappingContainer siom =
					DeviceContainer.LBus2Config.SafeIoMappings.FirstOrDefault(
						mapping => mapping.ComId == TelegramContainer.ComId);

				if (siom != null)
				{
					IoMappingContainer iom = (IoMappingContainer)new IoMapping2SafeIoMappingConverter().ConvertBack(
						siom, null, null, null);

					DeviceContainer.LBus2Config.RemoveSafeIoMapping(siom);
					DeviceContainer.LBus2Config.AddIoMapping(iom);

					MenuEntry.RemoveAll();
					MenuEntry.Icon = ImageDefinitions.Logger;

					IoMappingViewModel viewModel = new IoMappingViewModel();

					viewModel.TelegramContainer = TelegramContainer;
					viewModel.DataSetContainer =
						DeviceContainer.DataSets.FirstOrDefault(ds => ds.Id == TelegramContainer.DataSetId);

					viewModel.DeviceContainer = DeviceContainer;

					viewModel.MenuEntry = new TdbNavItemVM(typeof(IoMappingView), viewModel, MenuEntry,
						MenuEntry.RegionManager);
				}

#endregion
			}

			//refresh local variables
			if (TelegramContainer.Sources.Count > 0 && HasDestination)
				setEditSource(TelegramContainer.Sources[0]);

			// The copies are reloaded from what the telegram now holds. The source copy is
			// reloaded only for sinks, the same case in which it was added to the telegram above.
			if (TelegramContainer.Destinations.Count > 0)
				setEditDestination(TelegramContainer.Destinations[0]);
			
			// The PD copy is reloaded only when the telegram has no MD parameter.
			if (TelegramContainer.MDParameter != null)
				setEditMdParameter(TelegramContainer.MDParameter);
			else
				setEditPdParameter(TelegramContainer.PDParameter);
			
			// Raised last so the Apply command re-checks its state after the reload.
			OnPropertyChanged("IsApplyEnabled");
		}

		protected void OnClearCommand(Object sender)
		{
			Inform_Cleanup();
			RefreshInfoList();

			// Resets the telegram, its first source and destination with their SDT parameters, and
			// its MD or PD parameter, then reloads the edit copies from them. Only index 0 of the
			// sources and destinations is touched.
			TelegramContainer.Reset();

			if (TelegramContainer.Sources.Count > 0)
			{
				TelegramContainer.Sources[0].Reset();
				if (TelegramContainer.Sources[0].SDT != null)
					TelegramContainer.Sources[0].SDT.Reset();
				
				setEditSource(TelegramContainer.Sources[0]);
			}

			if (TelegramContainer.Destinations.Count > 0)
			{
				if (TelegramContainer.Destinations[0].SDT != null)
					TelegramContainer.Destinations[0].SDT.Reset();
				TelegramContainer.Destinations[0].Reset();
				setEditDestination(TelegramContainer.Destinations[0]);
			}
			
			if (TelegramContainer.MDParameter != null)
			{
				TelegramContainer.MDParameter.Reset();
				setEditMdParameter(TelegramContainer.MDParameter);
			}
			else
			{
				// Expects a PD parameter whenever the telegram has no MD parameter.
				TelegramContainer.PDParameter.Reset();
				setEditPdParameter(TelegramContainer.PDParameter);
			}
		}

		/// <summary>
		/// Loads a source into the edit copy through the public setters, so each write raises its
		/// notifications. The SDT setter also assigns the SDT to an existing destination copy. A
		/// null source loads the values of a newly constructed Data.Trdp.Source.
		/// </summary>
		void setEditSource(SourceContainer source)
		{
			//если нету ничего то создаем пустой источник
			if(this.EditSource == null)
				this.EditSource = new SourceContainer(new Data.Trdp.Source());
			
			//если пришел null то сбросить до дефолтового состояния
			if (source == null)
				source = new SourceContainer(new Data.Trdp.Source());
			
			this.SourceId = source.Id;
			this.SourceName = source.Name;
			this.SourceUri1 = source.Uri1;
			this.SourceUri2 = source.Uri2;
			this.SDT = source.SDT;
			this.IsSdtSelected = source.IsSdtSelected;
			this.IsSmi2Checked = source.IsSmi2Checked;
			// The copy is committed after loading, the same call OnApplyCommand makes after edits.
			this.EditSource.ApplyChanges();
		}

		/// <summary>
		/// Mirrors setEditSource for the destination. A null argument loads a newly constructed
		/// Data.Trdp.Destination.
		/// </summary>
		void setEditDestination(DestinationContainer dest)
		{
			//если нету ничего то создаем пустой source
			if(this.EditDestination == null)
				this.EditDestination = new DestinationContainer(new Data.Trdp.Destination());
			
			//если пришел null то сбросить до дефолтового состояния
			if (dest == null)
				dest = new DestinationContainer(new Data.Trdp.Destination());
			
			this.DestinationId = dest.Id;
			this.DestinationName = dest.Name;
			this.DestinationUri = dest.Uri;

			// When TelegramContainer.IsSafeTelegram is set on a sink, the destination copy gets no
			// SDT. This write bypasses the SDT setter and its notifications, and the SDT getter
			// then uses the source copy if one exists.
			if (TelegramContainer.IsSafeTelegram && TelegramContainer.Direction == Directions.Sink)
			{
				EditDestination.SDT = null;
			}
			else
			{
				this.SDT = dest.SDT;
			}

			this.IsSdtSelected = dest.IsSdtSelected;
			this.IsSmi2Checked = dest.IsSmi2Checked;

			this.EditDestination.ApplyChanges();
		}

		void setEditMdParameter(MDParameterContainer md)
		{
			// A null parameter drops the MD copy. Otherwise the copy is created on first use,
			// filled through the Md* setters, then committed.
			if (md != null)
			{
				if (this._editMdParameter == null)
				{
					this._editMdParameter = new MDParameterContainer(new Data.Trdp.MDParameter());
				}

				if (md == null)
					md = new MDParameterContainer(new Data.Trdp.MDParameter());

				this.MdConfirmTimeout = md.ConfirmTimeout;
				this.MdReplyTimeout = md.ReplyTimeout;
				this.MdMarshall = md.Marshall;
				this.MdProtocol = md.Protocol;
				this._editMdParameter.ApplyChanges();
			}
			else
			{
				this._editMdParameter = null;
			}
		}

		void setEditPdParameter(PDParameterContainer pd)
		{
			// Same scheme for PD: null drops the copy, and otherwise the five Pd* fields are
			// loaded and the copy is committed.
			if (pd != null)
			{
				if (this._editPdParameter == null)
				{
					this._editPdParameter = new PDParameterContainer(new Data.Trdp.PDParameter());
				}

				if (pd == null)
					pd = new PDParameterContainer(new Data.Trdp.PDParameter());

				this.PdTimeout = pd.Timeout;
				this.PdCycle = pd.Cycle;
				this.PdMarshall = pd.Marshall;
				this.PdValidityBehaviour = pd.ValidityBehaviour;
				this.PdRedundant = pd.Redundant;
				this._editPdParameter.ApplyChanges();
			}
			else
			{
				this._editPdParameter = null;
			}
		}

#endregion

		#region IDataErrorInfo

		/// <summary>
		/// Reports no object-level error; every message comes from the per-property indexer.
		/// </summary>
		public string Error
		{
			get
			{
				return String.Empty;
			}
		}

		public string this[string columnName]
		{
			get
			{
				// The view calls this for each bound property. Validate both returns the message
				// and updates the flag that OnApplyCommand reads.
				return this.Validate(columnName);
			}
		}

		/// <summary>
		/// Returns an empty string when the field is valid or has no rule. Several cases also raise
		/// notifications or change SDT values, so asking about one property can trigger validation
		/// of others.
		/// </summary>
		private String Validate(String propertyName)
		{
			String error = String.Empty;

			switch (propertyName)
			{
				case "IsSdtSelected":
					if (this.IsSdtSelected)
					{
						// Turning SDT on re-raises the SDT fields so the view asks for their
						// errors again. Rules skipped while SDT was off then apply.
						OnPropertyChanged("Udv");
						OnPropertyChanged("NrxSafe");
						OnPropertyChanged("Smi");
						OnPropertyChanged("TxPeriod");
						OnPropertyChanged("RxPeriod");
						OnPropertyChanged("IsSmi2Checked");
						OnPropertyChanged("Nguard");
						OnPropertyChanged("Lmi");
					}
					break;

				case "Udv":
					IsUdvValid = true;

					// Checked only while SDT is selected and an SDT exists. For example, Udv 0 or
					// 300 fails, while 1 and 255 pass.
					if ((this.SourceContainer != null || this.DestinationContainer != null) &&
					    this.SDT != null && (SDT.Udv < 1 || SDT.Udv > 255) && this.IsSdtSelected)
					{
						error = "SDT's UDV have to be between 1 and 255.";
						IsUdvValid = false;
					}
					break;

				case "NrxSafe":
					IsNrxSafeValid = true;
					if ((this.SourceContainer != null || this.DestinationContainer != null) &&
					    this.SDT != null &&
					    (this.SDT.NrxSafe > 128) &&
					    this.IsSdtSelected)
					{
						error = "SDT's NRX_safe have to be between 0 and 128.";
						IsNrxSafeValid = false;
					}
					break;

				case "Smi":
					IsSmiValid = true;

					// SMI must be at least 1000 while SDT is selected: 999 fails, 1000 passes.
					if ((this.SourceContainer != null || this.DestinationContainer != null) &&
					    this.SDT != null &&
					    (this.SDT.Smi1 < 1000 && this.IsSdtSelected))
					{
						error = "SDT's SMI have to be >= 1000";
						IsSmiValid = false;
					}
					break;

				case "IsSmi2Checked":
					// Checking the box revalidates Smi2. Unchecking it zeroes a non-zero SMI2 in
					// both copies and refreshes the Apply state.
					if (IsSmi2Checked)
					{
						OnPropertyChanged("Smi2");
					}
					else if (SDT != null && SDT.Smi2 != 0)
					{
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

					// A zero SMI2 is an error only while IsSmi2Checked is set. A non-zero SMI2
					// equal to SMI also fails, e.g. Smi1 1000 and Smi2 1000. When Smi2 is 0 but
					// unchecked, the equality branch is not reached and the flag stays true.
					if ((this.SourceContainer != null || this.DestinationContainer != null) &&
					    (this.SDT != null && (this.SDT.Smi2 == 0)))
					{
						if (IsSmi2Checked)
						{
							error = "SDT's SMI2 must be not 0";
							IsSmi2Valid = false;
						}
					}
					else if ((this.SourceContainer != null || this.DestinationContainer != null) &&
					    this.SDT != null && (SDT.Smi2 == SDT.Smi1) && this.IsSmi2Checked)
					{
						error = "SDT's SMI value is exist";
						IsSmi2Valid = false;
					}

					break;

				case "TxPeriod":
					IsTxPeriodValid = true;

					if ((this.SourceContainer != null || this.DestinationContainer != null) &&
					    this.SDT != null && (SDT.TxPeriod < 0 || SDT.TxPeriod > 65535) && this.IsSdtSelected)
					{
						error = "SDT's TxPeriod have to be between 0 and 65535.";
						IsTxPeriodValid = false;
					}
					break;

				case "RxPeriod":
					IsRxPeriodValid = true;

					if ((this.SourceContainer != null || this.DestinationContainer != null) &&
					    this.SDT != null && (SDT.RxPeriod < 0 || SDT.RxPeriod > 65535) && this.IsSdtSelected)
					{
						error = "SDT's RxPeriod have to be between 0 and 65535.";
						IsRxPeriodValid = false;
					}
					break;

				case "PdCycle":
					IsPdCycleValid = true;
					// Applies only to a source telegram that has a destination container. PdCycle
					// is unsigned, so only 0 fails.
					if (this.DestinationContainer != null && HasSource && PdCycle <= 0)
					{
						error = "Cycle time have to be > 0.";
						IsPdCycleValid = false;
					}
					break;
			}
			return error;
		}

		#endregion

		#region INavigationAware

		public bool IsNavigationTarget(NavigationContext navigationContext)
		{
			// Returning true makes Prism reuse this instance for every navigation request to its
			// view.
			return true; 
		}

		/// <summary>
		/// Nothing happens on navigation. The view model keeps its containers and edit copies as
		/// they are.
		/// </summary>
		public void OnNavigatedFrom(NavigationContext navigationContext)
		{
		}

		public void OnNavigatedTo(NavigationContext navigationContext)
		{
		}

#endregion
	}

}
