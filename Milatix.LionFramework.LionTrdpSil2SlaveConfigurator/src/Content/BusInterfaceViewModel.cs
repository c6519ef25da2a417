/*
 * Lets the user add, change and delete bus interfaces of a device container through a separate
 * edit container that the four bound fields (NetworkId, Name, HostIP, LeaderIP) read and write.
 * Selecting an item copies its values into the edit container; the Add and Update commands build a
 * new BusInterface from those values, check IP validity flags set by IDataErrorInfo validation and
 * NetworkId uniqueness, then write to the DeviceContainer and call ApplyBusInterfaces. A
 * CollectionChanged handler on the container's BusInterfaces keeps the navigation menu children in
 * step with the collection. A second class offers plain notifying properties for the view at
 * design time.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Input;

using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.Infrastructure.Logging;
using Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Content {
	/// <summary>
	/// ViewModel for the Businterface-View
	/// </summary>
	public class BusInterfaceViewModel : TdbSil2BaseViewModel, 
		IBusInterfaceViewModel,
		IDataErrorInfo {
		#region Local members
		private static readonly ILogger log = LoggerProvider.LoggerFor(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Only the current container's BusInterfaces collection is observed; the DeviceContainer
		/// setter moves the subscription when this changes.
		/// </summary>
		DeviceContainer	_deviceContainer;

		/// <summary>
		/// The item chosen in the list; it stays unchanged while the user edits, because the bound
		/// fields write to the edit container instead.
		/// </summary>
		BusInterfaceContainer	_selectedBusInterface;
		/// <summary>
		/// Scratch container behind the bound fields, created once in setEditBusInterface and then
		/// reused; changes reach the model only through the Add or Update command.
		/// </summary>
		BusInterfaceContainer	_editBusInterface;	
		#endregion
		#region Construction and Teardown
		/// <summary>
		/// Clear and Delete get no can-execute check, so they are always enabled.
		/// setEditBusInterface must run before anything reads the bound properties, since their
		/// getters dereference the edit container it creates.
		/// </summary>
		public BusInterfaceViewModel() {
			// crating the commands
			AddCommand		= new RelayCommand(OnAddCommand,    OnCanAdd);
			UpdateCommand	= new RelayCommand(OnUpdateCommand, OnCanUpdate);
			ClearCommand	= new RelayCommand(OnClearCommand);
			DeleteCommand	= new RelayCommand(OnDeleteCommand);

			// call to init the edit-properties
			setEditBusInterface(null);
			SelectedBusInterface	= null;
		}
		#endregion
		#region Properties
		/// <summary>
		/// Identifies which header should be displayed in the View
		/// </summary>
		public string HeaderIdent {
			get { return HasSelectedItem ? "Selected Businterface" : "New Businterface"; }
		}

		/// <summary>
		/// Gets or sets the NetworkId property
		/// </summary>
		public byte NetworkId { 
			get { return _editBusInterface.NetworkId; }
			// Setting an equal value does nothing; otherwise the edit container is written and
			// AnnounceModification refreshes IsEditModified and IsUpdateEnabled. Name, HostIP and
			// LeaderIP follow the same pattern.
			set {
				if (value != _editBusInterface.NetworkId) {
					_editBusInterface.NetworkId = value;
					OnPropertyChanged(() => NetworkId);
					AnnounceModification();
				}
			}
		}

		/// <summary>
		/// Gets or sets the human readable name property
		/// </summary>
		public string Name { 
			get { return _editBusInterface.Name; }
			set {
				if (value != _editBusInterface.Name) {
					_editBusInterface.Name = value;
					OnPropertyChanged(() => Name);
					AnnounceModification();
				}
			}
		}

		/// <summary>
		///	Gets or sets the businterface-host-ip property
		/// </summary>
		public string HostIP { 
			get { return _editBusInterface.HostIP; }
			set {
				if (value != _editBusInterface.HostIP) {
					_editBusInterface.HostIP = value;
					OnPropertyChanged(() => HostIP);
					AnnounceModification();
				}
			}
		}

		
		/// <summary>
		/// Gets or sets the businterface-leader-ip property
		/// </summary>
		public string LeaderIP { 
			get { return _editBusInterface.LeaderIP; }
			set {
				if (value != _editBusInterface.LeaderIP) {
					_editBusInterface.LeaderIP = value;
					OnPropertyChanged(() => LeaderIP);
					AnnounceModification();
				}
			}
		}

		public override string MenuEntryName {
			get {
				return @"Bus-Interfaces";
			}
		}
		#endregion
		#region Part of DevisViewModel
		/// <summary>
		/// The data container
		/// </summary>
		public DeviceContainer DeviceContainer { 
			get { return _deviceContainer; } 
			set {
				// Unsubscribing from the old container first means its collection changes no
				// longer edit this menu after a swap.
				if (value != _deviceContainer) {
					if (_deviceContainer != null) {
						// unsubscribe
						_deviceContainer.BusInterfaces.CollectionChanged	-= OnCollectionChanged;
					}

					_deviceContainer = value;
	
					if (_deviceContainer != null) {
						_deviceContainer.BusInterfaces.CollectionChanged	+= OnCollectionChanged;
					}

					OnPropertyChanged(() => DeviceContainer);
				}
			} 
		}

		/// <summary>
		/// The current selected item
		/// </summary>
		public BusInterfaceContainer SelectedBusInterface {
			get { return _selectedBusInterface; }
			set { 
				// No equality check: every assignment, even of the same item, reloads the edit
				// fields from it and raises the dependent notifications.
				_selectedBusInterface = value;
				setEditBusInterface(_selectedBusInterface);
				OnPropertyChanged(() => SelectedBusInterface);
				OnPropertyChanged(() => HasSelectedItem);
				OnPropertyChanged(() => HeaderIdent);
			}
		}

		/// <summary>
		/// True if there is a selected item
		/// </summary>
		public bool HasSelectedItem {
			get { return SelectedBusInterface != null; }
		}

		/// <summary>
		/// Flag that indidates whether editfields are dirty
		/// </summary>
		public bool IsEditModified {
			get { return _editBusInterface.IsDirty; }
		}

		/// <summary>
		/// True if the Update-Button should be enabled
		/// </summary>
		public bool IsUpdateEnabled {
			// Both a selection and pending edits are needed, so a freshly loaded, untouched item
			// leaves Update disabled.
			get { return HasSelectedItem && IsEditModified; }
		}

		public ICommand AddCommand { get; set; }
		public ICommand UpdateCommand { get; set; }
		public ICommand ClearCommand { get; set; }
		public ICommand DeleteCommand { get; set; }
		
		#endregion
		#region Commands
		/// <summary>
		/// Determines whether the Add-Command can executed. Returns true if the Edit-Fields
		/// were changed otherwise false.
		/// </summary>
		private bool OnCanAdd(object arg) {
			// Add depends only on pending edits, not on ErrorCounter; invalid IPs are caught
			// inside OnAddCommand instead.
			return IsEditModified;
		}

		/// <summary>
		/// Determines whether the Update-Command can executed. Returns true if there is 
		/// a selected item and there are no validation errors, otherwise false.
		/// </summary>
		private bool OnCanUpdate(object arg) {
			// Unlike IsUpdateEnabled, this does not require pending edits, only a selection and no
			// counted validation errors.
			return HasSelectedItem && ErrorCounter <= 0;
		}

		/// <summary>
		/// Handles add new item command
		/// </summary>
		protected void OnAddCommand(object sender) {
			// The logged index is the current count, which is the position a newly appended item
			// would take.
			log.InfoFormat("Adding to index {0} a new businterface", DeviceContainer.BusInterfaces.Count);
			var busInterface	= DeviceContainer.BusInterfaces.FirstOrDefault(x => x.NetworkId == NetworkId);
			
			// Cleaning up result tab
			Inform_Cleanup();

			if (busInterface != null) {
				var msg = String.Format(@"Can't add Businterface. Businterface with networkId {0} already exists.", busInterface.NetworkId);
				Inform(ResultCondition.Error, msg, true);
				return;
			}

			// An empty IP is accepted; a non-empty one must have been marked valid by Validate,
			// which the binding engine calls when the field is bound or changed.
			if (!string.IsNullOrEmpty(LeaderIP)) {
				if (!IsLeaderIpValid) {
					Inform(ResultCondition.Error, @"Can't add Leader-IP because it's not valid.", true);
					return;
				}
			}

			if (!string.IsNullOrEmpty(HostIP)) {
				if (!IsHostIpValid) {
					Inform(ResultCondition.Error, @"Can't add Host-IP because it's not valid.", true);
					return;
				}
			}

			var newContainerToAdd = new Milatix.LionFramework.Data.Trdp.BusInterface();
			// A NetworkId of 0 is stored as 1. Example: with the field at 0, the check above looks
			// for id 0, but AddBusInterface then checks again for id 1 and reports a duplicate if
			// 1 exists.
			newContainerToAdd.NetworkId = (NetworkId > 0) ? NetworkId : (byte)1;
			newContainerToAdd.Name = Name;
			newContainerToAdd.HostIP = HostIP;
			newContainerToAdd.LeaderIP = LeaderIP;
			newContainerToAdd.TrdpProcess = new TrdpProcess();
			newContainerToAdd.MDComParameter = new MDComParameter();
			newContainerToAdd.PDComParameter = new PDComParameter();
			var telegram = new Telegram();
			telegram.MDParameter = new MDParameter();
			telegram.PDParameter = new PDParameter();
			// AddBusInterface wraps, inserts and selects the new item; ApplyBusInterfaces runs
			// afterwards even when that method reported a duplicate.
			AddBusInterface(newContainerToAdd);
			DeviceContainer.ApplyBusInterfaces();
		}

		/// <summary>
		/// Handles update command
		/// </summary>
		protected void OnUpdateCommand(object sender) {
			if (HasSelectedItem) {
				var errorMsg = string.Empty;

				// Cleaing up result tab
				Inform_Cleanup();

				// Unlike Add, both flags are checked even for empty fields; Validate sets a flag
				// to true for an empty value, so an empty IP passes once it has been validated.
				// Both flags start false until Validate has run for that property.
				if (!IsLeaderIpValid) {
					Inform(ResultCondition.Error, @"Can't change Leader-IP because it's not valid.", true);
					return;
				}

				if (!IsHostIpValid) {
					Inform(ResultCondition.Error, @"Can't change Host-IP because it's not valid.", true);
					return;
				}

				// When the selection is no longer in the collection, the replacement is skipped
				// and the code goes straight to the message and apply step below.
				if (DeviceContainer.BusInterfaces.IndexOf(SelectedBusInterface) >= 0) {
					// Setup the new container
					var busInterface		= new Milatix.LionFramework.Data.Trdp.BusInterface();
					busInterface.Name		= Name;
					busInterface.HostIP		= HostIP;
					busInterface.LeaderIP	= LeaderIP;
					busInterface.NetworkId	= NetworkId;
					// Telegrams are carried over as their underlying entities, so the replacement
					// keeps the same telegram list.
					busInterface.Telegrams	= SelectedBusInterface.Telegrams.Select(x => x.Entity).ToArray(); 

					// is there already an interface with this id ?
					var tmpItem	= DeviceContainer.BusInterfaces.FirstOrDefault(t => t.NetworkId == busInterface.NetworkId);

					// Finding the selected item itself is allowed. Example: editing interface 3
					// while keeping id 3 finds itself and proceeds; changing it to 5 while another
					// interface has 5 aborts.
					if (tmpItem != null && tmpItem != SelectedBusInterface) {
						// yes -> abort
						errorMsg	= String.Format(@"Businterface with networkId {0} already exists", busInterface.NetworkId);
						Inform(ResultCondition.Error, errorMsg, true);
						return;
					}
					
					var item = new BusInterfaceContainer(busInterface);
					// copy the needed parameters
					item.TrdpProcess	= SelectedBusInterface.TrdpProcess;
					item.MDComParameter = SelectedBusInterface.MDComParameter;
					item.PDComParameter	= SelectedBusInterface.PDComParameter;

					// The selection is switched only after this call, so any Replace notification
					// it raises still sees the old NetworkId in SelectedBusInterface when
					// OnCollectionChanged looks up the menu entry.
					DeviceContainer.UpdateBusInterface(SelectedBusInterface, item);
					// Selecting the replacement reloads the edit fields from it, which clears the
					// pending-edit state.
					SelectedBusInterface = item;
				}

				var busInterfaceName	= SelectedBusInterface != null ? SelectedBusInterface.Name : string.Empty;
				errorMsg	= String.Format(@"Update of Businterface with Name {0} was successful", busInterfaceName);
				Inform(ResultCondition.Success, errorMsg, true);
				DeviceContainer.ApplyBusInterfaces();
			}
		}

		/// <summary>
		/// Handles clearing of edit field command
		/// </summary>
		protected void OnClearCommand(object sender) {
			// The selection setter calls setEditBusInterface(null) again, so the fields end up
			// blank either way.
			setEditBusInterface(null);
			SelectedBusInterface	= null;
		}

		/// <summary>
		/// Handles delete item command
		/// </summary>
		protected void OnDeleteCommand(object sender) {
			if (HasSelectedItem) {
				// The container is told to remove the item before the selection is cleared, so
				// SelectedBusInterface still points at it during that call.
				DeviceContainer.RemoveBusInterface(SelectedBusInterface);
				DeviceContainer.ApplyBusInterfaces();
				SelectedBusInterface	= null;
			}
		}

		/// <summary>
		/// A change in the error count can change what OnCanUpdate returns, so both commands are
		/// asked to re-query their can-execute state.
		/// </summary>
		protected override void OnErrorCounterUpdate(int value) {
			base.OnErrorCounterUpdate(value);
			((RelayCommand<Object>)AddCommand).RaiseCanExecuteChanged();
			((RelayCommand<Object>)UpdateCommand).RaiseCanExecuteChanged();
		}
		#endregion
		#region Notificatins from changes in container

		/// <summary>
		/// Keeps the children of this view's MenuEntry matched to the BusInterfaces collection;
		/// every child is expected to carry a BusInterfaceParameterViewModel, since the casts below
		/// assume it.
		/// </summary>
		private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args) {
			if (args.Action == NotifyCollectionChangedAction.Add) {
				foreach (BusInterfaceContainer item in args.NewItems) {
					// for each businterface there is
					// a view model to configure the businterface parameters
					// and a view model for each telegram

					var paramterVm				= new BusInterfaceParameterViewModel();
					paramterVm.DeviceContainer	= DeviceContainer;
					paramterVm.BusInterfaceContainer	= item;
					// Each added interface gets a parameter view whose nav item hangs under this
					// MenuEntry, and a telegrams view whose nav item hangs under that parameter
					// item.
					paramterVm.MenuEntry		= new TdbNavItemVM(typeof(BusInterfaceParameterView), paramterVm, MenuEntry, MenuEntry.RegionManager);

					var telegramVm				= new TelegramsViewModel();
					telegramVm.DeviceContainer	= DeviceContainer;
					telegramVm.BusInterfaceContainer	= item;
					telegramVm.MenuEntry		= new TdbNavItemVM(typeof(TelegramsView), telegramVm, paramterVm.MenuEntry, MenuEntry.RegionManager);					
				}
			} else if (args.Action == NotifyCollectionChangedAction.Remove) {
				foreach (BusInterfaceContainer toDelete in args.OldItems) {
					// Matching is by container reference, so a removed interface whose container
					// was already replaced elsewhere finds no entry and nothing is removed.
					var menuItem	= MenuEntry.Children.FirstOrDefault(m => ((BusInterfaceParameterViewModel) m.ViewModel).BusInterfaceContainer == toDelete);
					if (menuItem != null) {
						MenuEntry.Remove(menuItem);
					}
				}
			} else if (args.Action == NotifyCollectionChangedAction.Reset) {
				// A reset drops every child entry; no entries are rebuilt here for items still in
				// the collection.
				MenuEntry.Children.Clear();
				return;
			} else if (args.Action == NotifyCollectionChangedAction.Replace) {
				// replace identified by NetworkId, so the NetworkId 
				// property value in parameterVm must be correct
				foreach (BusInterfaceContainer item in args.NewItems) {
					TdbNavItemVM menuItem;
					if (HasSelectedItem) {
						// With a selection, the entry is found by the selected item's NetworkId;
						// this is why the selection must still hold the old id during an update.
						menuItem	= MenuEntry.Children.FirstOrDefault(m => ((BusInterfaceParameterViewModel) m.ViewModel).BusInterfaceContainer.NetworkId == SelectedBusInterface.NetworkId);
					} else {
						// First, unlike FirstOrDefault, throws InvalidOperationException when no
						// child has a container, so the null check below only helps in the
						// selected case.
						menuItem	= MenuEntry.Children.First(m => ((BusInterfaceParameterViewModel)m.ViewModel).BusInterfaceContainer != null);
					}

					if (menuItem != null) {
						((BusInterfaceParameterViewModel)menuItem.ViewModel).DeviceContainer	= DeviceContainer;
						((BusInterfaceParameterViewModel)menuItem.ViewModel).BusInterfaceContainer	= item;
                    	// The header is read back from the parameter view model so the menu text
                    	// follows the replacement's name.
                    	menuItem.Header			= ((BusInterfaceParameterViewModel) menuItem.ViewModel).MenuEntryName;
					}
				}
			}
		}
		#endregion
		#region Public Members
		/// <summary>
		/// Adds the specified busInterface into the containter. Informs the user if
		/// a busInterface with the same networkId already exists
		/// </summary>
		/// <param name="busInterface">Reference to the busInterface to add</param>
		public void AddBusInterface(Milatix.LionFramework.Data.Trdp.BusInterface busInterface) {
			// Duplicate NetworkIds are refused here as well, covering callers that skip
			// OnAddCommand's check.
			var existingBusInterface	= DeviceContainer.BusInterfaces.FirstOrDefault(x => x.NetworkId == busInterface.NetworkId);
			if (existingBusInterface == null) {
				// Create the new businterface cointainer with the businterface and telegrams
				var newBusInterface	= new BusInterfaceContainer(busInterface);

				// add to model
				DeviceContainer.AddBusInterface(newBusInterface);

				// select it
				SelectedBusInterface	= newBusInterface;
				var msg = String.Format(@"Businterface with networkId {0} added successfully", busInterface.NetworkId);
				Inform(ResultCondition.Success, msg, true);
			} else {
				// add failed, busInterface already exists -> inform user
				var msg = String.Format(@"Businterface with networkId {0} already exists", busInterface.NetworkId);
				Inform(ResultCondition.Error, msg, true);
			}
		}
		#endregion
		#region IDataErrorInfo Members
		public string Error {
			// Only per-property errors are reported, through the indexer; the object-level error
			// is always empty.
			get { return string.Empty; }
		}

		/// <summary>
		/// Validate the defined property of this class.
		/// </summary>
		public string this[string columnName] {
			get {
				// The binding engine calls this with each validated property name; a non-empty
				// result marks that field as invalid.
				return Validate(columnName);
			}
		}

		/// <summary>
		/// Written only by Validate; the command handlers read these flags instead of rerunning the
		/// regex.
		/// </summary>
		private bool IsLeaderIpValid {
			get; 
			set;
		}

		private bool IsHostIpValid {
			get;
			set;
		}

		/// <summary>
		/// Helper method to execute property validation
		/// </summary>
		private string Validate(string propertyname) {
			var errorMsg	= string.Empty;
			
			var expression	= @"^(?:[0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])(?:\.(?:[0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])){3}$";
			var regex	= new Regex(expression);
			
			// Any other property name falls through and returns an empty string, so it is never
			// flagged.
			switch (propertyname) {
				case "LeaderIP":
					IsLeaderIpValid	= true;
					// A null or empty address counts as valid; only a non-empty value must match
					// the pattern.
					if (!(string.IsNullOrEmpty(LeaderIP) || regex.IsMatch(LeaderIP))) {
						errorMsg	= @"Invalid IP-Address";
						IsLeaderIpValid	= false; 
					}
					break;
				case "HostIP":
					IsHostIpValid	= true;
					if (!(string.IsNullOrEmpty(HostIP) || regex.IsMatch(HostIP))) {
						errorMsg	= @"Invalid IP-Address";
						IsHostIpValid	= false;
					}
					break;
			}

			return errorMsg;
		}
		#endregion
		#region Private methods
		/// <summary>
		/// Set's and applys the edit businterface
		/// </summary>
		/// <param name="busInterface">If null an empty Container will be acoquired</param>
		private void setEditBusInterface(BusInterfaceContainer busInterface) {
			// Created on the first call only; later calls copy new values into the same instance,
			// so bindings keep pointing at it.
			if (_editBusInterface == null) {
				_editBusInterface	= new BusInterfaceContainer(new Milatix.LionFramework.Data.Trdp.BusInterface());
			}

			if (busInterface == null) {
				// A null argument is turned into a blank container, so clearing resets every field
				// to its default.
				busInterface	= new BusInterfaceContainer(new Data.Trdp.BusInterface());
			}

			// Assigning through the properties raises change notifications for each field that
			// differs; ApplyChanges runs after all four so the loaded values do not count as
			// edits.
			NetworkId	= busInterface.NetworkId;
			Name		= busInterface.Name;
			HostIP		= busInterface.HostIP;
			LeaderIP	= busInterface.LeaderIP;
			_editBusInterface.ApplyChanges();
			AnnounceModification();
		}

		/// <summary>
		/// Called after every field change and every reload, because both flags depend on the edit
		/// container's dirty state.
		/// </summary>
		private void AnnounceModification() {
			OnPropertyChanged(() => IsEditModified);
			OnPropertyChanged(() => IsUpdateEnabled);
		}
		#endregion
	}

    /// <summary>
    /// Implements the same view interface with plain backing fields; setting a different value
    /// raises change notification and no validation or commands are involved.
    /// </summary>
    public class DesignTimeBusInterfaceViewModel :
        DesignTimeTabViewModel, IBusInterfaceViewModel
    {
        private string _headerIdent;

        public String HeaderIdent {
            get { return _headerIdent; }
            set {
                if (value != _headerIdent) {
                    _headerIdent = value;
                    OnPropertyChanged(() => HeaderIdent);
                }
            }
        }
        private byte _networkId;

        public byte NetworkId {
            get { return _networkId; }
            set {
                if (value != _networkId) {
                    _networkId = value;
                    OnPropertyChanged(() => NetworkId);
                }
            }
        }
        private string _name;

        public String Name {
            get { return _name; }
            set {
                if (value != _name) {
                    _name = value;
                    OnPropertyChanged(() => Name);
                }
            }
        }
        private string _hostIP;

        public String HostIP {
            get { return _hostIP; }
            set {
                if (value != _hostIP) {
                    _hostIP = value;
                    OnPropertyChanged(() => HostIP);
                }
            }
        }
        private string _leaderIP;

        public String LeaderIP {
            get { return _leaderIP; }
            set {
                if (value != _leaderIP) {
                    _leaderIP = value;
                    OnPropertyChanged(() => LeaderIP);
                }
            }
        }
        private bool _isDirty;

        /// <summary>
        /// Here IsDirty and HasSelectedItem are plain settable values, whereas the runtime view
        /// model computes them from its containers.
        /// </summary>
        public bool IsDirty {
            get { return _isDirty; }
            set {
                if (value != _isDirty) {
                    _isDirty = value;
                    OnPropertyChanged(() => IsDirty);
                }
            }
        }
        private bool _hasSelectedItem;

        public bool HasSelectedItem {
            get { return _hasSelectedItem; }
            set {
                if (value != _hasSelectedItem) {
                    _hasSelectedItem = value;
                    OnPropertyChanged(() => HasSelectedItem);
                }
            }
        }

    }
}
