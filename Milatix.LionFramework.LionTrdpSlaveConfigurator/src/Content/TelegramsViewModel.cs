/*
 * Edits the telegrams of one bus interface through form fields that mirror the selected telegram.
 * Add, Update and Delete check the fields and change BusInterfaceContainer. They also keep the
 * device's LBus2Config I/O and safe I/O mappings, which are matched to telegrams by Com-ID, in
 * step with the telegrams. Each edit resets the device's safety checksum and adds, renames or
 * removes the telegram's entry under this view model's MenuEntry. DeviceContainer and
 * BusInterfaceContainer must be set before a command runs.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Container;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
    /// <summary>
    /// The telegram list of one bus interface: add, update, delete. Every telegram gets an empty
    /// I/O mapping with its Com-ID, which the mapping editor below it fills.
    /// </summary>
    public class TelegramsViewModel : TdbBaseViewModel, ITelegramsViewModel
    {
        private DeviceContainer _deviceContainer;
        private BusInterfaceContainer _busInterfaceContainer;
        private TelegramContainer _selectedTelegram;
        private string _name;
        private uint _comId;
        /// <summary>
        /// Defaults for the add form are com parameter 1, a PD parameter and direction Source.
        /// </summary>
        private uint _comParameterId = 1;
        private uint _dataSetId;
        private Parameters _parameter = Parameters.PD_Parameter;
        private Directions _direction = Directions.Source;

        public TelegramsViewModel()
        {
            // Add and Update are disabled while a binding reports a validation error, and Update
            // and Delete need a selection. Clear only drops the selection and leaves the field
            // values as they are.
            AddCommand = new RelayCommand(OnAddCommand, o => ErrorCounter == 0);
            UpdateCommand = new RelayCommand(OnUpdateCommand, o => ErrorCounter == 0 && SelectedTelegram != null);
            DeleteCommand = new RelayCommand(OnDeleteCommand, o => SelectedTelegram != null);
            ClearCommand = new RelayCommand(o => SelectedTelegram = null);
        }

        public ICommand AddCommand { get; private set; }
        public ICommand UpdateCommand { get; private set; }
        public ICommand DeleteCommand { get; private set; }
        public ICommand ClearCommand { get; private set; }

        public override string MenuEntryName => "Telegrams";

        /// <summary>
        /// With no bus interface, the header reads "Telegrams of " with nothing after it.
        /// </summary>
        public string HeaderIdent => "Telegrams of " + (BusInterfaceContainer != null ? BusInterfaceContainer.Name : "");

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
                _busInterfaceContainer = value;
                OnPropertyChanged("BusInterfaceContainer");
                OnPropertyChanged("Telegrams");
                OnPropertyChanged("HeaderIdent");
            }
        }

        public ObservableCollection<TelegramContainer> Telegrams => BusInterfaceContainer?.Telegrams;

        /// <summary>
        /// Both id lists are null until DeviceContainer is set.
        /// </summary>
        public IEnumerable<uint> DataSetIds => DeviceContainer?.DataSets.Select(ds => ds.Id);

        public IEnumerable<uint> ComParameterIds => DeviceContainer?.ComParameters.Select(cp => cp.Id);

        /// <summary>
        /// Fixed choices for the form's drop-downs.
        /// </summary>
        public IEnumerable<Parameters> ParameterList => new[] { Parameters.MD_Parameter, Parameters.PD_Parameter };

        public IEnumerable<Directions> DirectionList => new[] { Directions.Sink, Directions.Source };

        public TelegramContainer SelectedTelegram
        {
            get { return _selectedTelegram; }
            set
            {
                _selectedTelegram = value;
                OnPropertyChanged("SelectedTelegram");
                // HasSelectedItem is computed from the selection, so it is announced together with
                // it.
                OnPropertyChanged("HasSelectedItem");
                if (value != null)
                {
                    Name = value.Name;
                    ComId = value.ComId;
                    ComParameterId = value.ComParameterId;
                    DataSetId = value.DataSetId;
                    // The parameter kind is read back from the parameter object the telegram
                    // carries: MD when it has an MDParameter, otherwise PD.
                    Parameter = value.MDParameter != null ? Parameters.MD_Parameter : Parameters.PD_Parameter;
                    Direction = value.Direction;
                }
                ((RelayCommand)UpdateCommand).RaiseCanExecuteChanged();
                ((RelayCommand)DeleteCommand).RaiseCanExecuteChanged();
            }
        }

        public bool HasSelectedItem => SelectedTelegram != null;

        public string Name { get { return _name; } set { _name = value; OnPropertyChanged("Name"); } }
        public uint ComId { get { return _comId; } set { _comId = value; OnPropertyChanged("ComId"); } }
        public uint ComParameterId { get { return _comParameterId; } set { _comParameterId = value; OnPropertyChanged("ComParameterId"); } }
        public uint DataSetId { get { return _dataSetId; } set { _dataSetId = value; OnPropertyChanged("DataSetId"); } }
        public Parameters Parameter { get { return _parameter; } set { _parameter = value; OnPropertyChanged("Parameter"); } }
        public Directions Direction { get { return _direction; } set { _direction = value; OnPropertyChanged("Direction"); } }

        /// <summary>
        /// Only Add and Update depend on ErrorCounter, so only they re-check CanExecute.
        /// </summary>
        protected override void OnErrorCounterUpdate(int value)
        {
            base.OnErrorCounterUpdate(value);
            ((RelayCommand)AddCommand).RaiseCanExecuteChanged();
            ((RelayCommand)UpdateCommand).RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Com-ID not 0 and unique on this interface, a known data set and com parameter.
        /// </summary>
        private bool CheckInput(TelegramContainer ignore)
        {
            // Rules are tried in order, and only the first failure is reported. For example,
            // Com-ID 5 already used by another telegram gives "Telegram with Com-ID 5 already
            // exists". The telegram passed as ignore is skipped in the duplicate test, so an
            // update may keep its own Com-ID.
            string msg = null;
            if (ComId == 0)
                msg = "Com-ID must not be 0";
            else if (BusInterfaceContainer.Telegrams.Any(t => t != ignore && t.ComId == ComId))
                msg = string.Format("Telegram with Com-ID {0} already exists", ComId);
            else if (DeviceContainer.DataSets.All(ds => ds.Id != DataSetId))
                msg = string.Format("DataSet {0} does not exist", DataSetId);
            else if (DeviceContainer.ComParameters.All(cp => cp.Id != ComParameterId))
                msg = string.Format("Com parameter {0} does not exist", ComParameterId);
            if (msg == null)
                return true;
            Inform(ResultCondition.Error, msg, true);
            return false;
        }

        private Telegram BuildTelegram()
        {
            var telegram = new Telegram
            {
                Name = Name,
                ComId = ComId,
                DataSetId = DataSetId,
                ComParameterId = ComParameterId,
                Type = Direction == Directions.Sink ? PortType.Source : PortType.Sink
            };
            // Only one of the two parameter objects is created, and SelectedTelegram later reads
            // this back to tell the kind.
            if (Parameter == Parameters.MD_Parameter)
                telegram.MDParameter = new MDParameter();
            else
                telegram.PDParameter = new PDParameter();
            // A sink telegram gets one Source with Id 1, and a source telegram gets one
            // Destination with Id 1.
            if (Direction == Directions.Sink)
                telegram.Sources = new[] { new Source { Id = 1 } };
            else
                telegram.Destinations = new[] { new Destination { Id = 1 } };
            return telegram;
        }

        private void OnAddCommand(object obj)
        {
            // Passing null means every existing telegram counts in the duplicate Com-ID test.
            if (!CheckInput(null))
                return;
            var appProperties = ServiceLocator.Instance.Resolve<AppProperties>();
            // The telegram limit counts the telegrams of this bus interface only.
            if (BusInterfaceContainer.Telegrams.Count >= appProperties.MaxCountTelegrams)
            {
                Inform(ResultCondition.Error, "Can't add telegram. Reached maximum number of telegrams", true);
                return;
            }
            var telegram = new TelegramContainer(BuildTelegram());
            BusInterfaceContainer.AddTelegram(telegram);
            // The mapping is added to the device's LBus2Config and is keyed only by the new
            // Com-ID.
            DeviceContainer.LBus2Config.AddIoMapping(new IoMappingContainer(new IoMapping { ComID = telegram.ComId }));
            DeviceContainer.ResetSafetyChecksum();
            BusInterfaceContainer.ApplyChanges();
            // Without a MenuEntry, no navigation entry is created.
            if (MenuEntry != null)
                TdbNavigationViewModel.AddTelegramEntry(DeviceContainer, MenuEntry, BusInterfaceContainer, telegram);
            Inform(ResultCondition.Success, string.Format("Telegram with Com-ID {0} added", telegram.ComId), true);
        }

        /// <summary>
        /// Name, Com-ID, data set and com parameter change in place; the mapping follows a new
        /// Com-ID. Parameter kind and direction are set when the telegram is added.
        /// </summary>
        private void OnUpdateCommand(object obj)
        {
            var telegram = SelectedTelegram;
            // The selection is read once, so the whole update works on the same telegram object.
            if (telegram == null || !CheckInput(telegram))
                return;
            // Mappings are rewritten before the telegram's Com-ID changes, because they are found
            // by the old value. For example, changing 5 to 7 moves every mapping with Com-ID 5 to
            // 7.
            if (telegram.ComId != ComId)
            {
                foreach (var iom in DeviceContainer.LBus2Config.IoMappings.Where(m => m.ComId == telegram.ComId))
                    iom.ComId = ComId;
                foreach (var siom in DeviceContainer.LBus2Config.SafeIoMappings.Where(m => m.ComId == telegram.ComId))
                    siom.ComId = ComId;
            }
            telegram.Name = Name;
            telegram.ComId = ComId;
            telegram.DataSetId = DataSetId;
            telegram.ComParameterId = ComParameterId;
            // The telegram is applied before its bus interface. The device's safety checksum is
            // reset after every change to the telegrams.
            telegram.ApplyChanges();
            DeviceContainer.ResetSafetyChecksum();
            BusInterfaceContainer.ApplyChanges();
            RefreshMenuEntry(telegram);
            Inform(ResultCondition.Success, string.Format("Telegram with Com-ID {0} updated", telegram.ComId), true);
        }

        private void OnDeleteCommand(object obj)
        {
            var telegram = SelectedTelegram;
            if (telegram == null)
                return;
            // ToList copies the matches first, so removing mappings does not change the collection
            // being enumerated.
            foreach (var iom in DeviceContainer.LBus2Config.IoMappings.Where(m => m.ComId == telegram.ComId).ToList())
                DeviceContainer.LBus2Config.RemoveIoMapping(iom);
            foreach (var siom in DeviceContainer.LBus2Config.SafeIoMappings.Where(m => m.ComId == telegram.ComId).ToList())
                DeviceContainer.LBus2Config.RemoveSafeIoMapping(siom);
            BusInterfaceContainer.RemoveTelegram(telegram);
            BusInterfaceContainer.ApplyChanges();
            DeviceContainer.ResetSafetyChecksum();
            // The navigation child whose TelegramParameterViewModel holds this telegram is removed
            // along with it.
            var entry = MenuEntry?.Children.FirstOrDefault(m => (m.ViewModel as TelegramParameterViewModel)?.TelegramContainer == telegram);
            if (entry != null)
                MenuEntry.Remove(entry);
            // Dropping the selection disables Update and Delete.
            SelectedTelegram = null;
            Inform(ResultCondition.Success, "Telegram deleted", true);
        }

        private void RefreshMenuEntry(TelegramContainer telegram)
        {
            var entry = MenuEntry?.Children.FirstOrDefault(m => (m.ViewModel as TelegramParameterViewModel)?.TelegramContainer == telegram);
            if (entry == null)
                return;
            // The header is read again from the entry view model's MenuEntryName.
            entry.Header = entry.ViewModel.MenuEntryName;
            // The mapping editor below shows the elements of the telegram's (maybe changed) data set.
            var dataSet = DeviceContainer.DataSets.FirstOrDefault(ds => ds.Id == telegram.DataSetId);
            // The IoMapping and SafeIoMapping editors below the entry are given the data set
            // matching the telegram's DataSetId; CheckInput has made sure that it exists.
            foreach (var child in entry.Children)
            {
                if (child.ViewModel is IoMappingViewModel)
                    ((IoMappingViewModel)child.ViewModel).DataSetContainer = dataSet;
                else if (child.ViewModel is SafeIoMappingViewModel)
                    ((SafeIoMappingViewModel)child.ViewModel).DataSetContainer = dataSet;
            }
        }
    }
}
