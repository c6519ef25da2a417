/*
 * Backs the editor for a device's data sets. An edit buffer (_editDataSet) holds the Id and Name
 * typed in the GUI. The add, update, clear and delete commands turn that buffer into changes on
 * the DeviceContainer's DataSets collection. Assigning DeviceContainer subscribes
 * OnCollectionChanged, which keeps navigation children under MenuEntry in step with that
 * collection. IDataErrorInfo validation of Id sets IsDatasetIdValid, and together with
 * ErrorCounter it gates the add and update commands. Update and delete also renumber or remove the
 * telegrams and I/O mappings that name the data set.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.Infrastructure.Logging;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Container;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Views;
using Microsoft.Practices.Prism.Regions;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
	/// <summary>
	/// The ViewModel of the Datasets Content.
	/// Creates the corresponding DatasetVMs.
	/// </summary>
	public class DatasetsViewModel : TdbBaseViewModel, IDatasetsViewModel, IDataErrorInfo, INavigationAware
    {
        #region Variables

        private static readonly ILogger log = LoggerProvider.LoggerFor(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Backing field whose setter also manages the CollectionChanged subscription on the
		/// container's DataSets.
		/// </summary>
		private DeviceContainer _deviceContainer;

		// Currently selected dataset
		private DataSetContainer _selectedDataSet;

		// the dataset information that is currently edited in the GUI
		private DataSetContainer _editDataSet;

		// Id of the dataset only valid if > 1000
		bool IsDatasetIdValid;

		#endregion

		#region Init+Cleanup

		/// <summary>
		/// The constructor
		/// </summary>
		public DatasetsViewModel()
		{
			// Add and Update share one CanExecute check; OnErrorCounterUpdate asks both to
			// re-query it.
			AddCommand = new RelayCommand(OnAddCommand, OnCanAddOrUpdate);
			UpdateCommand = new RelayCommand(OnUpdateCommand, OnCanAddOrUpdate);

			ClearCommand = new RelayCommand(OnClearCommand);
			DeleteCommand = new RelayCommand(OnDeleteCommand);

			// Creates the edit buffer with the default Id 1001 before anything reads Name or Id.
			// The following assignment loads the buffer again and raises HasSelectedItem and
			// HeaderIdent.
			setEditDataSet(null);
			SelectedDataSet = null;
		}

		/// <summary>
		/// OnCanAddOrUpdate reads ErrorCounter, so both commands must re-query CanExecute after
		/// every counter change.
		/// </summary>
		protected override void OnErrorCounterUpdate(int value)
		{
			base.OnErrorCounterUpdate(value);

			((RelayCommand)AddCommand).RaiseCanExecuteChanged(null);
			((RelayCommand)UpdateCommand).RaiseCanExecuteChanged(null);
		}

		/// <summary>
		/// Mirrors the DataSets collection into navigation entries under MenuEntry, one
		/// DatasetViewModel per container.
		/// </summary>
		private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Each added container gets its own DatasetViewModel with a menu entry whose
                    // parent is MenuEntry. Diagnostic data sets get the CheckBoxOff icon instead
                    // of the data-set icon.
                    foreach (DataSetContainer newDataSet in args.NewItems)
                    {
                        var dsvm = new DatasetViewModel
                        {
                            DeviceContainer = this.DeviceContainer,
                            DataSetContainer = newDataSet,
                        };
                        dsvm.MenuEntry = new TdbNavItemVM(typeof (DatasetView), dsvm, this.MenuEntry, this.MenuEntry.RegionManager);
                        dsvm.MenuEntry.Icon = newDataSet.IsDiagnostic ? ImageDefinitions.CheckBoxOff : ImageDefinitions.Datasets;
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (DataSetContainer toDelete in args.OldItems)
                    {
                        // remove nav entry/VM
                        var navEntry = MenuEntry.Children.FirstOrDefault(m => ((DatasetViewModel) m.ViewModel).DataSetContainer == toDelete);
                        // Entries are matched by container reference, so a removed container that
                        // never got an entry is skipped.
                        if (navEntry != null)
                        {
                            MenuEntry.Remove(navEntry);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // Reset drops every child entry, whatever the collection holds afterwards.
                    MenuEntry.Children.Clear();
                    break;
                case NotifyCollectionChangedAction.Replace:
                    foreach (DataSetContainer changedDataSet in args.NewItems)
                    {
                        // The entry is found by SelectedDataSet's Id, not by the new item. If
                        // UpdateDataSet in OnUpdateCommand raises this event, SelectedDataSet
                        // still holds the old container there. Renumbering 1005 to 1010 therefore
                        // still finds the entry for 1005.
                        var navEntry = MenuEntry.Children.FirstOrDefault(m => ((DatasetViewModel)m.ViewModel).DataSetContainer.Id == SelectedDataSet.Id);
                        if (navEntry != null)
                        {
                            ((DatasetViewModel)navEntry.ViewModel).DeviceContainer = DeviceContainer;
                            ((DatasetViewModel)navEntry.ViewModel).DataSetContainer = changedDataSet;

                            // The header is read back after the container is swapped, so a changed
                            // name or Id shows in the menu.
                            navEntry.Header = ((DatasetViewModel) navEntry.ViewModel).MenuEntryName;
                            navEntry.Icon = changedDataSet.IsDiagnostic ? ImageDefinitions.CheckBoxOff : ImageDefinitions.Datasets;
                            
                        }
                    }
                    
                    break;
            }
        }

		#endregion

		#region Properties

		public ICommand AddCommand { get; set; }
        public ICommand UpdateCommand { get; set; }
        public ICommand ClearCommand { get; set; }
        public ICommand DeleteCommand { get; set; }


        /// <summary>
        /// IsDatasetIdValid changes only when Validate("Id") runs, so this reflects the last
        /// validation the binding asked for.
        /// </summary>
        private bool OnCanAddOrUpdate(object arg)
        {
            return IsDatasetIdValid && (ErrorCounter == 0);
        }

		/// <summary>
		/// Refuses once the count reaches AppProperties.MaxCountDatasets; for example, with a
		/// maximum of 32 and 32 present, nothing is added.
		/// </summary>
		protected void OnAddCommand(object sender)
		{
            AppProperties properties = ServiceLocator.Instance.Resolve<AppProperties>();
            int maxCountDatasets = properties.MaxCountDatasets;
            if(DeviceContainer.DataSets.Count >= maxCountDatasets)
            {
                Inform(ResultCondition.Error,
                    "Can't add DataSet. Reached maximum number of DataSets ", true);
                return;
            }

            if (IsDatasetIdValid)
			{
				var newDataset = new DataSet();

                // An Id of 0 becomes 1; any Id that passed Validate (above 1000) is used as typed.
                newDataset.Id = (Id > 0) ? Id : 1;
				newDataset.Name = this.Name;

				// AddDataset checks for a duplicate Id and selects the new container;
				// ApplyDatasets then commits the collection.
				AddDataset(newDataset);

                DeviceContainer.ApplyDatasets();
				return;
			}

			var msg = "Can't add DataSet because it's not valid: DataSet-Id have to be greater or equals 1000";
			Inform(ResultCondition.Error, msg, true);
		}

		/// <summary>
		/// With a valid Id but no selection, the method does nothing and shows no message.
		/// </summary>
		protected void OnUpdateCommand(object sender)
		{
			var msg = string.Empty;
			if (IsDatasetIdValid)
			{
				if (HasSelectedItem)
				{
					var updateDS = new DataSet();
					updateDS.Id = Id;
					updateDS.Name = this.Name;
					// Elements are taken from the selected container, so an update changes only Id
					// and Name.
					updateDS.Elements = SelectedDataSet.Elements.Select(e => e.Entity).ToArray();

					// test if the updated id is already in use
					var duplicateDS = DeviceContainer.DataSets.FirstOrDefault(ds => ds.Id == updateDS.Id);
					// Finding the selected set itself is allowed, so a rename that keeps the Id
					// passes this check.
					if (duplicateDS != null && duplicateDS != SelectedDataSet)
					{
						msg = string.Format("DataSet with Id {0} already exists", duplicateDS.Id);
						Inform(ResultCondition.Error, msg, true);
						return;
					}

					// A data set that another one nests keeps its id, as it can't be deleted either:
					// the nesting element would still name the old id.
					if (updateDS.Id != SelectedDataSet.Id && DeviceContainer.DataSets.Where(d => d.Id != SelectedDataSet.Id).Any(d => DatasetsHelper.IsChildOf(DeviceContainer.DataSets.ToList(), d.Id, SelectedDataSet.Id)))
					{
						msg = string.Format("The DataSet with Id {0} is referenced in a other Dataset.", SelectedDataSet.Id);
						Inform(ResultCondition.Error, msg, true);
						return;
					}

					// The telegrams of every bus interface are renumbered, as delete walks all of them.
					ICollection<TelegramContainer> telegramContainers = DeviceContainer.BusInterfaces.SelectMany(b => b.Telegrams).Where(t => t.DataSetId == SelectedDataSet.Id).ToList();
					// For example, every telegram with DataSetId 1005, on any bus interface, is
					// set to 1010 and applied before the container is swapped.
					if (telegramContainers != null && telegramContainers.Count > 0)
					{
						foreach (var telegramContainer in telegramContainers)
						{
							telegramContainer.DataSetId = updateDS.Id;
                            telegramContainer.ApplyChanges();
						}
					}

					// As in delete, the safety checksum depends on the data sets, so it is reset
					// before the replacement.
					DeviceContainer.ResetSafetyChecksum();

					var updatedDS = new DataSetContainer(updateDS);
					DeviceContainer.UpdateDataSet(SelectedDataSet, updatedDS);
					// The I/O and safe I/O mapping editors of the telegrams on this data set show
					// the new container.
					if (MenuEntry != null && MenuEntry.Parent != null)
						ReplaceInMappingEditors(MenuEntry.Parent, SelectedDataSet, updatedDS);
					// Reassigning reloads the buffer from the new container, and setEditDataSet
					// marks it unmodified again.
					SelectedDataSet = updatedDS;

					// The device's diagnostic reference must point at the new container, not the
					// replaced one.
					if (SelectedDataSet.IsDiagnostic)
					{
						DeviceContainer.DiagnosticDataset = SelectedDataSet;
					}

					msg = string.Format("Update of DataSet with Id {0} was successful", SelectedDataSet.Id);
					Inform(ResultCondition.Success, msg, true);

					DeviceContainer.ApplyDatasets();
					return;
				}
			}
			else
			{
				msg = "Can't update DataSet because it's not valid: DataSet-Id have to be greater or equals 1000";
				Inform(ResultCondition.Error, msg, true);
			}
		}


		/// <summary>
		/// Results are cleaned up, and the buffer returns to the default Id 1001 with no selection.
		/// </summary>
		protected void OnClearCommand(object sender)
		{
			// inform
			Inform_Cleanup();

			// clear list
			RefreshInfoList();

			setEditDataSet(null);
			SelectedDataSet = null;
		}

		/// <summary>
		/// Refuses while another data set nests the selected one. Otherwise it asks, per using
		/// telegram on each bus interface, before removing that telegram and its mappings. Then it
		/// removes the data set and re-checks nesting depth.
		/// </summary>
		protected void OnDeleteCommand(object sender)
		{
            string msg = string.Empty;
			if (HasSelectedItem)
			{
                bool referencedByOtherDataset = false;
                // Deletion is refused while any other dataset nests the selected one, whether or
                // not a telegram uses it.
                foreach (var otherDataset in DeviceContainer.DataSets.Where(d => d.Id != SelectedDataSet.Id))
                {
                    if (DatasetsHelper.IsChildOf(DeviceContainer.DataSets.ToList(), otherDataset.Id, SelectedDataSet.Id))
                    {
                        referencedByOtherDataset = true;
                        break;
                    }
                }

                // Annonunce all Usages and release resources
                if(referencedByOtherDataset)
                {
                    MessageBox.Show(string.Format("The DataSet with Id {0} ", SelectedDataSet.Id) + "is referenced in a other Dataset.",
                    "Deletion of DataSet", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    
                    return;
                }

				foreach (var busInterface in DeviceContainer.BusInterfaces)
				{
                    // A telegram counts as a user if its data set is the selected one or nests it,
                    // per DatasetsHelper.IsChildOf.
                    var usageList = busInterface.Telegrams.Where(tc2 => tc2.DataSetId == SelectedDataSet.Id || DatasetsHelper.IsChildOf(DeviceContainer.DataSets.ToList(), tc2.DataSetId, SelectedDataSet.Id)).ToList();
					foreach (var tc in usageList)
					{
						// Where() would already have thrown on a null telegram, so tc is never
						// null here and every listed telegram reaches the prompt.
						var hasMappings = false;

						// test if telegram itself is mapped
						if (tc != null)
						{
							hasMappings = true;
						}

						// test telegram mappings
						if (DeviceContainer.LBus2Config != null && DeviceContainer.LBus2Config.IoMappings != null &&
						    DeviceContainer.LBus2Config.IoMappings.Count(i => tc != null && i.ComId == tc.ComId &&
						                                                      i.ElementMappings.Count > 0) > 0)
						{
							hasMappings = true;
						}

						// test safety telegram mappings
						if (DeviceContainer.LBus2Config != null && DeviceContainer.LBus2Config.SafeIoMappings != null &&
						    DeviceContainer.LBus2Config.SafeIoMappings.Count(
							    i => tc != null && i.ComId == tc.ComId && i.SafeElementMappings.Count > 0) > 0)
						{
							hasMappings = true;
						}

						if (tc != null && hasMappings)
						{
							msg = string.Format(
								"The DataSet with Id {0} is referenced in Telegram \"{1}\".  If you delete this DataSet the Telegram and all of its children will be deleted too. Continue?",
								SelectedDataSet.Id, tc.Name);
							// Answering No returns at once; telegrams removed after earlier Yes
							// answers in this loop stay removed.
							if (MessageBox.Show(msg, "Deletion of DataSet", MessageBoxButton.YesNo,
								MessageBoxImage.Exclamation) == MessageBoxResult.No)
							{
								return;
							}

							// delete item and list entry
							busInterface.RemoveTelegram(tc);
							busInterface.ApplyChanges();

							// delete mappings
							var ioMapping = DeviceContainer.LBus2Config.IoMappings.FirstOrDefault(iom => iom.ComId == tc.ComId);
							if (ioMapping != null)
							{
								DeviceContainer.LBus2Config.RemoveIoMapping(ioMapping);
								DeviceContainer.LBus2Config.ApplyChanges();
							}
							var safeIoMapping = DeviceContainer.LBus2Config.SafeIoMappings.FirstOrDefault(siom => siom.ComId == tc.ComId);
							if (safeIoMapping != null)
							{
								DeviceContainer.LBus2Config.RemoveSafeIoMapping(safeIoMapping);
								DeviceContainer.LBus2Config.ApplyChanges();
							}

							
						}
                        else if(tc != null && referencedByOtherDataset)
                        {
                            msg = string.Format(
                            "The DataSet with Id {0} is referenced in Telegram \"{1}\". " + "\r\n" + "It is referenced by other datasets. Please remove any references.",
                            SelectedDataSet.Id, tc.Name);
                            MessageBox.Show(msg, "Deletion of DataSet", MessageBoxButton.OK,
                                            MessageBoxImage.Exclamation);

                            return;
                        }
					}
				}
                
                // reset the safety checksum because its indirect depending on the checksum of Datasets
                DeviceContainer.ResetSafetyChecksum();

                // Deleting the diagnostic data set also clears the device's diagnostic reference
                // and the diagnostics entry for its Id.
                if (DeviceContainer.DiagnosticDataset != null && DeviceContainer.DiagnosticDataset.Id == SelectedDataSet.Id)
                {
                    DeviceContainer.DiagnosticDataset = null;
                    DeviceContainer.LBus2Config.RemoveDiagnostics(SelectedDataSet.Id);
                }

                // If RemoveDataSet raises Remove, OnCollectionChanged drops the menu entry.
                // CheckDepth then clears Results and re-evaluates nesting depth.
                DeviceContainer.RemoveDataSet(SelectedDataSet);
				DeviceContainer.ApplyDatasets();
				SelectedDataSet = null;

				CheckDepth();
            }
		}
        
		public string HeaderIdent
		{
			get
			{
				return HasSelectedItem ? "Selected DataSet" : "New DataSet";
			}
		}


		/// <summary>
		/// Edits go to the buffer, not to the selected container. AnnounceModification refreshes
		/// the dirty-dependent properties; Id does the same, raising its own notification after
		/// them.
		/// </summary>
		public string Name
		{
			get { return _editDataSet.Name; }
			set
			{
				if (value != _editDataSet.Name)
				{
					_editDataSet.Name = value;
					OnPropertyChanged("Name");
					AnnounceModification();
				}
			}
		}


		public UInt32 Id
		{
			get { return _editDataSet.Id; }
			set
			{
				if (value != _editDataSet.Id)
				{
					_editDataSet.Id = value;
					AnnounceModification();
					OnPropertyChanged("Id");
				}
			}
		}

		public override string MenuEntryName {
			get { return "DataSets"; }
		}

		/// <summary>
		/// Assigning a non-null container subscribes OnCollectionChanged to its DataSets; assigning
		/// null while one is set unsubscribes it.
		/// </summary>
		public DeviceContainer DeviceContainer
		{
			get { return _deviceContainer; }
			set
			{
				if (value != _deviceContainer)
				{
					if (value == null && _deviceContainer != null)
					{
						_deviceContainer.DataSets.CollectionChanged -= new NotifyCollectionChangedEventHandler(OnCollectionChanged);						
					}

					_deviceContainer = value;

					if (_deviceContainer != null)
					{
						_deviceContainer.DataSets.CollectionChanged += OnCollectionChanged;
					}

					OnPropertyChanged("DeviceContainer");					
				}
			}
		}

		/// <summary>
		/// There is no equality check: every assignment, even of the same container, reloads the
		/// buffer and raises the three notifications.
		/// </summary>
		public DataSetContainer SelectedDataSet
		{
			get { return _selectedDataSet; }
			set
			{
				_selectedDataSet = value;
				setEditDataSet(_selectedDataSet);

				OnPropertyChanged("SelectedDataSet");
				OnPropertyChanged("HasSelectedItem");
                OnPropertyChanged("HeaderIdent");
			}
		}

        public bool HasSelectedItem
        {
            get
            {
                return SelectedDataSet != null;
            }
        }

		public bool IsEditModified
		{
			get
			{
				return _editDataSet.IsDirty;
			}
		}

		/// <summary>
		/// Requires both a selection and an edited buffer.
		/// </summary>
		public bool IsUpdateEnabled
		{
			get
			{
                return HasSelectedItem && IsEditModified;
			}
		}

		/// <summary>
		/// White while the buffer is unchanged, otherwise the IsModified colour.
		/// </summary>
		public Brush IsModifiedBrush
		{
			get
			{
				return !_editDataSet.IsDirty ? Brushes.White : TrdpColors.GetBrush(TrdpColorKey.IsModified, false);
			}
		}
        
		#endregion

		#region Commands


		/// <summary>
		/// Duplicate Ids are rejected with an error message. Only on success is the checksum reset
		/// and the new container selected, which loads it into the buffer.
		/// </summary>
		public void AddDataset(DataSet dataset)
		{
			if (DeviceContainer.DataSets.FirstOrDefault(ds => ds.Id == dataset.Id) == null)
			{
				DeviceContainer.ResetSafetyChecksum();

				var container = new DataSetContainer(dataset);
				DeviceContainer.AddDataSet(container);
				SelectedDataSet = container;
                
                Inform(ResultCondition.Success, string.Format("DataSet with Id {0} added successfully", dataset.Id), true);
				return;
			}
            
            Inform(ResultCondition.Error, string.Format("DataSet with Id {0} already exists", dataset.Id), true);
		}


		#endregion

		#region private Methods

		/// <summary>
		/// Walks the navigation tree depth-first from entry. Each I/O or safe I/O mapping editor
		/// that holds the replaced container is pointed at the new one. OnUpdateCommand starts at
		/// MenuEntry.Parent, so editors outside the data-set menu are reached too.
		/// </summary>
		private static void ReplaceInMappingEditors(TdbNavItemVM entry, DataSetContainer replaced, DataSetContainer dataSet)
		{
			if (entry.ViewModel is IoMappingViewModel && ((IoMappingViewModel)entry.ViewModel).DataSetContainer == replaced)
				((IoMappingViewModel)entry.ViewModel).DataSetContainer = dataSet;
			else if (entry.ViewModel is SafeIoMappingViewModel && ((SafeIoMappingViewModel)entry.ViewModel).DataSetContainer == replaced)
				((SafeIoMappingViewModel)entry.ViewModel).DataSetContainer = dataSet;
			foreach (var child in entry.Children)
				ReplaceInMappingEditors(child, replaced, dataSet);
		}

		/// <summary>
		/// Copies Id and Name through the property setters, which raise PropertyChanged and mark
		/// the buffer dirty. ApplyChanges then marks it clean, so a freshly loaded set shows as
		/// unmodified.
		/// </summary>
		private void setEditDataSet(DataSetContainer dataset)
		{
			if (_editDataSet == null)
			{
				// The buffer is created once and reused for every selection.
				_editDataSet = new DataSetContainer(new DataSet());
			}
			if (dataset == null)
			{
				// With nothing selected, the buffer gets Id 1001, the lowest value Validate
				// accepts.
				dataset = new DataSetContainer(new DataSet());
                dataset.Id = 1001;
			}
			Id = dataset.Id;
			Name = dataset.Name;

			_editDataSet.ApplyChanges();
			AnnounceModification();
		}

		/// <summary>
		/// These three properties all derive from the buffer's dirty state, so they are raised
		/// together.
		/// </summary>
		private void AnnounceModification()
		{
			OnPropertyChanged("IsEditModified");
			OnPropertyChanged("IsUpdateEnabled");
			OnPropertyChanged("IsModifiedBrush");
		}

		/// <summary>
		/// Gets an error message indicating what is wrong with this object.
		/// </summary>
		public string Error
		{
			get
			{
				// An empty string reports no object-level error; only the Id column is validated.
				return string.Empty;
			}
		}

		/// <summary>
		/// Gets the error message for the property with the given name.
		/// </summary>
		/// <param name="columnName">Name of the column.</param>
		/// <returns></returns>
		public string this[string columnName]
		{
			get
			{
				return Validate(columnName);
			}
		}

		/// <summary>
		/// Besides returning the message, this sets IsDatasetIdValid, the flag the commands check.
		/// For example, Id 1000 fails and 1001 passes; other columns always validate as empty.
		/// </summary>
		private string Validate(string propertyname)
		{
			var result = string.Empty;
			switch (propertyname)
			{
				case "Id":

				    IsDatasetIdValid = true;

                    if (Id <= 1000)
                    {
                        result = "ID has to be greater 1000";
                        IsDatasetIdValid = false;
                    }
					break;
			}

			return result;
		}

		/// <summary>
		/// Always true, so navigation reuses this instance instead of creating a new view model.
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
			CheckDepth();
		}

		/// <summary>
		/// DetermineDepth is given the limit 5 and returns the depth with the affected set's name.
		/// Results is cleared on each call, so earlier messages disappear, and a warning is added
		/// only when the depth is above 5.
		/// </summary>
		private void CheckDepth()
		{
			string affectedDSName;
			var depth = DatasetsHelper.DetermineDepth(DeviceContainer.DataSets.ToList(), 5, out affectedDSName);

			Results.Clear();
			if (depth > 5)
			{
				Inform(ResultCondition.Warning, "Dataset depth > 5 [" + affectedDSName + "]", true);
			}
		}


    #endregion
    }
}
