/*
 * Edits the telegram list of one bus interface. The selected telegram's values are copied into
 * plain fields that the form binds to. Add or Update writes them back through FillTelegram after
 * CheckInput succeeds. Each field change sets IsDirty through Modified, and setEditTelegram loads
 * a telegram or defaults and clears the flag. Add, Update and Delete reset the device's safety
 * checksum, change BusInterfaceContainer and call ApplyBusInterfaces, so DeviceContainer and
 * BusInterfaceContainer must be set before those commands run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Content
{
    /// <summary>
    /// The ViewModel of the telegram list of one bus interface: add, update, clear and delete
    /// telegrams. A Sink telegram holds a source, a Source telegram a destination; each telegram
    /// carries either MD or PD parameters.
    /// </summary>
    public class TelegramsViewModel : TdbSil2BaseViewModel, ITelegramsViewModel, IDataErrorInfo
    {
        /// <summary>
        /// Edit buffer: the fields below hold the form's values, separate from the selected
        /// telegram until Add or Update.
        /// </summary>
        private TelegramContainer _selectedTelegram;
        private string _name;
        private uint _comId;
        private uint _comParameterId;
        private uint _dataSetId;
        private Parameters _parameter;
        private Directions _direction;
        private bool _isDirty;

        public TelegramsViewModel()
        {
            // Add needs no validation errors. Update also needs a selected telegram.
            AddCommand = new RelayCommand(OnAddCommand, o => ErrorCounter == 0);
            UpdateCommand = new RelayCommand(OnUpdateCommand, o => ErrorCounter == 0 && HasSelectedItem);
            ClearCommand = new RelayCommand(OnClearCommand);
            DeleteCommand = new RelayCommand(OnDeleteCommand);
            // Goes through the setter, so the form starts with the defaults from setEditTelegram.
            SelectedTelegram = null;
        }

        #region Properties

        public ICommand AddCommand { get; set; }
        public ICommand UpdateCommand { get; set; }
        public ICommand ClearCommand { get; set; }
        public ICommand DeleteCommand { get; set; }

        public DeviceContainer DeviceContainer { get; set; }

        public BusInterfaceContainer BusInterfaceContainer { get; set; }

        public BusInterfaceContainer SelectedBusInterface { get; set; }

        public override string MenuEntryName
        {
            // The bus interface's NetworkId is shown in the menu entry, for example "Telegrams
            // [2]".
            get { return BusInterfaceContainer == null ? "Telegrams" : string.Format("Telegrams [{0}]", BusInterfaceContainer.NetworkId); }
        }

        /// <summary>
        /// Only MD and PD can be chosen. A new list is built on every read.
        /// </summary>
        public List<Parameters> ParameterList { get { return new List<Parameters> { Parameters.MD_Parameter, Parameters.PD_Parameter }; } }

        public List<Directions> DirectionList { get { return Enum.GetValues(typeof(Directions)).Cast<Directions>().ToList(); } }

        public TelegramContainer SelectedTelegram
        {
            get { return _selectedTelegram; }
            set
            {
                _selectedTelegram = value;
                setEditTelegram(value);
                OnPropertyChanged("SelectedTelegram");
                OnPropertyChanged("HasSelectedItem");
                OnPropertyChanged("HeaderIdent");
            }
        }

        public bool HasSelectedItem
        {
            get { return SelectedTelegram != null; }
        }

        public string HeaderIdent
        {
            get { return HasSelectedItem ? "Selected Telegram" : "New Telegram"; }
        }

        public bool IsDirty
        {
            get { return _isDirty; }
            set
            {
                if (value != _isDirty)
                {
                    _isDirty = value;
                    OnPropertyChanged("IsDirty");
                }
            }
        }

        public string Name
        {
            get { return _name; }
            set { if (value != _name) { _name = value; Modified("Name"); } }
        }

        public uint ComId
        {
            get { return _comId; }
            set { if (value != _comId) { _comId = value; Modified("ComId"); } }
        }

        public uint ComParameterId
        {
            get { return _comParameterId; }
            set { if (value != _comParameterId) { _comParameterId = value; Modified("ComParameterId"); } }
        }

        public uint DataSetId
        {
            get { return _dataSetId; }
            set { if (value != _dataSetId) { _dataSetId = value; Modified("DataSetId"); } }
        }

        /// <summary>
        /// ParameterString depends on Parameter, so its change is announced as well.
        /// </summary>
        public Parameters Parameter
        {
            get { return _parameter; }
            set
            {
                if (value != _parameter)
                {
                    _parameter = value;
                    OnPropertyChanged("ParameterString");
                    Modified("Parameter");
                }
            }
        }

        public string ParameterString
        {
            get { return Parameter == Parameters.MD_Parameter ? "Message Data" : "Process Data"; }
        }

        public Directions Direction
        {
            get { return _direction; }
            set { if (value != _direction) { _direction = value; Modified("Direction"); } }
        }

        #endregion

        #region Commands

        protected override void OnErrorCounterUpdate(int value)
        {
            base.OnErrorCounterUpdate(value);
            ((RelayCommand)AddCommand).RaiseCanExecuteChanged(null);
            ((RelayCommand)UpdateCommand).RaiseCanExecuteChanged(null);
        }

        /// <summary>
        /// With null passed, no telegram is excluded from the Com-ID uniqueness check.
        /// </summary>
        protected void OnAddCommand(object sender)
        {
            if (!CheckInput(null))
                return;

            var telegram = new Telegram();
            FillTelegram(telegram, null);

            // Telegram changes affect the safety checksum.
            DeviceContainer.ResetSafetyChecksum();
            BusInterfaceContainer.AddTelegram(new TelegramContainer(telegram));
            DeviceContainer.ApplyBusInterfaces();
            Inform(ResultCondition.Success, string.Format("Telegram with Com-ID {0} added", telegram.ComId), true);
        }

        protected void OnUpdateCommand(object sender)
        {
            // Passing the selected telegram excludes it from the uniqueness check, so keeping its
            // Com-ID passes.
            if (!HasSelectedItem || !CheckInput(SelectedTelegram))
                return;

            // Sources, destinations and parameters of the telegram stay unless the direction or
            // the parameter kind changes.
            SelectedTelegram.ApplyChanges();
            // FillTelegram writes into the selected telegram's own entity. The result is wrapped
            // in a new container for UpdateTelegram.
            var telegram = SelectedTelegram.Entity;
            FillTelegram(telegram, SelectedTelegram);

            DeviceContainer.ResetSafetyChecksum();
            BusInterfaceContainer.UpdateTelegram(SelectedTelegram, new TelegramContainer(telegram));
            DeviceContainer.ApplyBusInterfaces();
            Inform(ResultCondition.Success, string.Format("Telegram with Com-ID {0} updated", telegram.ComId), true);
        }

        protected void OnClearCommand(object sender)
        {
            Inform_Cleanup();
            RefreshInfoList();
            SelectedTelegram = null;
        }

        protected void OnDeleteCommand(object sender)
        {
            if (!HasSelectedItem)
                return;

            // Deletes without confirmation and clears the selection afterwards.
            DeviceContainer.ResetSafetyChecksum();
            BusInterfaceContainer.RemoveTelegram(SelectedTelegram);
            DeviceContainer.ApplyBusInterfaces();
            SelectedTelegram = null;
        }

        #endregion

        #region private Methods

        /// <summary>
        /// The Com-ID must be unique on the bus interface, and dataset and com parameter must
        /// exist.
        /// </summary>
        private bool CheckInput(TelegramContainer current)
        {
            // Checks run in order and only the first failure is reported. For example, a duplicate
            // Com-ID is reported even when the dataset is also missing.
            string msg = null;
            if (BusInterfaceContainer.Telegrams.Any(t => t != current && t.ComId == ComId))
                msg = string.Format("Telegram with Com-ID {0} already exists", ComId);
            else if (!DeviceContainer.DataSets.Any(ds => ds.Id == DataSetId))
                msg = string.Format("DataSet with Id {0} does not exist", DataSetId);
            else if (!DeviceContainer.ComParameters.Any(cp => cp.Id == ComParameterId))
                msg = string.Format("Com-Parameter with Id {0} does not exist", ComParameterId);

            if (msg == null)
                return true;
            Inform(ResultCondition.Error, msg, true);
            return false;
        }

        private void FillTelegram(Telegram telegram, TelegramContainer old)
        {
            telegram.Name = Name;
            telegram.ComId = ComId;
            telegram.DataSetId = DataSetId;
            telegram.ComParameterId = ComParameterId;

            // Parameter objects are recreated only on Add or when the kind changes. The chosen
            // kind gets a new default object and the other kind is set to null.
            if (old == null || old.Parameter != Parameter)
            {
                telegram.MDParameter = Parameter == Parameters.MD_Parameter ? new MDParameter() : null;
                telegram.PDParameter = Parameter == Parameters.PD_Parameter ? new PDParameter() : null;
            }

            // The XML type "source" reads back as Sink (see TelegramContainer).
            telegram.Type = Direction == Directions.Sink ? PortType.Source : PortType.Sink;
            // When the direction changes, a Sink gets one Source with Id 1 and a Source gets one
            // Destination with Id 1. Otherwise the existing ones are kept.
            if (old == null || old.Direction != Direction)
            {
                telegram.Sources = Direction == Directions.Sink ? new[] { new Source { Id = 1 } } : null;
                telegram.Destinations = Direction == Directions.Source ? new[] { new Destination { Id = 1 } } : null;
            }
        }

        /// <summary>
        /// Defaults for a new telegram: empty name, Com-ID 0, DataSetId 0, ComParameterId 1, PD
        /// parameters, Source direction. An empty name and Com-ID 0 both return validation messages
        /// from the indexer.
        /// </summary>
        private void setEditTelegram(TelegramContainer telegram)
        {
            Name = telegram == null ? string.Empty : telegram.Name;
            ComId = telegram == null ? 0 : telegram.ComId;
            DataSetId = telegram == null ? 0 : telegram.DataSetId;
            ComParameterId = telegram == null ? 1 : telegram.ComParameterId;
            Parameter = telegram == null ? Parameters.PD_Parameter : telegram.Parameter;
            Direction = telegram == null ? Directions.Source : telegram.Direction;
            // Reset last, because each setter above sets IsDirty through Modified whenever its
            // value changes.
            IsDirty = false;
        }

        private void Modified(string propertyName)
        {
            OnPropertyChanged(propertyName);
            IsDirty = true;
        }

        public string Error
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Only Name and ComId are validated here. The existence of the dataset and the com
        /// parameter is checked by CheckInput when a command runs.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Name":
                        return string.IsNullOrEmpty(Name) ? "Name is required" : string.Empty;
                    case "ComId":
                        return ComId == 0 ? "Com-ID has to be greater 0" : string.Empty;
                }
                return string.Empty;
            }
        }

        #endregion
    }
}
