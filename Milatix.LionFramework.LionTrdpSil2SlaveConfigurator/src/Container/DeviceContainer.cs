/*
 * Wraps a Trdp Device entity as an editable model. Reading the entity builds child containers for
 * the LBus2 configuration, target device, device configuration, com parameters, datasets,
 * diagnostic datasets and bus interfaces, and writing copies them back into the entity. Every
 * child added through an Add or Update method is subscribed to OnIsDirtyChanged, so a child that
 * turns dirty marks the device dirty. LBus2 content changes and changes to the diagnostic list are
 * re-raised as ContentChanged. SaveDevice stamps the TDB version with the current time, applies
 * the device and then each nested child, and passes the entity to a DeviceDataProvider from the
 * service locator to write to a file.
 */
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.DataProviders.Trdp;
using Milatix.LionFramework.Infrastructure;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container
{
    /// <summary>
    /// a device container containing all device parameters
    /// </summary>
    public class DeviceContainer : EntityContainerBase<Data.Trdp.Device>
    {
        #region Members

        /// <summary>
        /// event raised when a child item changes
        /// </summary>
        public event Action<bool> ContentChanged;

        /// <summary>
        /// observable collection containing datasets
        /// </summary>
        public ObservableCollection<DataSetContainer> _diagnosticDatasets;

        /// <summary>
        /// The lbus2 configuration.
        /// </summary>
        LBus2ConfigContainer _lbus2Config;
        string _type;
        string _hostName;
        TargetDeviceContainer _tDevice;
        DeviceConfigurationContainer _deviceConfig;
        /// <summary>
        /// Backing flag for IsDirtySafetyCSum. Within this class only ResetSafetyChecksum sets it,
        /// to true.
        /// </summary>
        bool _bIsDirtySafetyCSum;

        #endregion Members

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="device"></param>
        public DeviceContainer(Data.Trdp.Device device) :
            base(device)
        {
            // All four collections are created before Init so they already exist when the read
            // step fills them through the Add methods.
            this.DataSets = new ObservableCollection<DataSetContainer>();
            this.ComParameters = new ObservableCollection<ComParameterContainer>();
            this.BusInterfaces = new ObservableCollection<BusInterfaceContainer>();
            // Assigned through the property, not the field, so the CollectionChanged handler is
            // attached to the new list.
            this.DiagnosticDatasets = new ObservableCollection<DataSetContainer>();

            Init();
            // A freshly built container is marked dirty even when nothing has been edited yet.
            this.SetDirtyFlag();
        }

        #region Properties

        /// <summary>
        /// observable collection containing datasets
        /// </summary>
        public ObservableCollection<DataSetContainer> DataSets { get; private set; }

        /// <summary>
        /// observable collection containing com parameters
        /// </summary>
        public ObservableCollection<ComParameterContainer> ComParameters { get; private set; }

        /// <summary>
        /// observable collection containing bus interfaces
        /// </summary>
        public ObservableCollection<BusInterfaceContainer> BusInterfaces { get; private set; }

        /// <summary>
        /// observable collection containing datasets
        /// </summary>
        public ObservableCollection<DataSetContainer> DiagnosticDatasets
        {
            get { return _diagnosticDatasets; }
            set
            {
                // The handler is attached to the incoming collection, and listeners of both
                // DiagnosticDatasets and DiagnosticDataSetStr are notified.
                _diagnosticDatasets = value;
                _diagnosticDatasets.CollectionChanged += DiagnosticDatasets_CollectionChanged;
                this.OnPropertyChanged("DiagnosticDatasets");
                this.OnPropertyChanged("DiagnosticDataSetStr");
            }
        }

        /// <summary>
        /// Any add, remove or clear on the diagnostic list raises ContentChanged(true), including
        /// the Clear inside RemoveAllDataSets.
        /// </summary>
        private void DiagnosticDatasets_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (ContentChanged != null)
                ContentChanged(true);
        }

        public LBus2ConfigContainer LBus2Config
        {
            get { return _lbus2Config; }
            set
            {
                // The dirty and content handlers move from the old config to the new one, so only
                // the current LBus2 config forwards events. Assigning null just detaches the old
                // one.
                if (value != _lbus2Config)
                {
                    if (_lbus2Config != null)
                    {
                        _lbus2Config.IsDirtyChanged -= OnIsDirtyChanged;
                        _lbus2Config.ContentChanged -= OnContentChanged;
                    }
                    _lbus2Config = value;
                    if (_lbus2Config != null)
                    {
                        _lbus2Config.IsDirtyChanged += OnIsDirtyChanged;
                        _lbus2Config.ContentChanged += OnContentChanged;
                    }

                    this.OnPropertyChanged("LBus2Config");
                }
            }
        }

        public uint Length
        {
            get
            {
                return 0;
            }
        }

        public string Type
        {
            get { return _type; }
            set
            {
                if (value != _type)
                {
                    _type = value;
                    this.OnPropertyChanged("Type");
                }
            }
        }

        public string HostName
        {
            get { return _hostName; }
            set
            {
                if (value != _hostName)
                {
                    _hostName = value;
                    this.OnPropertyChanged("HostName");
                }
            }
        }

        public bool HasDiagnosticDataSet
        {
            get
            {
                // True for any entry in the list. The two Sil checks below also require
                // IsDiagnostic and a matching DiagPortType.
                return DiagnosticDatasets.Any();
            }
        }

        public bool HasDiagnosticDataSetSil0
        {
            get
            {
                return this.DiagnosticDatasets.Where(x => x.IsDiagnostic && x.DiagPortType == DiagnosticPortType.Sil0).Any();
            }
        }

        public bool HasDiagnosticDataSetSil2
        {
            get
            {
                return this.DiagnosticDatasets.Where(x => x.IsDiagnostic && x.DiagPortType == DiagnosticPortType.Sil2).Any();
            }
        }

        public DeviceDataVolumeContainer DeviceDataVolumeCol { get; set; }

        public TargetDeviceContainer TargetDevice
        {
            get { return _tDevice; }
            set
            {
                if (value != _tDevice)
                {
                    _tDevice = value;
                    this.OnPropertyChanged("TargetDevice");
                }
            }
        }

        public DeviceConfigurationContainer DeviceConfiguration
        {
            get { return _deviceConfig; }
            set
            {
                if (value != _deviceConfig)
                {
                    _deviceConfig = value;
                    this.OnPropertyChanged("DeviceConfiguration");
                }
            }
        }

        public bool IsDirtySafetyCSum
        {
            get { return _bIsDirtySafetyCSum; }
            set
            {
                if (value != _bIsDirtySafetyCSum)
                {
                    this._bIsDirtySafetyCSum = value;
                    this.OnPropertyChanged("IsDirtySafetyCSum");
                }
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// <see cref="EntityContainerBase{T}.OnReadFromEntity"/>
        /// </summary>
        protected override void OnReadFromEntity()
        {
            // device
            this.LBus2Config = new LBus2ConfigContainer(this.Entity.LBus2Config);
            this.Type = Entity.Type;
            this.HostName = Entity.HostName;

            // targetDevice
            this.TargetDevice = new TargetDeviceContainer(Entity.TargetDeviceType ?? new TargetDeviceType());
            // A missing TargetDeviceType or DeviceConfiguration is replaced with a new empty
            // entity, so both properties are non-null after reading. Their dirty events feed
            // OnIsDirtyChanged in the same way as the list children.
            this.TargetDevice.IsDirtyChanged += OnIsDirtyChanged;

            //deviceconfig
            this.DeviceConfiguration = new DeviceConfigurationContainer(Entity.DeviceConfiguration ?? new DeviceConfiguration());
            this.DeviceConfiguration.IsDirtyChanged += OnIsDirtyChanged;

            if (Entity.ComParameters != null)
            {
                // Existing entries are cleared and unsubscribed first, so reading the entity again
                // does not duplicate them.
                this.RemoveAllComParameters();

                // Ids 1 and 2 are always present. For example, an entity holding only Id 2 gets a
                // default Id 1 (QualityOfService 5, TimeToLive 64, Retries 0) followed by its own
                // Id 2. An entity holding only Id 3 gets both defaults, then Id 3.
                if (Entity.ComParameters.FirstOrDefault(cp => cp.Id == 1) == null)
                    this.AddComParameter(new ComParameterContainer(new ComParameter() { Id = 1, QualityOfService = 5, TimeToLive = 64, Retries = 0 }));

                if (Entity.ComParameters.FirstOrDefault(cp => cp.Id == 2) == null)
                    this.AddComParameter(new ComParameterContainer(new ComParameter() { Id = 2, QualityOfService = 3, TimeToLive = 64, Retries = 3 }));

                // Entity entries are appended after any defaults, in entity order.
                Entity.ComParameters.ToList().ForEach(cp => this.AddComParameter(new ComParameterContainer(cp)));
            }
            else
            {
                // Without any com parameters in the entity, the list holds just the two defaults.
                this.AddComParameter(new ComParameterContainer(new ComParameter() { Id = 1, QualityOfService = 5, TimeToLive = 64, Retries = 0 }));
                this.AddComParameter(new ComParameterContainer(new ComParameter() { Id = 2, QualityOfService = 3, TimeToLive = 64, Retries = 3 }));
            }

            if (Entity.DataSets != null)
            {
                // RemoveAllDataSets also empties DiagnosticDatasets, so the diagnostic list is
                // rebuilt only in this branch. When Entity.DataSets is null, both lists keep their
                // previous contents.
                this.RemoveAllDataSets();
                Entity.DataSets.ToList().ForEach(ds => this.AddDataSet(new DataSetContainer(ds)));

                if (LBus2Config.Entity.Diagnostics != null && LBus2Config.Entity.Diagnostics.Any())
                {
                    // Only diagnostics with DatasetIdSpecified are matched against dataset Ids. An
                    // Id with no matching dataset is skipped.
                    var datasetDiagnostics1 = LBus2Config.Entity.Diagnostics.Where(x => x.DatasetIdSpecified);
                    if (datasetDiagnostics1.Any())
                    {
                        foreach (var ds in datasetDiagnostics1)
                        {
                            var d = this.DataSets.FirstOrDefault(x => x.Id == ds.DatasetId);
                            if (d != null)
                                d.IsDiagnostic = true;
                        }
                    }
                    var datasetDiagnostics2 = this.Entity.LBus2Config.Diagnostics.Where(x => x.DatasetIdSpecified);
                    if (datasetDiagnostics2.Any())
                    {
                        foreach (var diagnostics in datasetDiagnostics2)
                        {
                            var ds = this.DataSets.FirstOrDefault(x => x.Id == diagnostics.DatasetId);
                            if (ds == null)
                                continue;
                            // The port type depends on the element count: 15 elements give Sil2,
                            // and 14 or fewer give Sil0.
                            if (ds.Elements.Count > 14)
                                ds.DiagPortType = DiagnosticPortType.Sil2;
                            else
                                ds.DiagPortType = DiagnosticPortType.Sil0;
                            // The same DataSetContainer instance now sits in both DataSets and
                            // DiagnosticDatasets.
                            this.AddDiagnosticDataset(ds);
                        }
                    }
                }
            }

            if (Entity.BusInterfaces != null)
            {
                this.RemoveAllBusInterfaces();
                // Null entries in the entity's bus interface array are dropped.
                Entity.BusInterfaces.Where(bi => bi != null).ToList().ForEach(bi => this.AddBusInterface(new BusInterfaceContainer(bi)));
            }
        }

        /// <summary>
        /// <see cref="EntityContainerBase{T}.OnWriteToEntity"/>
        /// </summary>
        protected override void OnWriteToEntity()
        {
            // LBus2Config and DeviceConfiguration apply their pending edits before their entities
            // are taken. TargetDevice's entity is taken as it is, because its ApplyChanges runs in
            // ApplyChangesForChildren.
            this.LBus2Config.ApplyChanges();
            Entity.LBus2Config = this.LBus2Config.Entity;
            Entity.Type = this.Type;
            Entity.HostName = this.HostName;
            Entity.TargetDeviceType = this.TargetDevice.Entity;
            this.DeviceConfiguration.ApplyChanges();
            Entity.DeviceConfiguration = this.DeviceConfiguration.Entity;

            // Each list is stored as a new array of child entities, in collection order.
            this.ApplyDatasets();
            this.ApplyComParameters();
            this.ApplyBusInterfaces();
        }

        public void SaveDevice(string filename)
        {
            // A null or empty filename returns at once, without a timestamp or any dirty-flag
            // change.
            if (string.IsNullOrEmpty(filename))
                return;

            DateTime now = DateTime.Now;

            this.SetDirtyFlag();

            // A TdbVersion is created if missing, because ApplyChangesForChildren dereferences
            // LBus2Config.TdbVersion.
            if (LBus2Config.TdbVersion == null)
                LBus2Config.TdbVersion = new TdbVersionContainer(new Milatix.LionFramework.Data.Trdp.TdbVersion());

            // The version stamp uses the local clock and stops at the minute. Seconds are not
            // stored.
            LBus2Config.TdbVersion.Day = (byte)now.Day;
            LBus2Config.TdbVersion.Month = (byte)now.Month;
            LBus2Config.TdbVersion.Year = (ushort)now.Year;
            LBus2Config.TdbVersion.Hour = (byte)now.Hour;
            LBus2Config.TdbVersion.Minute = (byte)now.Minute;

            // The device-level write runs first, then every nested child applies its own changes.
            ApplyChanges();
            ApplyChangesForChildren();

            try
            {
                // If no provider resolves, nothing is written. Write failures are logged, and the
                // device stays dirty.
                var ddp = ServiceLocator.Instance.Resolve<DeviceDataProvider>();
                if (ddp != null)
                    ddp.Write(this.Entity, filename);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: " + ex.Message);
                Trace.WriteLine("DeviceContainer.SaveDevice failed");
                this.SetDirtyFlag();
            }
        }

        public void ApplyDatasets()
        {
            // Replaces the entity's array with the current datasets in list order. An empty list
            // gives an empty array.
            this.Entity.DataSets = this.DataSets.Select(ds => ds.Entity).ToArray();
        }


        public void ApplyDiagnosticDatasets()
        {
            foreach (DataSetContainer ds in DiagnosticDatasets)
            {
                DiagnosticsContainer diag = new DiagnosticsContainer(new Diagnostics() { DatasetId = (uint)(ds != null ? (int)ds.Id : 0) });

                // A Diagnostics entry is added only when none exists with the same DatasetId, so
                // calling this twice adds nothing the second time. Entries whose dataset has left
                // DiagnosticDatasets are not removed here.
                var itemDiag = LBus2Config.Diagnostics.ToList().FirstOrDefault(x => x.DatasetId == ds.Id);
                if (itemDiag == null)
                    this.LBus2Config.Diagnostics.Add(diag);
            }

            // ApplyDiagnostics runs only once the diagnostics list has all its additions.
            this.LBus2Config.ApplyDiagnostics();
        }

        public void ApplyComParameters()
        {
            this.Entity.ComParameters = this.ComParameters.Select(cp => cp.Entity).ToArray();
        }

        public void ApplyBusInterfaces()
        {
            // Children are applied innermost first: sources, destinations, MD and PD parameters,
            // then the telegram, then the bus interface's process and com parameters, and finally
            // the bus interface itself.
            foreach (BusInterfaceContainer bi in BusInterfaces)
            {
                foreach (TelegramContainer telegram in bi.Telegrams)
                {
                    foreach (SourceContainer source in telegram.Sources)
                        source.ApplyChanges();

                    foreach (DestinationContainer dest in telegram.Destinations)
                        dest.ApplyChanges();

                    if (telegram.MDParameter != null)
                        telegram.MDParameter.ApplyChanges();

                    if (telegram.PDParameter != null)
                        telegram.PDParameter.ApplyChanges();

                    telegram.ApplyChanges();
                }

                // Unlike MDParameter and PDParameter, these three are dereferenced without a null
                // check, so each bus interface must have them set.
                bi.TrdpProcess.ApplyChanges();
                bi.MDComParameter.ApplyChanges();
                bi.PDComParameter.ApplyChanges();

                bi.ApplyChanges();
            }

            // The entity array is rebuilt only after every bus interface has applied its changes.
            this.Entity.BusInterfaces = this.BusInterfaces.Select(bi => bi.Entity).ToArray();
        }

        public void ApplyChangesForChildren()
        {
            // TargetDevice's changes are applied only here, not in OnWriteToEntity.
            TargetDevice.ApplyChanges();

            // TdbVersion applies before LBus2Config, following the same child-before-parent order
            // used throughout.
            LBus2Config.TdbVersion.ApplyChanges();

            LBus2Config.ApplyChanges();

            foreach (ComParameterContainer cp in this.ComParameters)
            {
                cp.ApplyChanges();
            }

            // Each dataset's elements apply before the dataset itself.
            foreach (DataSetContainer ds in this.DataSets)
            {
                foreach (ElementContainer ele in ds.Elements)
                {
                    ele.ApplyChanges();
                }
                ds.ApplyChanges();
            }

            // Same walk as ApplyBusInterfaces, but the entity's bus interface array is not
            // rebuilt.
            foreach (BusInterfaceContainer bi in BusInterfaces)
            {
                foreach (TelegramContainer telegram in bi.Telegrams)
                {
                    foreach (SourceContainer source in telegram.Sources)
                        source.ApplyChanges();

                    foreach (DestinationContainer dest in telegram.Destinations)
                        dest.ApplyChanges();

                    if (telegram.MDParameter != null)
                        telegram.MDParameter.ApplyChanges();

                    if (telegram.PDParameter != null)
                        telegram.PDParameter.ApplyChanges();

                    telegram.ApplyChanges();
                }

                bi.TrdpProcess.ApplyChanges();
                bi.MDComParameter.ApplyChanges();
                bi.PDComParameter.ApplyChanges();

                bi.ApplyChanges();
            }
        }

        public void ResetSafetyChecksum()
        {
            // Marks the checksum as dirty and zeroes both checksums. LBus2Config.FileProtection
            // must be non-null.
            this.IsDirtySafetyCSum = true;
            this.LBus2Config.FileProtection.SafetyChecksum = 0;
            this.LBus2Config.FileProtection.Sil0Checksum = 0;
        }

        public void AddDataSet(DataSetContainer dataset)
        {
            // The dataset's dirty changes now propagate to the device, and adding it marks the
            // device dirty.
            dataset.IsDirtyChanged += OnIsDirtyChanged;
            DataSets.Add(dataset);
            this.SetDirtyFlag();
        }

        public void UpdateDataSet(DataSetContainer oldDataset, DataSetContainer newDataset)
        {
            // If oldDataset is not in the list, nothing happens and newDataset is not subscribed.
            int idx = DataSets.IndexOf(oldDataset);
            if (idx >= 0)
            {
                this.DataSets[idx].IsDirtyChanged -= OnIsDirtyChanged;
                newDataset.IsDirtyChanged += OnIsDirtyChanged;

                // Only IsDiagnostic is carried over from the old dataset. The replacement keeps
                // the old index, so list order is kept.
                newDataset.IsDiagnostic = oldDataset.IsDiagnostic;
                this.DataSets[idx] = newDataset;
                this.SetDirtyFlag();
            }
        }

        public void RemoveDataSet(DataSetContainer dataset)
        {
            dataset.IsDirtyChanged -= OnIsDirtyChanged;
            DataSets.Remove(dataset);
            this.SetDirtyFlag();
        }

        public void RemoveAllDataSets()
        {
            // The diagnostic list is emptied first because its entries are drawn from DataSets.
            this.DiagnosticDatasets.Clear();

            foreach (DataSetContainer ds in DataSets)
            {
                ds.IsDirtyChanged -= OnIsDirtyChanged;
            }

            this.DataSets.Clear();
            this.SetDirtyFlag();
        }

        public void AddDiagnosticDataset(DataSetContainer dataset)
        {
            // Removing before adding leaves exactly one subscription, even though AddDataSet
            // already attached the handler to the same dataset.
            dataset.IsDirtyChanged -= OnIsDirtyChanged;
            dataset.IsDirtyChanged += OnIsDirtyChanged;

            this.DiagnosticDatasets.Add(dataset);
            this.SetDirtyFlag();
        }

        public void RemoveDiagnosticDataset(DataSetContainer dataset)
        {
            dataset.IsDirtyChanged -= OnIsDirtyChanged;
            this.DiagnosticDatasets.Remove(dataset);
            this.SetDirtyFlag();
        }

        public void AddComParameter(ComParameterContainer comParam)
        {
            comParam.IsDirtyChanged += OnIsDirtyChanged;
            ComParameters.Add(comParam);
            this.SetDirtyFlag();
        }

        public void UpdateComParameter(ComParameterContainer oldComParam, ComParameterContainer newComParam)
        {
            // Same replace-in-place rule as UpdateDataSet: an old item that is not found leaves
            // the list unchanged.
            int idx = ComParameters.IndexOf(oldComParam);
            if (idx >= 0)
            {
                ComParameters[idx].IsDirtyChanged -= OnIsDirtyChanged;
                newComParam.IsDirtyChanged += OnIsDirtyChanged;
                ComParameters[idx] = newComParam;
                this.SetDirtyFlag();
            }
        }

        public void RemoveComParameter(ComParameterContainer comParam)
        {
            comParam.IsDirtyChanged -= OnIsDirtyChanged;
            ComParameters.Remove(comParam);
            this.SetDirtyFlag();
        }

        public void RemoveAllComParameters()
        {
            // Each com parameter is unsubscribed before the clear, so cleared items no longer mark
            // the device dirty.
            foreach (ComParameterContainer _comParam in ComParameters)
            {
                _comParam.IsDirtyChanged -= OnIsDirtyChanged; ;
            }
            this.ComParameters.Clear();
            this.SetDirtyFlag();
        }

        public void AddBusInterface(BusInterfaceContainer busInterface)
        {
            busInterface.IsDirtyChanged += OnIsDirtyChanged;
            BusInterfaces.Add(busInterface);
            this.SetDirtyFlag();
        }

        public void RemoveBusInterface(BusInterfaceContainer busInterface)
        {
            busInterface.IsDirtyChanged -= OnIsDirtyChanged;
            BusInterfaces.Remove(busInterface);
            this.SetDirtyFlag();
        }

        public void RemoveAllBusInterfaces()
        {
            // Each bus interface is unsubscribed before the clear, as in RemoveAllComParameters.
            foreach (BusInterfaceContainer _comParam in BusInterfaces)
            {
                _comParam.IsDirtyChanged -= OnIsDirtyChanged; ;
            }
            this.BusInterfaces.Clear();
            this.SetDirtyFlag();
        }

        public void UpdateBusInterface(BusInterfaceContainer oldBusinterface, BusInterfaceContainer newBusinterface)
        {
            // Same replace-in-place rule as UpdateDataSet.
            int idx = BusInterfaces.IndexOf(oldBusinterface);
            if (idx >= 0)
            {
                BusInterfaces[idx].IsDirtyChanged -= OnIsDirtyChanged;
                newBusinterface.IsDirtyChanged += OnIsDirtyChanged;
                BusInterfaces[idx] = newBusinterface;
                this.SetDirtyFlag();
            }
        }

        private void OnIsDirtyChanged(bool dirtyChanged)
        {
            // Only a child turning dirty is passed on. A child turning clean leaves the device's
            // flag as it is.
            if (dirtyChanged)
                this.SetDirtyFlag();
        }

        private void OnContentChanged(bool obj)
        {
            // Re-raises the LBus2 config's content change with its argument unchanged.
            if (ContentChanged != null)
                ContentChanged(obj);
        }
        #endregion Methods
    }
}
