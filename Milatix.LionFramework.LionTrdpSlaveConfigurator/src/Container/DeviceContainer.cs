/*
 * Wraps a device entity for editing. It keeps the device's L-Bus configuration, target device,
 * data sets, ComParameters and bus interfaces as child containers, and turns each child's dirty
 * state into the device's own dirty flag. OnReadFromEntity builds the children from the entity,
 * adding two default ComParameters and picking the diagnostic data set. OnWriteToEntity copies the
 * device's own fields and the child entity arrays back. ApplyChangesForChildren pushes every
 * nested container into its entity and derives the diagnostic port types on the way. SaveDevice
 * runs both steps after a timestamp, then hands the entity to the data provider.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using Milatix.LionFramework.Data.Enum;
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.DataProviders.Trdp;
using Milatix.LionFramework.Infrastructure;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Container
{
    public class DeviceContainer : EntityContainerBase<Device>
    {
      
        #region private fields
        private LBus2ConfigContainer _lbus2Config;
        private string _type;
        private string _hostName;
        private DataSetContainer _diagnosticDataset;
        private TargetDeviceContainer _tDevice;
        /// <summary>
        /// Set by ResetSafetyChecksum when both checksums are zeroed; nothing in this class clears
        /// it again.
        /// </summary>
        private bool _bIsDirtySafetyCSum;
        #endregion

        public DeviceContainer(Device device) : base(device)
        {
            // The three collections are created once and stay the same instances for the
            // container's life. The Add, Update and Remove methods change their contents rather
            // than replace them, so bindings to them stay valid.
            DataSets = new ObservableCollection<DataSetContainer>();
            ComParameters = new ObservableCollection<ComParameterContainer>();
            BusInterfaces = new ObservableCollection<BusInterfaceContainer>();
            Init();
            // A freshly built device starts out marked as unsaved.
            SetDirtyFlag();
        }

        #region public members
        /// <summary>
        /// ContentChanged re-raises the LBus2Config container's ContentChanged with its flag
        /// unchanged. IsDiagnosticChanged is raised from the DiagnosticDataset setter with the data
        /// set id then stored in the first diagnostics entry.
        /// </summary>
        public event Action<bool> ContentChanged;
        public event Action<uint> IsDiagnosticChanged;

        public ObservableCollection<DataSetContainer> DataSets { get; private set; }
        public ObservableCollection<ComParameterContainer> ComParameters { get; private set; }
        public ObservableCollection<BusInterfaceContainer> BusInterfaces { get; private set; }

        public LBus2ConfigContainer LBus2Config
        {
            get
            {
                return _lbus2Config;
            }

            set
            {
                // Handlers move from the old config to the new one, so only the current config can
                // mark this device dirty or raise ContentChanged.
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
                    OnPropertyChanged("LBus2Config");
                }
            }
        }

        /// <summary>
        /// A device reports no length of its own; Length is always 0.
        /// </summary>
        public uint Length => 0;

        public string Type
        {
            get
            {
                return _type;
            }

            set
            {
                if (value != _type)
                {
                    _type = value;
                    OnPropertyChanged("Type");
                }
            }
        }

        public string HostName
        {
            get
            {
                return _hostName;
            }

            set
            {
                if (value != _hostName)
                {
                    _hostName = value;
                    OnPropertyChanged("HostName");
                }
            }
        }

        public DataSetContainer DiagnosticDataset
        {
            get
            {
                return _diagnosticDataset;
            }
            set
            {
                if (value != _diagnosticDataset)
                {
                    _diagnosticDataset = value;

                    // Needs LBus2Config to be set. If the entity already has a diagnostics entry,
                    // its first entry is updated in both the entity and the container list.
                    // Otherwise a new entry is added to the container list. Either way the id is
                    // the data set's Id, or 0 when the value is null: choosing a data set with Id
                    // 7 stores 7, and clearing it stores 0.
                    if (LBus2Config.Entity.Diagnostics?.FirstOrDefault() != null)
                    {
                        LBus2Config.Entity.Diagnostics.First().DatasetId = (uint)(_diagnosticDataset?.Id ?? 0);
                        LBus2Config.Diagnostics.First().DatasetId = (uint)(_diagnosticDataset?.Id ?? 0);
                        LBus2Config.ApplyDiagnostics();
                    }
                    else
                    {
                        DiagnosticsContainer dc = new DiagnosticsContainer(new Diagnostics()
                        {
                            DatasetId = (uint)(_diagnosticDataset?.Id ?? 0)
                        });

                        LBus2Config.Diagnostics.Add(dc);
                        LBus2Config.ApplyDiagnostics();
                    }

                    // The event carries the id read back from the entity after ApplyDiagnostics,
                    // and it is raised only when the entity has a diagnostics entry by then.
                    if (IsDiagnosticChanged != null && LBus2Config.Entity.Diagnostics?.FirstOrDefault() != null)
                    {
                        IsDiagnosticChanged(LBus2Config.Entity.Diagnostics.First().DatasetId);
                    }

                    OnPropertyChanged("DiagnosticDataset");
                    // HasDiagnosticDataSet is computed, so it needs its own notification.
                    OnPropertyChanged("HasDiagnosticDataSet");
                }
            }
        }

        public bool HasDiagnosticDataSet => DiagnosticDataset != null;

        /// <summary>
        /// Gets or sets the DDC.
        /// </summary>
        /// <value>The DDC.</value>
        public DeviceDataVolumeContainer DeviceDataVolumeCol { get; set; }

        public TargetDeviceContainer TargetDevice
        {
            get
            {
                return _tDevice;
            }
            set
            {
                // The handler moves from the old target device to the new one, as for LBus2Config.
                if (value != _tDevice)
                {
                    if (_tDevice != null)
                        _tDevice.IsDirtyChanged -= OnIsDirtyChanged;
                    _tDevice = value;
                    if (_tDevice != null)
                        _tDevice.IsDirtyChanged += OnIsDirtyChanged;
                    OnPropertyChanged("TargetDevice");
                }
            }
        }

        public bool IsDirtySafetyCSum
        {
            get
            {
                return _bIsDirtySafetyCSum;
            }
            set
            {
                if (value != _bIsDirtySafetyCSum)
                {
                    _bIsDirtySafetyCSum = value;
                    OnPropertyChanged("IsDirtySafetyCSum");
                }
            }
        }
        #endregion

        #region protected members
        protected override void OnReadFromEntity()
        {

            // Must come first, because the diagnostic lookup below and the DiagnosticDataset
            // setter both read LBus2Config.
            // A device file without an L-Bus configuration gets an empty one.
            LBus2Config = new LBus2ConfigContainer(Entity.LBus2Config ?? new LBus2Config());
            Type = Entity.Type;
            HostName = Entity.HostName;
            // An entity without a target device type gets an empty one. TargetDevice is therefore
            // never null after reading, and UpdateTargetDevice can read its version.
            TargetDevice = new TargetDeviceContainer(Entity.TargetDeviceType ?? new TargetDeviceType());
            UpdateTargetDevice();
            // When the entity lists ComParameters, the list is rebuilt in three steps. Default Id
            // 1 (QualityOfService 5, TimeToLive 64, Retries 0) is added first, then default Id 2
            // (QualityOfService 3, TimeToLive 64, Retries 3), each only if the entity has no
            // parameter with that Id. The entity's own parameters follow in their order. Example:
            // an entity with Ids 2 and 5 yields default 1, then entity 2 and entity 5.
            if (Entity.ComParameters != null)
            {
                RemoveAllComParameters();
                if (Entity.ComParameters.FirstOrDefault(cp => cp.Id == 1) == null)
                {
                    AddComParameter(new ComParameterContainer(new ComParameter()
                    {
                        Id = 1,
                        QualityOfService = 5,
                        TimeToLive = 64,
                        Retries = 0
                    }));
                }
                if (Entity.ComParameters.FirstOrDefault(cp => cp.Id == 2) == null)
                {
                    AddComParameter(new ComParameterContainer(new ComParameter()
                    {
                        Id = 2,
                        QualityOfService = 3,
                        TimeToLive = 64,
                        Retries = 3
                    }));
                }
                Entity.ComParameters.ToList().ForEach(cp => AddComParameter(new ComParameterContainer(cp)));
            }
            else
            {
                // LBus-2 Compliance
                AddComParameter(new ComParameterContainer(new ComParameter()
                {
                    Id = 1,
                    QualityOfService = 5,
                    TimeToLive = 64,
                    Retries = 0
                }));
                AddComParameter(new ComParameterContainer(new ComParameter()
                {
                    Id = 2,
                    QualityOfService = 3,
                    TimeToLive = 64,
                    Retries = 3
                }));
            }
            if (Entity.DataSets != null)
            {
                RemoveAllDataSets();
                Entity.DataSets.ToList().ForEach(ds => AddDataSet(new DataSetContainer(ds)));

                // Only a first diagnostics entry with DatasetIdSpecified selects a diagnostic data
                // set. The data set whose Id matches is flagged IsDiagnostic and becomes
                // DiagnosticDataset, which writes the same id back. With no match, nothing is
                // flagged and DiagnosticDataset is set to null. Example: DatasetId 1001 with data
                // sets 1000 and 1001 flags 1001.
                if (LBus2Config.Entity.Diagnostics != null && LBus2Config.Entity.Diagnostics.Any() && LBus2Config.Entity.Diagnostics.First().DatasetIdSpecified)
                {
                    DataSetContainer diagDataSet = DataSets.FirstOrDefault(ds => ds.Id == LBus2Config.Entity.Diagnostics.First().DatasetId);
                    if (diagDataSet != null)
                    {
                        diagDataSet.IsDiagnostic = true;
                    }
                    DiagnosticDataset = Entity.LBus2Config.Diagnostics.First().DatasetIdSpecified ? DataSets.FirstOrDefault(ds => ds.Id == Entity.LBus2Config.Diagnostics.First().DatasetId) : null;
                }
            }

            if (Entity.BusInterfaces != null)
            {
                RemoveAllBusInterfaces();
                // Null entries in the entity's array are dropped.
                Entity.BusInterfaces.Where(bi => bi != null).ToList().ForEach(bi => AddBusInterface(new BusInterfaceContainer(bi)));
            }
        }

        protected override void OnWriteToEntity()
        {
            // The config's edits go to its entity first, and that entity then replaces the one the
            // device held.
            LBus2Config.ApplyChanges();
            Entity.LBus2Config = LBus2Config.Entity;
            Entity.Type = Type;
            Entity.HostName = HostName;
            if (TargetDevice != null && TargetDevice.Type != Milatix.LionFramework.Data.Trdp.TargetDevice.NotSet)
            {
                Entity.TargetDeviceType = TargetDevice.Entity;
            }
            else
            {
                Entity.TargetDeviceType = null;
            }
            // These rebuild the entity arrays from the child containers' entities in collection
            // order. The children's own edits reach those entities only through
            // ApplyChangesForChildren.
            ApplyDatasets();
            ApplyComParameters();
            ApplyBusInterfaces();
        }

        /// <summary>
        /// Writes the device to filename and stamps the TDB version with the local time of the
        /// save. A null or empty filename does nothing. Write errors are logged, and the device
        /// stays dirty.
        /// </summary>
        public void SaveDevice(string filename)
        {
            if (string.IsNullOrEmpty(filename))
            {
                return;
            }

            DateTime dateTime = DateTime.Now;

            // from LBusMdA: "TDBs settings shall be updated after each save action"
            SetDirtyFlag();
            // A device read without a TDB version gets one here, so the stamp below and
            // ApplyChangesForChildren can use it.
            if (LBus2Config.TdbVersion == null)
            {
                LBus2Config.TdbVersion = new TdbVersionContainer(new TdbVersion());
            }
            // Year is kept as a ushort and the other parts as single bytes. Seconds are not
            // stored, so two saves within the same minute give the same stamp. Example: a save at
            // 14:05 stores Hour 14 and Minute 5.
            LBus2Config.TdbVersion.Day = (byte)dateTime.Day;
            LBus2Config.TdbVersion.Month = (byte)dateTime.Month;
            LBus2Config.TdbVersion.Year = (ushort)dateTime.Year;
            LBus2Config.TdbVersion.Hour = (byte)dateTime.Hour;
            LBus2Config.TdbVersion.Minute = (byte)dateTime.Minute;

            // Every nested container first, then the own fields, so the entity passed to Write
            // holds all edits, and a child that the apply changes (a diagnostic data set's port
            // type) leaves no dirty device behind.
            ApplyChangesForChildren();
            ApplyChanges();

            try
            {
                // If no DeviceDataProvider is registered, the null-conditional call skips the
                // write without an exception. In that case nothing is logged and the dirty flag is
                // not set again.
                DeviceDataProvider ddm = ServiceLocator.Instance.Resolve<DeviceDataProvider>();
                ddm?.Write(Entity, filename);
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception: " + e.Message);
                Trace.WriteLine("DeviceContainer.SaveDevice failed");
                SetDirtyFlag();
            }
        }

        /// <summary>
        /// Writes every edit to the entity for the report and the TDB export; unsaved changes stay
        /// marked, since only SaveDevice writes the file.
        /// </summary>
        public void ApplyAllChangesKeepDirty()
        {
            // Unlike SaveDevice, this applies the device's own fields before the children.
            // Example: a device that was dirty before the call is marked dirty again afterwards,
            // while a clean device stays as the applies leave it.
            bool dirty = IsDirty;
            ApplyChanges();
            ApplyChangesForChildren();
            if (dirty)
                SetDirtyFlag();
        }

        public void ApplyDatasets()
        {
            // Each call replaces the whole array, so an empty collection is written as an empty
            // array, not as null.
            Entity.DataSets = DataSets.Select(ds => ds.Entity).ToArray();
        }

        public void ApplyComParameters()
        {
            Entity.ComParameters = ComParameters.Select(cp => cp.Entity).ToArray();
        }

        public void ApplyBusInterfaces()
        {
            Entity.BusInterfaces = BusInterfaces.Select(bi => bi.Entity).ToArray();
        }

        public void ApplyChangesForChildren()
        {
            // Requires TargetDevice, LBus2Config and its TdbVersion to be set. SaveDevice creates
            // a missing TdbVersion, but ApplyAllChangesKeepDirty does not.
            TargetDevice.ApplyChanges();
            LBus2Config.TdbVersion.ApplyChanges();
            LBus2Config.ApplyChanges();
            foreach (IoMappingContainer iom in LBus2Config.IoMappings)
            {
                iom.ApplyChanges();
                foreach (ElementMappingContainer emc in iom.ElementMappings)
                {
                    emc.ApplyChanges();
                }
            }
            foreach (SafeIoMappingContainer siom in LBus2Config.SafeIoMappings)
            {
                siom.ApplyChanges();
                foreach (SafeElementMappingContainer semc in siom.SafeElementMappings)
                {
                    semc.ApplyChanges();
                }
            }
            foreach (ComParameterContainer cpc in ComParameters)
            {
                cpc.ApplyChanges();
            }
            // Data sets must come before bus interfaces, because the port type chosen here for a
            // diagnostic data set is copied into its telegrams further down.
            foreach (DataSetContainer dsc in DataSets)
            {
                foreach (ElementContainer ec in dsc.Elements)
                {
                    ec.ApplyChanges();
                }
                // A diagnostic data set gets TCNornmalDesign when the target device is SIL0, and
                // TCEnsReady for any other type, including SIL2 and NotSet. The port type is set
                // before dsc.ApplyChanges so that it reaches the entity.
                if (dsc.IsDiagnostic)
                {
                    if (TargetDevice.Type.CompareTo(Milatix.LionFramework.Data.Trdp.TargetDevice.SIL0) == 0)
                    {
                        dsc.DiagPortType = DiagnosticPortType.TCNornmalDesign;
                    }
                    else
                    {
                        dsc.DiagPortType = DiagnosticPortType.TCEnsReady;
                    }
                }
                dsc.ApplyChanges();
            }
            foreach (BusInterfaceContainer bic in BusInterfaces)
            {
                foreach (TelegramContainer tc in bic.Telegrams)
                {
                    foreach (SourceContainer sc in tc.Sources)
                    {
                        sc.ApplyChanges();
                    }
                    foreach (DestinationContainer dc in tc.Destinations)
                    {
                        dc.ApplyChanges();
                    }
                    if (tc.MDParameter != null)
                    {
                        tc.MDParameter.ApplyChanges();
                    }
                    if (tc.PDParameter != null)
                    {
                        tc.PDParameter.ApplyChanges();
                    }

                    // Only a telegram whose DataSetId names a data set flagged IsDiagnostic takes
                    // a port type; other telegrams keep theirs.
                    DataSetContainer ds = DataSets.FirstOrDefault(x => x.Id == tc.DataSetId && x.IsDiagnostic);
                    if (ds != null)
                    {
                        // The telegram stores the data set's diagnostic port type as its number.
                        tc.DiagPortType = (uint)ds.DiagPortType;
                    }

                    tc.ApplyChanges();
                }

                bic.TrdpProcess.ApplyChanges();
                bic.MDComParameter.ApplyChanges();
                bic.PDComParameter.ApplyChanges();
                bic.ApplyChanges();
            }
        }

        /// <summary>
        /// Zeroes both stored checksums and sets IsDirtySafetyCSum; requires
        /// LBus2Config.FileProtection to be set. Nothing in this class recomputes the checksums.
        /// </summary>
        public void ResetSafetyChecksum()
        {
            IsDirtySafetyCSum = true;
            LBus2Config.FileProtection.SafetyChecksum = 0;
            LBus2Config.FileProtection.Sil0Checksum = 0;
        }

        public void AddDataSet(DataSetContainer dataset)
        {
            // Each child added to a collection gets OnIsDirtyChanged, so an edit in it marks the
            // device dirty. Every remove or replace path below takes the handler off again, so a
            // child that is no longer in the device cannot dirty it.
            dataset.IsDirtyChanged += OnIsDirtyChanged;
            DataSets.Add(dataset);
            SetDirtyFlag();
        }

        public void UpdateDataSet(DataSetContainer oldDataset, DataSetContainer newDataset)
        {
            // The new data set takes the old one's index, keeping the order, and also takes its
            // IsDiagnostic flag. An old data set that is not in the list leaves everything
            // unchanged.
            int idx = DataSets.IndexOf(oldDataset);
            if (idx >= 0)
            {
                DataSets[idx].IsDirtyChanged -= OnIsDirtyChanged;
                newDataset.IsDirtyChanged += OnIsDirtyChanged;
                newDataset.IsDiagnostic = oldDataset.IsDiagnostic;
                DataSets[idx] = newDataset;
                SetDirtyFlag();
            }
        }

        public void RemoveDataSet(DataSetContainer dataset)
        {
            // Removing the diagnostic data set first clears DiagnosticDataset, which stores 0 as
            // the diagnostic data set id.
            if (dataset == DiagnosticDataset)
            {
                DiagnosticDataset = null;
            }
            dataset.IsDirtyChanged -= OnIsDirtyChanged;
            DataSets.Remove(dataset);
            SetDirtyFlag();
        }

        public void RemoveAllDataSets()
        {
            // Resets the diagnostic data set first, as RemoveDataSet does.
            DiagnosticDataset = null;
            foreach (DataSetContainer dsc in DataSets)
            {
                dsc.IsDirtyChanged -= OnIsDirtyChanged;
            }
            DataSets.Clear();
            SetDirtyFlag();
        }

        public void AddComParameter(ComParameterContainer comParam)
        {
            comParam.IsDirtyChanged += OnIsDirtyChanged;
            ComParameters.Add(comParam);
            SetDirtyFlag();
        }

        public void UpdateComParameter(ComParameterContainer oldComParam, ComParameterContainer newComParam)
        {
            // Same replace-in-place rule as UpdateDataSet, without an IsDiagnostic flag to carry
            // over.
            int idx = ComParameters.IndexOf(oldComParam);
            if (idx >= 0)
            {
                ComParameters[idx].IsDirtyChanged -= OnIsDirtyChanged;
                newComParam.IsDirtyChanged += OnIsDirtyChanged;
                ComParameters[idx] = newComParam;
                SetDirtyFlag();
            }
        }

        public void RemoveComParameter(ComParameterContainer comParam)
        {
            comParam.IsDirtyChanged -= OnIsDirtyChanged;
            ComParameters.Remove(comParam);
            SetDirtyFlag();
        }

        public void RemoveAllComParameters()
        {
            foreach (ComParameterContainer cpc in ComParameters)
            {
                cpc.IsDirtyChanged -= OnIsDirtyChanged;
            }
            ComParameters.Clear();
            SetDirtyFlag();
        }

        public void AddBusInterface(BusInterfaceContainer busInterface)
        {
            busInterface.IsDirtyChanged += OnIsDirtyChanged;
            BusInterfaces.Add(busInterface);
            SetDirtyFlag();
        }

        public void RemoveBusInterface(BusInterfaceContainer busInterface)
        {
            busInterface.IsDirtyChanged -= OnIsDirtyChanged;
            BusInterfaces.Remove(busInterface);
            SetDirtyFlag();
        }

        public void RemoveAllBusInterfaces()
        {
            foreach (BusInterfaceContainer bic in BusInterfaces)
            {
                bic.IsDirtyChanged -= OnIsDirtyChanged;
            }
            BusInterfaces.Clear();
            SetDirtyFlag();
        }

        public void UpdateBusInterface(BusInterfaceContainer oldBusinterface, BusInterfaceContainer newBusinterface)
        {
            int idx = BusInterfaces.IndexOf(oldBusinterface);
            if (idx >= 0)
            {
                BusInterfaces[idx].IsDirtyChanged -= OnIsDirtyChanged;
                newBusinterface.IsDirtyChanged += OnIsDirtyChanged;
                BusInterfaces[idx] = newBusinterface;
                SetDirtyFlag();
            }
        }

        public void AddTargetDevice(Milatix.LionFramework.Data.Trdp.TargetDevice tdType)
        {
            TargetDeviceType tds = new TargetDeviceType();
            tds.Type = tdType;
            // TargetDevice is assigned before SetTargetDeviceVersion because that method picks the
            // version from TargetDevice.Type, not from its argument.
            TargetDevice = new TargetDeviceContainer(tds);
            SetTargetDeviceVersion(tdType);
            TargetDevice.ApplyChanges();
        }

        public void UpdateTargetDevice()
        {
            // Only version 0.0 counts as unset and is filled from the app properties.
            if (TargetDevice.MajorVersion.Equals((byte)0))
            {
                if (TargetDevice.MinorVersion.Equals((byte)0))
                {
                    // The device is marked dirty because the filled-in version is not yet in the
                    // entity.
                    SetTargetDeviceVersion(TargetDevice.Type);
                    SetDirtyFlag();
                }
            }
        }

        private void SetTargetDeviceVersion(Milatix.LionFramework.Data.Trdp.TargetDevice tdType)
        {
            AppProperties appProperties = ServiceLocator.Instance.Resolve<AppProperties>();
            // SIL2 takes the SIL2 versions from AppProperties, and every other type, including
            // SIL0 and NotSet, takes the SIL0 ones. Only the first byte from BitConverter.GetBytes
            // is kept, which on a little-endian machine is the lowest byte: a stored 258 gives
            // version 2.
            if (!TargetDevice.Type.Equals(Milatix.LionFramework.Data.Trdp.TargetDevice.SIL2))
            {
                TargetDevice.MajorVersion = BitConverter.GetBytes(appProperties.MajorVersionSil0)[0];
                TargetDevice.MinorVersion = BitConverter.GetBytes(appProperties.MinorVersionSil0)[0];
            }
            else
            {
                TargetDevice.MajorVersion = BitConverter.GetBytes(appProperties.MajorVersionSil2)[0];
                TargetDevice.MinorVersion = BitConverter.GetBytes(appProperties.MinorVersionSil2)[0];
            }
        }

        private void OnIsDirtyChanged(bool dirtyChanged)
        {
            // Only a child turning dirty is passed on; a child becoming clean leaves the device's
            // flag alone.
            if (dirtyChanged)
            {
                SetDirtyFlag();
            }
        }

        private void OnContentChanged(bool obj)
        {
            if (ContentChanged != null)
            {
                ContentChanged(obj);
            }
        }

        #endregion
    }
}
