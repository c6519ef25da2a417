/*
 * Backs the editor for a device's Com-Parameters (Id, QoS, TTL, retries) and the list it selects
 * from. Selecting an entry copies its values into a separate edit container, and the bound
 * properties write only to that copy; Add and Update build a new ComParameter from it before the
 * DeviceContainer is touched. Validation runs through the IDataErrorInfo indexer, which sets the
 * four validity flags that both the command predicates and the handlers read. Add, Update and
 * Delete reset the safety checksum before changing the list and call ApplyComParameters
 * afterwards, and Update and Delete also rewrite or remove telegrams that reference the Id. A
 * design-time class supplies plain properties for the designer.
 */
using System.Linq;
using System.Windows;
using System.Reflection;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows.Input;
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.Infrastructure.Logging;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Container;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
    /// <summary>
    /// Edits one Com-Parameter at a time; the validity flags and ErrorCounter gate the Add and
    /// Update commands, and Ids 1 and 2 are treated as not editable.
    /// </summary>
    public class ComParameterViewModel : TdbBaseViewModel, IComParameterViewModel, IDataErrorInfo
    {
        // ----- Members
        private bool _isEditDisabled;
        /// <summary>
        /// Must be set before any command runs or is queried, because the predicates and handlers
        /// dereference it without a null check.
        /// </summary>
        private DeviceContainer _deviceContainer;

        /// <summary>
        /// Working copy bound to the editor. setEditComParameter copies values into it instead of
        /// swapping it, so it is never one of the list's containers.
        /// </summary>
        private ComParameterContainer _editComParameter;
        private ComParameterContainer _selectedComParameter;

        /// <summary>
        /// Stay false until Validate has run for the matching property name, so Add and Update
        /// remain disabled until each of the four properties has been queried through the indexer.
        /// </summary>
        private bool IsIdValid;
        private bool IsTtlValid;
        private bool IsQosValid;
        private bool IsRetriesValid;

        private readonly static ILogger log =
            LoggerProvider.LoggerFor(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// setEditComParameter must run first: _selectedComParameter is already null, so the
        /// SelectedComParameter assignment is a no-op and would not create the edit copy.
        /// </summary>
        public ComParameterViewModel()
        {
            AddCommand = new RelayCommand(OnAddCommand, OnCanAddOrUpdate);
            UpdateCommand = new RelayCommand(OnUpdateCommand, OnCanUpdate);
            ClearCommand = new RelayCommand(OnClearCommand);
            DeleteCommand = new RelayCommand(OnDeleteCommand);

            setEditComParameter(null);
            SelectedComParameter = null;
        }

        /// <summary>
        /// Ids 1 and 2 fail HasSelectedItem, so selecting one of them still shows the "New" header.
        /// </summary>
        public string HeaderIdent
        {
            get
            {
                if (HasSelectedItem) return "Selected Com-Parameter";
                return "New Com-Parameter";
            }
        }

        /// <summary>
        /// Writes only to the edit copy. The modified flags are announced only on a real change,
        /// but IsEditDisabled is recomputed and "Id" raised on every set, e.g. setting 2 disables
        /// editing and setting 3 enables it again.
        /// </summary>
        public uint Id
        {
            get { return EditComParameter.Id; }
            set
            {
                if (value != EditComParameter.Id)
                {
                    EditComParameter.Id = value;
                    AnnounceModification();
                }
                IsEditDisabled = (value <= 2 ? true : false);
                OnPropertyChanged("Id");
            }
        }

        /// <summary>
        /// Same pattern as Id; no range is enforced here, since the 0 to 7 check lives in Validate.
        /// </summary>
        public uint QOS
        {
            get { return EditComParameter.QualityOfService; }
            set
            {
                if (value != EditComParameter.QualityOfService)
                {
                    EditComParameter.QualityOfService = value;
                    AnnounceModification();
                }
                OnPropertyChanged("QOS");
            }
        }

        /// <summary>
        /// Range is checked in Validate, not in the setter.
        /// </summary>
        public uint TTL
        {
            get { return EditComParameter.TimeToLive; }
            set
            {
                if (value != EditComParameter.TimeToLive)
                {
                    EditComParameter.TimeToLive = value;
                    AnnounceModification();
                }
                OnPropertyChanged("TTL");
            }
        }

        /// <summary>
        /// Range is checked in Validate, not in the setter.
        /// </summary>
        public uint Retries
        {
            get { return EditComParameter.Retries; }
            set
            {
                if (value != EditComParameter.Retries)
                {
                    EditComParameter.Retries = value;
                    AnnounceModification();
                }
                OnPropertyChanged("Retries");
            }
        }

        public bool IsEditDisabled
        {
            get { return _isEditDisabled; }
            set
            {
                if (value != _isEditDisabled)
                {
                    _isEditDisabled = value;

                    OnPropertyChanged("IsEditDisabled");
                }
            }
        }

        /// <summary>
        /// Uses the modified colour while the edit copy is dirty, otherwise white.
        /// </summary>
        public Brush IsModifiedBrush
        {
            get
            {
                if (EditComParameter.IsDirty)
                    return TrdpColors.GetBrush(TrdpColorKey.IsModified, false);

                return Brushes.White;

            }
        }

        public override string MenuEntryName
        {
            get { return "Com-Parameter"; }
        }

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

        /// <summary>
        /// Assigned only by setEditComParameter; whenever a non-null copy is assigned, the edit
        /// lock is derived from its Id.
        /// </summary>
        private ComParameterContainer EditComParameter
        {
            get { return _editComParameter; }
            set
            {
                if (value != _editComParameter)
                {
                    _editComParameter = value;
                    if (_editComParameter != null)
                    {
                        IsEditDisabled = (_editComParameter.Id <= 2 ? true : false);
                    }
                }
            }
        }
        /// <summary>
        /// Reloads the edit copy from the new selection; assigning the same instance does nothing,
        /// so no reload and no notifications happen.
        /// </summary>
        public ComParameterContainer SelectedComParameter
        {
            get { return _selectedComParameter; }
            set
            {
                if (value != _selectedComParameter)
                {
                    _selectedComParameter = value;

                    setEditComParameter(_selectedComParameter);

                    OnPropertyChanged("SelectedComParameter");
                    OnPropertyChanged("HasSelectedItem");
                    OnPropertyChanged("HeaderIdent");
                }
            }
        }

        /// <summary>
        /// Requires an Id above 2, so Update and Delete silently do nothing for entries with Id 1
        /// or 2.
        /// </summary>
        public bool HasSelectedItem
        {
            get { return SelectedComParameter != null && SelectedComParameter.Id > 2; }
        }

        public bool IsEditModified
        {
            get
            {
                return EditComParameter.IsDirty;
            }
        }

        /// <summary>
        /// True only when an editable entry is selected and the edit copy has unsaved changes.
        /// </summary>
        public bool IsUpdateEnabled
        {
            get
            {
                return (HasSelectedItem && IsEditModified);
            }
        }

        public ICommand AddCommand { get; set; }
        public ICommand UpdateCommand { get; set; }
        public ICommand ClearCommand { get; set; }
        public ICommand DeleteCommand { get; set; }

        /// <summary>
        /// Re-raises CanExecuteChanged on both commands so their buttons re-evaluate the
        /// ErrorCounter == 0 condition.
        /// </summary>
        protected override void OnErrorCounterUpdate(int value)
        {
            base.OnErrorCounterUpdate(value);

            ((RelayCommand)AddCommand).RaiseCanExecuteChanged(null);
            ((RelayCommand)UpdateCommand).RaiseCanExecuteChanged(null);
        }

        private bool OnCanAddOrUpdate(object arg)
        {
            var ap = (ServiceLocator.Instance.Resolve<AppProperties>());
            // Add needs all four fields valid, no errors, and room below MaxCountComParameters.
            // Update uses OnCanUpdate, which skips the count limit since an update adds no entry.
            return (IsIdValid && IsTtlValid && IsQosValid && IsRetriesValid && DeviceContainer.ComParameters.Count < ap.MaxCountComParameters && ErrorCounter == 0);
        }

        /// <summary>
        /// Does not check HasSelectedItem; OnUpdateCommand does that itself and returns without a
        /// message when it fails.
        /// </summary>
        private bool OnCanUpdate(object arg)
        {
            return (IsIdValid && IsTtlValid && IsQosValid && IsRetriesValid && ErrorCounter == 0);
        }

        /// <summary>
        /// Repeats the predicate's checks so a failure gets a message; the checks run in a fixed
        /// order and only the first failing one is reported.
        /// </summary>
        protected void OnAddCommand(object sender)
        {
            var msg = "Can't add Com-Parameter because it's not valid.";
            if (!(IsIdValid))
            {
                Inform(ResultCondition.Error, string.Format("{0} Id have to be greater than 0", msg), true);
                return;
            }
            if (!(IsTtlValid))
            {
                Inform(ResultCondition.Error, string.Format("{0} TTL have to be between 0 and 256", msg), true);
                return;
            }
            if (!(IsQosValid))
            {
                Inform(ResultCondition.Error, string.Format("{0} Qos have to be between 0 and 7", msg), true);
                return;
            }
            if (!(IsRetriesValid))
            {
                Inform(ResultCondition.Error, string.Format("{0} Retries have to be between 0 and 5", msg), true);
                return;
            }
            
            var ap = (ServiceLocator.Instance.Resolve<AppProperties>());
            if (DeviceContainer.ComParameters.Count >= ap.MaxCountComParameters)
            {
                Inform(ResultCondition.Error, "Can't add Com-Parameter. Reached maximum number of Com-Parameters ", true);
                return;
            }

            ComParameter comParam = new ComParameter();
            // An Id of 0 is stored as 1.
            comParam.Id = Id > 0 ? Id : 1;
            comParam.TimeToLive = TTL;
            comParam.QualityOfService = QOS;
            comParam.Retries = Retries;

            // The duplicate-Id check happens inside AddComParameter; ApplyComParameters runs
            // afterwards even when that check rejected the entry.
            AddComParameter(comParam);
            DeviceContainer.ApplyComParameters();
        }

        protected void OnUpdateCommand(object sender)
        {
            var msg = "Can't update Com-Parameter because it's not valid";
            if (!(IsIdValid))
            {
                Inform(ResultCondition.Error, string.Format("{0} Id have to be greater than 0", msg), true);
                return;
            }
            if (!(IsTtlValid))
            {
                Inform(ResultCondition.Error, string.Format("{0} TTL have to be between 0 and 256", msg), true);
                return;
            }
            if (!(IsQosValid))
            {
                Inform(ResultCondition.Error, string.Format("{0} Qos have to be between 0 and 7", msg), true);
                return;
            }
            if (!(IsRetriesValid))
            {
                Inform(ResultCondition.Error, string.Format("{0} Retries have to be between 0 and 5", msg), true);
                return;
            }


            // The Update handler has no else branch, so with no editable selection nothing happens
            // and no message is shown.
            if (HasSelectedItem)
            {
                ComParameter updateCP = new ComParameter();
                updateCP.Id = Id;
                updateCP.QualityOfService = QOS;
                updateCP.TimeToLive = TTL;
                updateCP.Retries = Retries;

                // The selected entry itself is excluded from the duplicate check. Example: with 5
                // selected, changing it to 7 while 7 exists fails, but keeping Id 5 finds the
                // selected entry and passes.
                var comParamByUpdateCP = DeviceContainer.ComParameters.FirstOrDefault<ComParameterContainer>((cp) => { return cp.Id == updateCP.Id; });
                if (comParamByUpdateCP != null && comParamByUpdateCP != SelectedComParameter)
                {
                    Inform(ResultCondition.Error, string.Format("Com-Parameter with Id {0} already exists", comParamByUpdateCP.Id), true);
                    return;
                }
                // All bus interfaces are scanned. Linked telegrams are moved to the new
                // Id before the entry is replaced, so the references follow the change.
                var telegramsByCP = DeviceContainer.BusInterfaces.SelectMany((b) => b.Telegrams).Where((t) => { return t.ComParameterId == SelectedComParameter.Id; })
                                                                              .ToList<TelegramContainer>();
                if (telegramsByCP != null && telegramsByCP.Count > 0)
                {
                    foreach (var t in telegramsByCP) t.ComParameterId = updateCP.Id;
                }

                // The checksum is reset before the list changes, the same order Add and Delete
                // follow.
                DeviceContainer.ResetSafetyChecksum();

                ComParameterContainer updateContainer = new ComParameterContainer(updateCP);
                    
                // The entry is replaced by a new container instead of being changed in place.
                // Assigning it as the selection reloads the edit copy from it and clears the
                // pending changes.
                DeviceContainer.UpdateComParameter(SelectedComParameter, updateContainer);
                SelectedComParameter = updateContainer;
                DeviceContainer.ApplyComParameters();

                // Guards the message against a null selection after the reassignment.
                var possibleId = SelectedComParameter != null ? SelectedComParameter.Id : (uint)0;
                Inform(ResultCondition.Success, string.Format("Update of Com-Parameter with Id {0} was successful", possibleId), true);
            }
        }
        /// <summary>
        /// The explicit reset is still needed when nothing was selected, because the null
        /// assignment then changes nothing and would not reload the edit copy.
        /// </summary>
        protected void OnClearCommand(object sender)
        {
            Inform_Cleanup();
            RefreshInfoList();
            SelectedComParameter = null;
            setEditComParameter(null);
        }


        /// <summary>
        /// Only entries with Id above 2 can be deleted; other selections fall through and nothing
        /// happens.
        /// </summary>
        protected void OnDeleteCommand(object sender)
        {
            if (HasSelectedItem)
            {
                TelegramContainer telegram = null;
                // Stops at the first referencing telegram found across the interfaces and asks
                // once. With No the whole delete is cancelled. With Yes every telegram that
                // references the same Id is removed from all interfaces.
                foreach (var i in DeviceContainer.BusInterfaces)
                {
                    telegram = i.Telegrams.FirstOrDefault((tc2) => { return tc2.ComParameterId == SelectedComParameter.Id; });
                    if (telegram != null)
                    {
                        var result = MessageBox.Show(string.Format("The Com-Parameter with Id {0} is referenced in Telegram \"{1}\". If you delete this Com-Parameter the Telegram and all of its children will be deleted too. Continue?", SelectedComParameter.Id, telegram.Name), "Deletion of Com-Parameter", MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                        if (result == MessageBoxResult.Yes)
                        {
                            foreach (var bi in DeviceContainer.BusInterfaces)
                            {
                                var refs = bi.Telegrams.Where((tc2) => { return tc2.ComParameterId == SelectedComParameter.Id; }).ToList();
                                if (refs.Count > 0)
                                {
                                    foreach (var t in refs) bi.RemoveTelegram(t);
                                    bi.ApplyChanges();
                                }
                            }
                        }
                        else
                        {
                            return;
                        }
                        break;
                    }
                }
                // Reached both when no telegram references the Id and after the referencing
                // telegrams were removed.
                DeviceContainer.ResetSafetyChecksum();
                DeviceContainer.RemoveComParameter(SelectedComParameter);
                // Clearing the selection resets the edit copy to the default entry with Id 3.
                SelectedComParameter = null;
                DeviceContainer.ApplyComParameters();
                Inform_Cleanup();
                RefreshInfoList();
            }
        }

        /// <summary>
        /// Adds the entry only if no existing one has the same Id; otherwise it reports an error
        /// and leaves the list unchanged. On success the new entry becomes the selection, which
        /// reloads the edit copy from it.
        /// </summary>
        public void AddComParameter(ComParameter comParam)
        {
            if (DeviceContainer.ComParameters.FirstOrDefault<ComParameterContainer>((cp) => { return cp.Id == comParam.Id; }) == null)
            {
                DeviceContainer.ResetSafetyChecksum();

                ComParameterContainer newContainer = new ComParameterContainer(comParam);
                DeviceContainer.AddComParameter(newContainer);
                SelectedComParameter = newContainer;

                Inform(ResultCondition.Success, string.Format("Com-Parameter with Id {0} added successfully", comParam.Id), true);
            }
            else
            {
                Inform(ResultCondition.Error, string.Format("Com-Parameter with Id {0} already exists", comParam.Id), true);
            }
        }

        /// <summary>
        /// Copies the source's values into the edit copy through the public setters, so each one
        /// raises its change notifications; a null source means a fresh default entry.
        /// </summary>
        private void setEditComParameter(ComParameterContainer comParam)
        {
            // Creates the working copy on first use only; later calls reuse the same instance.
            if (EditComParameter == null) EditComParameter = new ComParameterContainer(new ComParameter());
            if (comParam == null)
            {
                comParam = new ComParameterContainer(new ComParameter());
                // 3 is the lowest Id for which editing stays enabled and HasSelectedItem can be
                // true.
                comParam.Id = 3;
            }

            Id = comParam.Id;
            QOS = comParam.QualityOfService;
            TTL = comParam.TimeToLive;
            Retries = comParam.Retries;

            // ApplyChanges is called on the edit copy after the copy, and the derived flags are
            // announced again so the brush and Update state reflect the result.
            EditComParameter.ApplyChanges();
            AnnounceModification();
        }
        
        /// <summary>
        /// Raises the three properties that depend on the edit copy's dirty state.
        /// </summary>
        private void AnnounceModification()
        {
            OnPropertyChanged("IsEditModified");
            OnPropertyChanged("IsUpdateEnabled");
            OnPropertyChanged("IsModifiedBrush");
        }
        //
        //  IDataErrorInfo
        //
        public string Error { get { return string.Empty; } }
        /// <summary>
        /// Each query re-runs Validate for that name and updates its validity flag as a side
        /// effect.
        /// </summary>
        public string this[string columnName] { get { return Validate(columnName); } }

        /// <summary>
        /// Returns an empty string when the value is valid; unknown property names return empty and
        /// leave every flag unchanged.
        /// </summary>
        string Validate(string propertyname)
        {
            string result = string.Empty;

            switch (propertyname)
            {
                case "Id":
                    // The flag is set to valid first so that a corrected value clears an earlier
                    // failure.
                    IsIdValid = true;
                    if (Id == 0)
                    {
                        result = "Id have to be greater than 0";
                        IsIdValid = false;
                    }
                    break;
                case "TTL":
                    IsTtlValid = true;
                    if (TTL > 255 || TTL < 0)
                    {
                        result = "TTL have to be between 0 and 256";
                        IsTtlValid = false;
                    }
                    break;
                case "QOS":
                    IsQosValid = true;
                    if (QOS > 7 || QOS < 0)
                    {
                        result = "QOS have to be between 0 and 7";
                        IsQosValid = false;
                    }
                    break;
                case "Retries":
                    IsRetriesValid = true;
                    if (Retries > 5 || Retries < 0)
                    {
                        result = "Retries have to be between 0 and 5";
                        IsRetriesValid = false;
                    }
                    break;
            }
            return result;
        }
    }

    /// <summary>
    /// Plain backing fields with change notification for the designer; it has no validation,
    /// commands or device access.
    /// </summary>
    public class DesignTimeComParameterViewModel : DesignTimeTabViewModel, IComParameterViewModel
    {
        private uint _id;
        private uint _qos;
        private uint _ttl;
        private uint _retries;
        private string _headerIdent;

        public DesignTimeComParameterViewModel()
            : base()
        {
        }

        public uint Id
        {
            get { return _id; }
            set
            {
                if (value != _id)
                {
                    _id = value;
                    OnPropertyChanged("Id");
                }
            }
        }
        public uint QOS
        {
            get { return _qos; }
            set
            {
                if (value != _qos)
                {
                    _qos = value;
                    OnPropertyChanged("QOS");
                }
            }
        }
        public uint TTL
        {
            get { return _ttl; }
            set
            {
                if (value != _ttl)
                {
                    _ttl = value;
                    OnPropertyChanged("TTL");
                }
            }
        }
        public uint Retries
        {
            get { return _retries; }
            set
            {
                if (value != _retries)
                {
                    _retries = value;
                    OnPropertyChanged("Retries");
                }
            }
        }

        public string HeaderIdent
        {
            get { return _headerIdent; }
            set
            {
                if (value != _headerIdent)
                {
                    _headerIdent = value;
                    OnPropertyChanged("HeaderIdent");
                }
            }
        }
    }
}
