/*
 * Edits one communication-parameter set of the device in DeviceContainer and validates it for a
 * WPF form. The form binds to Id, QOS, TTL and Retries, which read and write a private working
 * copy, EditComParameter. Selecting an entry copies its values into that copy, so the selected
 * container is never edited in place. The IDataErrorInfo indexer checks each field and records the
 * result in four flags; these flags and ErrorCounter gate the Add and Update commands. Add, Update
 * and Delete write to DeviceContainer, keep telegram references in step with Id changes, and end
 * with ApplyComParameters. Sets with Id 2 or less are never treated as selected, and editing them
 * is disabled.
 */
namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Content
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using Milatix.LionFramework.Data.Trdp;
    using Milatix.LionFramework.Infrastructure;
    using Milatix.LionFramework.Infrastructure.Logging;
    using Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container;

    /// <summary>
    /// TrdpComParameter view model
    /// </summary>
    public class ComParameterViewModel : TdbSil2BaseViewModel, IComParameterViewModel, IDataErrorInfo
    {
        private static readonly ILogger log = LoggerProvider.LoggerFor(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private bool _isEditDisabled = false;
        private DeviceContainer _deviceContainer = null;
        private ComParameterContainer _editComParameter = null;
        private ComParameterContainer _selectedComParameter = null;
        /// <summary>
        /// Each flag starts false and only Validate sets it. Both can-execute checks therefore stay
        /// false until the indexer has been asked about all four of Id, TTL, QOS and Retries.
        /// </summary>
        private bool IsIdValid = false;
        private bool IsTtlValid = false;
        private bool IsQosValid = false;
        private bool IsRetriesValid = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="ComParameterViewModel"/> class.
        /// </summary>
        public ComParameterViewModel()
            : base()
        {
            // Add and Update each have a can-execute check, and OnErrorCounterUpdate raises its
            // re-evaluation for both.
            this.AddCommand = new RelayCommand(this.OnAddCommand, this.OnCanAddOrUpdate);
            this.UpdateCommand = new RelayCommand(this.OnUpdateCommand, this.OnCanUpdate);
            this.ClearCommand = new RelayCommand(this.OnClearCommand);
            this.DeleteCommand = new RelayCommand(this.OnDeleteCommand);
            // setEditComParameter runs first: it creates the working copy and fills it with the
            // defaults (Id 3). Setting SelectedComParameter to null afterwards does nothing,
            // because the field is already null and the setter only acts on a change.
            this.setEditComParameter(null);
            this.SelectedComParameter = null;
        }

        public String HeaderIdent
        {
            get
            {
                // The header reads "Selected Com-Parameter" only when HasSelectedItem holds, so
                // selecting a set with Id 1 still shows "New Com-Parameter". The
                // SelectedComParameter setter raises the change for this property.
                return this.HasSelectedItem ? "Selected Com-Parameter" : "New Com-Parameter";
            }
        }
        /// <summary>
        /// Gets or sets the TrdpComParameter Id
        /// </summary>
        public uint Id
        {
            get
            {
                return this.EditComParameter.Id;
            }

            set
            {
                // The working copy is written, and the modified state announced, only on a real
                // change. The lock state and the Id change event below are raised even when the
                // value is the same.
                if (value != this.EditComParameter.Id)
                {
                    this.EditComParameter.Id = value;
                    this.AnnounceModification();
                }

                // Ids 0, 1 and 2 lock the form. For example, typing 2 sets IsEditDisabled and
                // typing 3 clears it again.
                this.IsEditDisabled = value <= 2;
                this.OnPropertyChanged("Id");
            }
        }

        /// <summary>
        /// Gets or sets TrdpComParameter QualityOfService
        /// </summary>
        public uint QOS
        {
            get
            {
                return this.EditComParameter.QualityOfService;
            }

            set
            {
                // Same pattern as Id: the copy and the modified state change only when the value
                // differs, while the property change is always raised.
                if (value != this.EditComParameter.QualityOfService)
                {
                    this.EditComParameter.QualityOfService = value;
                    this.AnnounceModification();
                }

                this.OnPropertyChanged("QOS");
            }
        }

        /// <summary>
        /// Gets or sets TrdpComParameter TimeToLive
        /// </summary>
        public uint TTL
        {
            get
            {
                return this.EditComParameter.TimeToLive;
            }

            set
            {
                if (value != this.EditComParameter.TimeToLive)
                {
                    this.EditComParameter.TimeToLive = value;
                    this.AnnounceModification();
                }

                this.OnPropertyChanged("TTL");
            }
        }

        /// <summary>
        /// Gets or sets TrdpComParameter Retries
        /// </summary>
        public uint Retries
        {
            get
            {
                return this.EditComParameter.Retries;
            }

            set
            {
                if (value != this.EditComParameter.Retries)
                {
                    this.EditComParameter.Retries = value;
                    this.AnnounceModification();
                }

                this.OnPropertyChanged("Retries");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether edit of com-param is disabled
        /// </summary>
        public bool IsEditDisabled
        {
            get
            {
                return this._isEditDisabled;
            }

            set
            {
                if (value != this._isEditDisabled)
                {
                    this._isEditDisabled = value;
                    this.OnPropertyChanged("IsEditDisabled");
                }
            }
        }

        /// <summary>
        /// Gets the IsModifiedBrush bound to the itme-modification-state
        /// </summary>
        public Brush IsModifiedBrush
        {
            get
            {
                // The brush follows IsDirty of the working copy, so edits made through the four
                // value setters recolour it; AnnounceModification raises the change for this
                // property.
                return this.EditComParameter.IsDirty ? TrdpColors.GetBrush(TrdpColorKey.IsModified, false) : Brushes.White;
            }
        }

        /// <summary>
        /// Gets or sets the DeviceContainer
        /// </summary>
        public DeviceContainer DeviceContainer
		{
            get
            {
                return this._deviceContainer;
            }

            set
            {
                if (value != this._deviceContainer)
                {
                    this._deviceContainer = value;
                    this.OnPropertyChanged("DeviceContainer");
                }
            }
        }

        /// <summary>
        /// This is the private working copy behind the bound fields. It is created once in
        /// setEditComParameter and afterwards only receives copied values. Assigning a new non-null
        /// copy also derives IsEditDisabled from its Id.
        /// </summary>
        private ComParameterContainer EditComParameter
        {
            get
            {
                return this._editComParameter;
            }

            set
            {
                if (value != this._editComParameter)
                {
                    this._editComParameter = value;
                    if (this._editComParameter != null)
                    {
                        this.IsEditDisabled = this._editComParameter.Id <= 2;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the currently selected ComParameter item
        /// </summary>
        public ComParameterContainer SelectedComParameter
        {
            get
            {
                return this._selectedComParameter;
            }

            set
            {
                if (value != this._selectedComParameter)
                {
                    this._selectedComParameter = value;
                    // A new selection reloads the working copy from that item, or from the
                    // defaults when the value is null. Assigning the same reference again does
                    // nothing.
                    this.setEditComParameter(this._selectedComParameter);
                    this.OnPropertyChanged("SelectedComParameter");
                    this.OnPropertyChanged("HasSelectedItem");
                    this.OnPropertyChanged("HeaderIdent");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether an ComParameter item is selected
        /// </summary>
        public bool HasSelectedItem
        {
            get
            {
                // Sets with Id 0 to 2 do not count as selected, so Update and Delete ignore them
                // even while they are the current item.
                return (this.SelectedComParameter != null && this.SelectedComParameter.Id > 2);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the current edited ComParameter values are different to the stored values
        /// </summary>
        public bool IsEditModified
        {
            get
            {
                return this.EditComParameter.IsDirty;
            }
        }

        /// <summary>
        /// Gets the name of the item
        /// </summary>
        public override string MenuEntryName
        {
            get { return "Com-Parameter"; }
        }

        /// <summary>
        /// Gets a value indicating whether it is possible to press the update button
        /// </summary>
        public bool IsUpdateEnabled
        {
            get
            {
                // Both parts are needed. A selected Id-5 set with no edits gives false; editing
                // its TTL makes this true.
                return this.HasSelectedItem && this.IsEditModified;
            }
        }

        /// <summary>
        /// Gets or sets the add command
        /// </summary>
        public ICommand AddCommand { get; set; }

        /// <summary>
        /// Gets or sets the update command
        /// </summary>
        public ICommand UpdateCommand { get; set; }

        /// <summary>
        /// Gets or sets the clear command
        /// </summary>
        public ICommand ClearCommand { get; set; }

        /// <summary>
        /// Gets or sets the delete command
        /// </summary>
        public ICommand DeleteCommand { get; set; }

        /// <summary>
        /// Invoked when the validation (and conversion) of a bound value fails.
        /// </summary>
        /// <param name="value">Error occured</param>
        protected override void OnErrorCounterUpdate(int value)
        {
            // The casts below need AddCommand and UpdateCommand to still hold RelayCommand
            // instances. Raising the change makes the buttons query OnCanAddOrUpdate and
            // OnCanUpdate again after every change of the error count.
            base.OnErrorCounterUpdate(value);
            ((RelayCommand)this.AddCommand).RaiseCanExecuteChanged(null);
            ((RelayCommand)this.UpdateCommand).RaiseCanExecuteChanged(null);
        }

        /// <summary>
        /// Determines if the current item can be added or updated, depending on its validity
        /// </summary>
        /// <param name="arg">unused paramenter</param>
        /// <returns>true if add or update is possible</returns>
        private bool OnCanAddOrUpdate(object arg)
        {
            // AppProperties is resolved on every query, and DeviceContainer must already be set.
            // Adding is also refused once ComParameters has reached MaxCountComParameters: with a
            // limit of 8 and 8 entries the button is disabled.
            var props = ServiceLocator.Instance.Resolve<AppProperties>();
            return (this.IsIdValid && this.IsTtlValid && this.IsQosValid && this.IsRetriesValid) &&
                this.DeviceContainer.ComParameters.Count < props.MaxCountComParameters &&                
                !(ErrorCounter > 0);
        }

        /// <summary>
        /// Determines if the current item can be updated, depending on its validity
        /// </summary>
        /// <param name="arg">unused paramenter</param>
        /// <returns>true if update is possible</returns>
        private bool OnCanUpdate(object arg)
        {
            // Unlike the add check, this one ignores the count limit, because an update replaces
            // the selected entry instead of adding one.
            return (this.IsIdValid && this.IsTtlValid && this.IsQosValid && this.IsRetriesValid) &&
                !(ErrorCounter > 0);
        }

        /// <summary>
        /// Invoked when the ADD com-parameter button is pressed
        /// </summary>
        /// <param name="sender">unused sender parameter</param>
        protected void OnAddCommand(object sender)
		{
            // The four flags are checked again here in a fixed order. The first one that fails
            // reports its message and stops before anything is changed.
            if (!IsIdValid) { this.Inform(ResultCondition.Error, "Can't add Com-Parameter because it's not valid. Id have to be greater than 0", true); return; }
            if (!IsTtlValid) { this.Inform(ResultCondition.Error, "Can't add Com-Parameter because it's not valid. TTL have to be between 0 and 256", true); return; }
            if (!IsQosValid) { this.Inform(ResultCondition.Error, "Can't add Com-Parameter because it's not valid. Qos have to be between 0 and 7", true); return; }
            if (!IsRetriesValid) { this.Inform(ResultCondition.Error, "Can't add Com-Parameter because it's not valid. Retries have to be between 0 and 5", true); return; }

            var props = ServiceLocator.Instance.Resolve<AppProperties>();

            // This is the same limit as in OnCanAddOrUpdate, checked again when the command runs.
            if (this.DeviceContainer.ComParameters.Count >= props.MaxCountComParameters)
            {
                this.Inform(ResultCondition.Error, "Can't add Com-Parameter. Reached maximum number of Com-Parameters ", true);
                return;
            }
            // The new set is built from the bound values, so AddComParameter receives a separate
            // ComParameter and not the working copy.
            ComParameter newComParameter = new ComParameter();
            newComParameter.Id =  Id > 0 ? Id : 1; //Com-Param ID immer groesser 0!
            newComParameter.TimeToLive = this.TTL;
            newComParameter.QualityOfService = this.QOS;
            newComParameter.Retries = this.Retries;
            this.AddComParameter(newComParameter);
            // ApplyComParameters runs even when AddComParameter has rejected a duplicate Id.
            DeviceContainer.ApplyComParameters();
        }

        /// <summary>
        /// Writes the edited values back as a replacement for the selected set. If the Id changed,
        /// every telegram that referenced the old Id is changed to the new one.
        /// </summary>
        protected void OnUpdateCommand(object sender)
        {
            if (!IsIdValid) { this.Inform(ResultCondition.Error, "Can't update Com-Parameter because it's not valid. Id have to be greater than 0", true); return; }
            if (!IsTtlValid) { this.Inform(ResultCondition.Error, "Can't update Com-Parameter because it's not valid. TTL have to be between 0 and 256", true); return; }
            if (!IsQosValid) { this.Inform(ResultCondition.Error, "Can't update Com-Parameter because it's not valid. Qos have to be between 0 and 7", true); return; }
            if (!IsRetriesValid) { this.Inform(ResultCondition.Error, "Can't update Com-Parameter because it's not valid. Retries have to be between 0 and 5", true); return; }


            // Nothing happens when no set is selected or the selected set has Id 2 or less.
            if (this.HasSelectedItem)
            {
                ComParameter updateCP = new ComParameter();
                updateCP.Id = this.Id;
                updateCP.QualityOfService = this.QOS;
                updateCP.TimeToLive = this.TTL;
                updateCP.Retries = this.Retries;
                // The duplicate check skips the selected set itself, so keeping the Id unchanged
                // passes. Changing Id 5 to 7 fails only if another set already has Id 7.
                ComParameterContainer existingCP = this.DeviceContainer.ComParameters.FirstOrDefault(cp => cp.Id == updateCP.Id);
                if (existingCP != null && existingCP != SelectedComParameter)
                {
                    this.Inform(ResultCondition.Error, string.Format("Com-Parameter with Id {0} already exists", existingCP.Id), true);
                    return;
                }


                // Telegrams are matched on SelectedComParameter.Id, which still holds the old Id,
                // so this must run before SelectedComParameter is replaced below. Example:
                // changing 5 to 7 makes every telegram with ComParameterId 5 point to 7, and
                // ApplyChanges is called on each one.
                List<BusInterfaceContainer> busIfWithTelegrams = this.DeviceContainer.BusInterfaces.Where(x => x.Telegrams.Count(t => t.ComParameterId == this.SelectedComParameter.Id) > 0).ToList();

                if (busIfWithTelegrams.Any())
                {
                    foreach (BusInterfaceContainer busIf in busIfWithTelegrams)
                    {
                        List<TelegramContainer> telegrams = busIf.Telegrams.Where(t => t.ComParameterId == this.SelectedComParameter.Id).ToList();
                        if (telegrams.Any())
                        {
                            foreach (TelegramContainer tc in telegrams)
                            {
                                tc.ComParameterId = updateCP.Id;
                                tc.ApplyChanges();
                            }
                        }
                    }
                }
                // The safety checksum is reset before the set is replaced. A new container is
                // built from updateCP instead of reusing the old one.
                DeviceContainer.ResetSafetyChecksum();
                ComParameterContainer updatedCompParam = new ComParameterContainer(updateCP);
                this.DeviceContainer.UpdateComParameter(this.SelectedComParameter, updatedCompParam);              
                // Selecting the new container reloads the working copy from it, so the form shows
                // the stored values.
                this.SelectedComParameter = updatedCompParam;
                DeviceContainer.ApplyComParameters();
                this.Inform(ResultCondition.Success, string.Format("Update of Com-Parameter with Id {0} was successful", this.SelectedComParameter == null ? 0 : this.SelectedComParameter.Id), true);
            }
        }

        protected void OnClearCommand(object sender)
        {
            // Clearing the selection reloads the defaults only if something was selected. The
            // explicit call below also resets typed values when nothing was selected.
            this.SelectedComParameter = null;
            setEditComParameter(null);
        }

        protected void OnDeleteCommand(object sender)
        {
            // Only sets with Id above 2 can be deleted.
            if (this.HasSelectedItem)
            {
                TelegramContainer tc = null;
                foreach (BusInterfaceContainer busIf in DeviceContainer.BusInterfaces)
                {
                    // Every telegram that references the set is found and confirmed in
                    // each bus interface.
                    foreach (TelegramContainer refTc in busIf.Telegrams.Where(tc2 => tc2.ComParameterId == this.SelectedComParameter.Id).ToList())
                    {
                        // The user is asked once for each referencing telegram. A Yes removes that
                        // telegram from its bus interface and applies the change at once; the
                        // ToList snapshot lets RemoveTelegram change busIf.Telegrams during the
                        // loop.
                        tc = refTc;
                        MessageBoxResult result = MessageBox.Show(string.Format
                                        ("The Com-Parameter with Id {0} is referenced in Telegram  \"{1}\". If you delete this Com-Parameter the Telegram and all of its children will be  deleted too. Continue?",
                                        this.SelectedComParameter.Id, tc.Name), "Deletion of Com-Parameter", MessageBoxButton.YesNo, MessageBoxImage.Warning);

                        if (result != MessageBoxResult.Yes)
                        {
                            // Any answer other than Yes leaves the method at once. Telegrams
                            // already removed by earlier Yes answers stay removed, and the set and
                            // its remaining references are kept.
                            return;
                        }

                        busIf.RemoveTelegram(tc);
                        busIf.ApplyChanges();
                    }
                }

                // This point is reached only after every referencing telegram has been removed.
                // Clearing the selection then loads the defaults into the form.
                this.DeviceContainer.RemoveComParameter(this.SelectedComParameter);
                this.SelectedComParameter = null;
                DeviceContainer.ApplyComParameters();
            }
        }

        /// <summary>
        /// Add TrdpComParameter
        /// </summary>
        /// <param name="comParam">TrdpComParameter item</param>
        public void AddComParameter(ComParameter comParam)
        {

            // A set is added only if no existing container has the same Id. On success it becomes
            // the selection, which copies its values back into the form.
            ComParameterContainer cpExisting = this.DeviceContainer.ComParameters.FirstOrDefault(cp => cp.Id == comParam.Id);
            if (cpExisting == null)
            {
                ComParameterContainer cp = new ComParameterContainer(comParam);
                this.DeviceContainer.AddComParameter(cp);
                this.SelectedComParameter = cp;
                this.Inform(ResultCondition.Success, string.Format("Com-Parameter with Id {0} added successfully", comParam.Id), true);
            }
            else
            {
                this.Inform(ResultCondition.Error, string.Format("Com-Parameter with Id {0} already exists", comParam.Id), true);
            }
        }

        /// <summary>
        /// Copies values into the single working copy through the public setters, so each setter's
        /// change events and lock logic run. Null loads a blank set with Id 3, the first Id that
        /// counts as selectable.
        /// </summary>
        private void setEditComParameter(ComParameterContainer comParam)
        {
            if (this.EditComParameter == null)
            {
                this.EditComParameter = new ComParameterContainer(new ComParameter());
            }

            if (comParam == null)
            {
                comParam = new ComParameterContainer(new ComParameter());
                comParam.Id = 3;
            }

            this.Id = comParam.Id;
            this.QOS = comParam.QualityOfService;
            this.TTL = comParam.TimeToLive;
            this.Retries = comParam.Retries;
            // ApplyChanges is called on the working copy after all four values are copied.
            // AnnounceModification then raises IsEditModified, IsUpdateEnabled and IsModifiedBrush
            // again, so bindings read IsDirty after that call.
            this.EditComParameter.ApplyChanges();

            this.AnnounceModification();
        }
        private void AnnounceModification()
        {
            this.OnPropertyChanged("IsEditModified");
            this.OnPropertyChanged("IsUpdateEnabled");
            this.OnPropertyChanged("IsModifiedBrush");
        }

        #region IDataErrorInfo

        /// <summary>
        /// Gets an error message indicating what is wrong with this object.
        /// </summary>
        /// <returns>Returns error message</returns>
        public string Error { get { return string.Empty; } }

        /// <summary>
        /// The binding calls this through IDataErrorInfo with a property name; an empty string
        /// means no error.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                return this.Validate(columnName);
            }
        }

        /// <summary>
        /// Validate UI controls
        /// </summary>
        /// <param name="propertyname">UI controls name</param>
        /// <returns>error message</returns>
        private string Validate(string propertyname)
        {
            // Besides returning a message, each case writes the validity flag that
            // OnCanAddOrUpdate and OnCanUpdate read. The accepted ranges are Id not 0, TTL at most
            // 255, QOS at most 7 and Retries at most 5; for example, QOS 8 returns an error and
            // clears IsQosValid. Names not listed return an empty string and change no flag.
            string errorMsg = string.Empty;
            switch (propertyname)
            {
                case "Id":
                    IsIdValid = true;
                    if(this.Id == 0)
                    {
                        errorMsg = "Id have to be greater than 0";
                        IsIdValid = false;
                    }
                    break;
                case "TTL":
                    IsTtlValid = true;
                    if (this.TTL > 255 || this.TTL < 0)
                    {
                        errorMsg = "TTL have to be between 0 and 256";
                        IsTtlValid = false;
                    }
                    break;
                case "QOS":
                    IsQosValid = true;
                    if (this.QOS > 7 || this.QOS < 0)
                    {
                        errorMsg = "QOS have to be between 0 and 7";
                        IsQosValid = false;
                    }
                    break;
                case "Retries":
                    IsRetriesValid = true;
                    if (this.Retries > 5 || this.Retries < 0)
                    {
                        errorMsg = "Retries have to be between 0 and 5";
                        IsRetriesValid = false;
                    }
                    break;
            }

            return errorMsg;
        }

        #endregion
    }
}
