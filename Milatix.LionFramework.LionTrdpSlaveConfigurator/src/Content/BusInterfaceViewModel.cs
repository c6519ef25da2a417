/*
 * Drives a form for creating, editing and deleting the bus interfaces of a DeviceContainer, and
 * keeps a navigation menu in step with them. The four form properties read and write a private
 * edit buffer, not the selected container, so typing changes nothing until Add or Update copies
 * the buffer into a fresh BusInterface or container. Choosing a selection copies its values into
 * the buffer, and clearing or deleting resets the buffer to blank values. IP validity comes from
 * the IDataErrorInfo indexer, which records flags that the Add and Update commands read later.
 * Changes to the container's BusInterfaces collection add, remove or relabel child menu entries.
 */
#region

using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Input;
using System.Text.RegularExpressions;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.Infrastructure.Logging;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Container;
using Milatix.LionFramework.Data.Trdp;

#endregion

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
    /// <summary>
    /// Validation is exposed through IDataErrorInfo, and only LeaderIP and HostIP ever yield a
    /// message.
    /// </summary>
    public class BusInterfaceViewModel : TdbBaseViewModel, IBusInterfaceViewModel, IDataErrorInfo
    {
        #region Private fields

        /// <summary>
        /// Set from outside. Add, Update and Delete dereference it without a null check, so it must
        /// be assigned before any command runs.
        /// </summary>
        private DeviceContainer _deviceContainer;
        /// <summary>
        /// The container chosen in the list, or null when the form is in new-entry mode; it is the
        /// object that Update replaces and Delete removes.
        /// </summary>
        private BusInterfaceContainer _selectedBusInterface;
        /// <summary>
        /// Scratch copy behind NetworkId, Name, HostIP and LeaderIP; it is created once in
        /// setEditBusInterface and never replaced, only overwritten field by field.
        /// </summary>
        private BusInterfaceContainer _editBusInterface;        

        #endregion

        #region C'tors/D'tors


        public BusInterfaceViewModel()
        {
            AddCommand = new RelayCommand(OnAddCommand);
            UpdateCommand = new RelayCommand(OnUpdateCommand);
            ClearCommand = new RelayCommand(OnClearCommand);
            DeleteCommand = new RelayCommand(OnDeleteCommand);
            // Creates the edit buffer before any binding reads the form properties, whose getters
            // dereference it. The following SelectedBusInterface assignment does nothing here,
            // because the field is already null and the setter only acts on a change.
            setEditBusInterface(null);
            SelectedBusInterface = null;            
        }

        #endregion

        #region Properties
        /// <summary>
        /// Recomputed from HasSelectedItem; the SelectedBusInterface setter raises the change
        /// notification for it.
        /// </summary>
        public string HeaderIdent => HasSelectedItem ? "Selected Businterface" : "New Businterface";
        
        public byte NetworkId
        {
            get { return _editBusInterface.NetworkId; }
            set
            {
                // An equal value returns early so no redundant PropertyChanged is raised; the next
                // three properties use the same guard.
                if (value == _editBusInterface.NetworkId) return;
                _editBusInterface.NetworkId = value;
                OnPropertyChanged(nameof(NetworkId));
            }
        }

        public string Name
        {
            get { return _editBusInterface.Name; }
            set
            {
                if (value == _editBusInterface.Name) return;
                _editBusInterface.Name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public string HostIP
        {
            get { return _editBusInterface.HostIP; }
            set
            {
                if (value == _editBusInterface.HostIP) return;
                _editBusInterface.HostIP = value;
                OnPropertyChanged(nameof(HostIP));
            }
        }

        public string LeaderIP
        {
            get { return _editBusInterface.LeaderIP; }
            set
            {
                if (value == _editBusInterface.LeaderIP) return;
                _editBusInterface.LeaderIP = value;
                OnPropertyChanged(nameof(LeaderIP));
            }
        }
        
        public override string MenuEntryName
        {
            get { return "Bus-Interfaces"; }
        }

        public DeviceContainer DeviceContainer
        {
            get { return _deviceContainer; }
            set
            {
                if (value != _deviceContainer)
                {
                    if (value == null && _deviceContainer != null)
                        _deviceContainer.BusInterfaces.CollectionChanged -= OnCollectionChanged;

                    _deviceContainer = value;

                    // Subscribing here makes OnCollectionChanged build or drop menu entries for
                    // this container's bus interfaces from now on.
                    if (_deviceContainer != null)
                        _deviceContainer.BusInterfaces.CollectionChanged += OnCollectionChanged;

                    OnPropertyChanged(nameof(DeviceContainer));
                }
            }
        }

        public BusInterfaceContainer SelectedBusInterface
        {
            get { return _selectedBusInterface; }
            set
            {
                if (value != _selectedBusInterface)
                {
                    _selectedBusInterface = value;
                    // Copies the new selection's fields into the edit buffer, or blank values for
                    // null, so the form shows what Update would write.
                    setEditBusInterface(_selectedBusInterface);
                    OnPropertyChanged(nameof(SelectedBusInterface));
                    OnPropertyChanged(nameof(HasSelectedItem));
                    OnPropertyChanged(nameof(HeaderIdent));
                }
            }

        }

        public bool HasSelectedItem
        {
            get { return SelectedBusInterface != null; }
        }

        public ICommand AddCommand { get; set; }
        public ICommand UpdateCommand { get; set; }
        public ICommand ClearCommand { get; set; }
        public ICommand DeleteCommand { get; set; }

        #endregion

        #region Command methods

        protected void OnAddCommand(object sender)
        {
            // The name lookup runs first, and a duplicate name stops the add. A duplicate
            // NetworkId is caught later inside AddBusInterface.
            BusInterfaceContainer busIfContainer = DeviceContainer.BusInterfaces.FirstOrDefault(x => x.Name == Name);

            Inform_Cleanup();

            if (busIfContainer != null)
            {
                Inform(ResultCondition.Error, $"Can't add Businterface. Businterface with name {busIfContainer.Name} already exists.", true);
                return;
            }
            // An empty IP skips the check and is accepted; a non-empty one relies on the flag that
            // Validate last set for it.
            if (!string.IsNullOrEmpty(LeaderIP) && !IsLeaderIpValid)
            {
                Inform(ResultCondition.Error, "Can't add Leader-IP because it's not valid.", true);
                return;
            }
            if (!string.IsNullOrEmpty(HostIP) && !IsHostIpValid)
            {
                Inform(ResultCondition.Error, "Can't add Host-IP because it's not valid.", true);
                return;
            }

            BusInterface busInterface = new BusInterface();
            // Zero is replaced by 1: entering NetworkId 0 creates the interface with NetworkId 1,
            // which AddBusInterface then checks against the existing ones.
            busInterface.NetworkId = NetworkId > 0 ? NetworkId : (byte)1;
            busInterface.Name = Name;
            busInterface.HostIP = HostIP;
            busInterface.LeaderIP = LeaderIP;
            
            // Fresh parameter objects are attached so the new interface starts with non-null
            // process and communication settings.
            busInterface.TrdpProcess = new TrdpProcess();
            busInterface.MDComParameter = new MDComParameter();
            busInterface.PDComParameter = new PDComParameter();

            var telegram = new Milatix.LionFramework.Data.Trdp.Telegram();            
            telegram.MDParameter = new MDParameter();
            telegram.PDParameter = new PDParameter();
            
            AddBusInterface(busInterface);
            DeviceContainer.ApplyBusInterfaces();
        }

        protected void OnUpdateCommand(object sender)
        {
            string strMessage = string.Empty;
            if (HasSelectedItem)
            {
                Inform_Cleanup();

                // Unlike Add, these flags are checked even when the fields are empty; Validate
                // sets them to true for an empty value.
                if (!IsLeaderIpValid)
                {
                    Inform(ResultCondition.Error, "Can't change Leader-IP because it's not valid.", true);
                    return;
                }
                if (!IsHostIpValid)
                {
                    Inform(ResultCondition.Error, "Can't change Host-IP because it's not valid.", true);
                    return;
                }

                // If the selected container is no longer in the collection, nothing is replaced,
                // and only the success message and ApplyBusInterfaces follow.
                if (DeviceContainer.BusInterfaces.IndexOf(SelectedBusInterface) >= 0)
                {
                    BusInterface busInterface = new BusInterface();                    

                    busInterface.Name = Name;
                    busInterface.HostIP = HostIP;
                    busInterface.LeaderIP = LeaderIP;
                    busInterface.NetworkId = NetworkId;
                    // Telegrams are taken from the selected container's entities, so editing the
                    // header fields keeps the existing telegram list.
                    busInterface.Telegrams = SelectedBusInterface.Telegrams.Select(x=> x.Entity).ToArray();

                    var duplicateItem = DeviceContainer.BusInterfaces.FirstOrDefault(t => t.NetworkId == busInterface.NetworkId);

                    // The first container with the same NetworkId is a conflict only if it is not
                    // the one being edited. With the selection at NetworkId 3, keeping 3 matches
                    // itself and passes, while changing to 5 fails if another interface already
                    // has 5.
                    if (duplicateItem != null && duplicateItem != SelectedBusInterface)
                    {
                        strMessage = $"Businterface with networkId {busInterface.NetworkId} already exists";
                        Inform(ResultCondition.Error, strMessage, true);
                        return;
                    }

                    var busIFC = new BusInterfaceContainer(busInterface);
                    // The process and communication parameter objects are carried over from the
                    // old container rather than rebuilt.
                    busIFC.TrdpProcess = SelectedBusInterface.TrdpProcess;
                    busIFC.MDComParameter = SelectedBusInterface.MDComParameter;
                    busIFC.PDComParameter = SelectedBusInterface.PDComParameter;
                    
                    // SelectedBusInterface is reassigned only after the replacement, so the
                    // Replace branch of OnCollectionChanged, which matches on it, still sees the
                    // old selection if it runs during this call.
                    DeviceContainer.UpdateBusInterface(SelectedBusInterface, busIFC);
                    // Selecting the new container reloads the edit buffer from it.
                    SelectedBusInterface = busIFC;
                }
                var strName = SelectedBusInterface != null ? SelectedBusInterface.Name : string.Empty;
                strMessage = $"Update of Businterface with Name {strName} was successful";
                Inform(ResultCondition.Success, strMessage, true);
                DeviceContainer.ApplyBusInterfaces();
            }
        }

        protected void OnClearCommand(object sender)
        {
            setEditBusInterface(null);
            SelectedBusInterface = null;            
        }

        protected void OnDeleteCommand(object sender)
        {
            if (HasSelectedItem)
            {
                DeviceContainer.RemoveBusInterface(SelectedBusInterface);
                DeviceContainer.ApplyBusInterfaces();
                // Clearing the selection also resets the form to blank values.
                SelectedBusInterface = null;
            }
        }

        /// <summary>
        /// Re-queries whether Add and Update can execute whenever the base class reports a new
        /// error count.
        /// </summary>
        protected override void OnErrorCounterUpdate(int value)
        {
            base.OnErrorCounterUpdate(value);
            ((RelayCommand<object>)AddCommand).RaiseCanExecuteChanged();
            ((RelayCommand<object>)UpdateCommand).RaiseCanExecuteChanged();
        }
        #endregion

        #region Protected/Private methods

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (args.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (BusInterfaceContainer newItem in args.NewItems)
                {
                    // Each new bus interface gets a parameter page under this page's menu entry,
                    // and a telegrams page nested under that parameter entry.
                    var busIfPVM = new BusInterfaceParameterViewModel
                    {
                        DeviceContainer = DeviceContainer,
                        BusInterfaceContainer = newItem,                        
                    };
                    busIfPVM.MenuEntry = new TdbNavItemVM(typeof(BusInterfaceParameterView), busIfPVM, MenuEntry, MenuEntry.RegionManager);

                    var telegramsPVM = new TelegramsViewModel
                    {
                        DeviceContainer = DeviceContainer,
                        BusInterfaceContainer = newItem,                        
                    };
                    telegramsPVM.MenuEntry = new TdbNavItemVM(typeof(TelegramsView),telegramsPVM, busIfPVM.MenuEntry, MenuEntry.RegionManager);
                }
            }
            else if (args.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (BusInterfaceContainer toDelete in args.OldItems)
                {
                    // Children are matched by the container reference held in their parameter view
                    // model; a removed container with no matching child is skipped.
                    var deviceParamView = MenuEntry.Children.FirstOrDefault(m => ((BusInterfaceParameterViewModel)m.ViewModel).BusInterfaceContainer == toDelete);
                    if (deviceParamView != null)
                    {
                        MenuEntry.Remove(deviceParamView);
                    }
                }
            }
            else if (args.Action == NotifyCollectionChangedAction.Reset)
            {
                // A reset removes every child entry at once.
                MenuEntry.Children.Clear();
            }
            else if (args.Action == NotifyCollectionChangedAction.Replace)
            {
                foreach (BusInterfaceContainer busIF in args.NewItems)
                {
                    // The entry is found by the selected container's NetworkId, not the new
                    // item's. Its view model is then pointed at the new container, and its header
                    // is refreshed from MenuEntryName.
                    var busIfView = MenuEntry.Children.FirstOrDefault(m => ((BusInterfaceParameterViewModel)m.ViewModel).BusInterfaceContainer.NetworkId == SelectedBusInterface.NetworkId);
                    if (busIfView != null)
                    {
                        ((BusInterfaceParameterViewModel)busIfView.ViewModel).DeviceContainer = DeviceContainer;
                        ((BusInterfaceParameterViewModel)busIfView.ViewModel).BusInterfaceContainer = busIF;
                        busIfView.Header = ((BusInterfaceParameterViewModel)busIfView.ViewModel).MenuEntryName;
                    }
                }
            }
        }        

        /// <summary>
        /// Adds only when no existing container has the same NetworkId, then selects the new
        /// container so the form shows it. A message reports the outcome either way.
        /// </summary>
        public void AddBusInterface(BusInterface busInterface)
        {
            var duplicateItem = DeviceContainer.BusInterfaces.FirstOrDefault(bi => bi.NetworkId == busInterface.NetworkId);

            if (duplicateItem == null)
            {
                var busIfContainer = new BusInterfaceContainer(busInterface);

                DeviceContainer.AddBusInterface(busIfContainer);                
                SelectedBusInterface = busIfContainer;
                Inform(ResultCondition.Success, $"Businterface with networkId {busInterface.NetworkId} added successfully", true);
            }
            else
            {
                Inform(ResultCondition.Error, $"Businterface with networkId {busInterface.NetworkId} already exists", true);
            }
        }

        public string Error
        {
            // There is no object-level error; all messages come per property from the indexer.
            get { return string.Empty; }
        }

        public string this[string columnName]
        {
            get
            {
                return Validate(columnName);
            }
        }

        /// <summary>
        /// Both flags start false and are set only by Validate through the indexer, so they reflect
        /// the last validation of each property.
        /// </summary>
        bool IsLeaderIpValid { get; set; } = false;
        bool IsHostIpValid { get; set; } = false;

        private string Validate(string propertyname)
        {
            string message = string.Empty;

            var regexIp = new Regex(@"^(?:[0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])(?:\.(?:[0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])){3}$");

            switch (propertyname)
            {
                case "LeaderIP":
                    // The flag is set to true before the check, so a null or empty LeaderIP counts
                    // as valid and gives no message.
                    IsLeaderIpValid = true;
                    if (!string.IsNullOrEmpty(LeaderIP) && !regexIp.IsMatch(LeaderIP))
                    {
                        message = "Invalid IP-Address";
                        IsLeaderIpValid = false;
                    }
                    break;
                case "HostIP":
                    IsHostIpValid = true;
                    if (!string.IsNullOrEmpty(HostIP) && !regexIp.IsMatch(HostIP))
                    {
                        message = "Invalid IP-Address";
                        IsHostIpValid = false;
                    }
                    break;
                // Other properties, including Name and NetworkId, never get a message.
                default:
                    break;
            }

            return message;
        }
        private void setEditBusInterface(BusInterfaceContainer busInterface)
        {
            // Created only once; later calls reuse it.
            if (_editBusInterface == null)
            {
                _editBusInterface = new BusInterfaceContainer(new BusInterface());
            }
            // A null argument becomes a blank container, so the form fields reset to the defaults
            // of a new BusInterface.
            if (busInterface == null)
            {
                busInterface = new BusInterfaceContainer(new BusInterface());
            }

            // Assigning through the properties rather than the buffer raises PropertyChanged for
            // each changed field, which refreshes the bindings.
            NetworkId = busInterface.NetworkId;
            Name = busInterface.Name;
            HostIP = busInterface.HostIP;
            LeaderIP = busInterface.LeaderIP;

            _editBusInterface.ApplyChanges();
        }

        /// <summary>
        /// Logger for the declaring type, BusInterfaceViewModel, created once when the static field
        /// is initialized.
        /// </summary>
        private static readonly ILogger log = LoggerProvider.LoggerFor(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

    }
}
