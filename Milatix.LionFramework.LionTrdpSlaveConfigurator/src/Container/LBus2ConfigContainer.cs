/*
 * Wraps an LBus2Config entity for editing as bindable collections of module information, I/O
 * mappings, safe I/O mappings, LBus2 devices and diagnostics, plus TDB version and file protection
 * containers. OnReadFromEntity wraps each part of the entity, resolving every stored device
 * against the LDD data provider, and OnWriteToEntity turns each collection back into an array on
 * the entity. Every add, replace and remove helper moves the shared OnIsDirtyChanged handler
 * between children and marks the configuration dirty. A child turning dirty therefore sets this
 * container's flag and raises ContentChanged. Module information is kept unique by ModuleId and
 * diagnostics by DatasetId.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Milatix.LionFramework.Data.Model;
using Milatix.LionFramework.Data.Provider.Interface;
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Helper;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Container {
    public class LBus2ConfigContainer : EntityContainerBase<LBus2Config>
    {
        #region Constructor
        public LBus2ConfigContainer(LBus2Config config)
            : base(config)
        {
            // The collections must exist before the entity is read, since OnReadFromEntity fills
            // them through the Add methods.
            ModuleInformationColl = new ObservableCollection<ModuleInformationContainer>();
            IoMappings = new ObservableCollection<IoMappingContainer>();
            SafeIoMappings = new ObservableCollection<SafeIoMappingContainer>();
            LBus2Devices = new ObservableCollection<LBus2DeviceContainer>();
            Diagnostics = new ObservableCollection<DiagnosticsContainer>();

            Init();
        }
        #endregion

        #region Fields

        private FileProtectionContainer _fileProtection;

        private TdbVersionContainer _tdbVersion;

        #endregion

        #region Properties

        public FileProtectionContainer FileProtection
        {
            get { return _fileProtection; }
            set
            {
                if (value != _fileProtection)
                {
                    // Moving the handler from the old container to the new one means only the
                    // current container can mark this configuration dirty.
                    if (_fileProtection != null)
                        _fileProtection.IsDirtyChanged -= OnIsDirtyChanged;

                    _fileProtection = value;

                    if (_fileProtection != null)
                        _fileProtection.IsDirtyChanged += OnIsDirtyChanged;

                    OnPropertyChanged("FileProtection");
                }
            }
        }

        public TdbVersionContainer TdbVersion
        {
            get { return _tdbVersion; }
            set
            {
                if (value != _tdbVersion)
                {
                    if (_tdbVersion != null)
                        _tdbVersion.IsDirtyChanged -= OnIsDirtyChanged;

                    _tdbVersion = value;

                    if (_tdbVersion != null)
                        _tdbVersion.IsDirtyChanged += OnIsDirtyChanged;

                    OnPropertyChanged("TdbVersion");
                }
            }
        }

        public ObservableCollection<ModuleInformationContainer> ModuleInformationColl { get; private set; }

        public ObservableCollection<IoMappingContainer> IoMappings { get; private set; }

        public ObservableCollection<SafeIoMappingContainer> SafeIoMappings { get; private set; }

        public ObservableCollection<LBus2DeviceContainer> LBus2Devices { get; private set; }

        public ObservableCollection<DiagnosticsContainer> Diagnostics { get; private set; }
        #endregion

        #region Overrides of EntityContainerBase

        protected override void OnReadFromEntity()
        {
            // Both are optional in the file; a file without them gets empty ones.
            TdbVersion = new TdbVersionContainer(Entity.TdbVersion ?? new TdbVersion());
            FileProtection = new FileProtectionContainer(Entity.FileProtection ?? new FileProtection());

		    // Children are loaded in this order: diagnostics, module information, I/O mappings,
		    // LBus2 devices, then safe I/O mappings. Each goes through its Add method, so loading
		    // also subscribes handlers and sets the dirty flag.
		    if (Entity.Diagnostics != null && Entity.Diagnostics.Count() > 0)
                Entity.Diagnostics.ToList().ForEach(d => AddDiagnostics(new DiagnosticsContainer(d)));

            if (Entity.ModuleInformations != null && Entity.ModuleInformations.Count() > 0)
                Entity.ModuleInformations.ToList().ForEach(mi => AddModuleInformation(new ModuleInformationContainer(mi)));

            if (Entity.IoMappings != null && Entity.IoMappings.Count() > 0)
                Entity.IoMappings.ToList().ForEach(iom => AddIoMapping(new IoMappingContainer(iom)));

            if(Entity.LBus2Devices != null)
                foreach (var device in Entity.LBus2Devices)
                {
                    // Devices are rebuilt from the LDD by ID rather than wrapped directly. The
                    // TargetDevice value -1 skips adding module information, and a device whose ID
                    // has no LDD match is left out because the false result is ignored.
                    LoadSingleLBus2DeviceFromLDD(device.DeviceID, device.Slot, device.Parameter, (TargetDevice)(-1));
                }

            if (Entity.SafeIoMappings != null && Entity.SafeIoMappings.Count() > 0)
                Entity.SafeIoMappings.ToList().ForEach(siom => AddSafeIoMapping(new SafeIoMappingContainer(siom)));
        }

        protected override void OnWriteToEntity()
        {
            // TdbVersion and FileProtection get ApplyChanges before their entities are taken; each
            // collection becomes a new array in its current order.
            TdbVersion.ApplyChanges();
            Entity.TdbVersion = TdbVersion.Entity;
            FileProtection.ApplyChanges();
            Entity.FileProtection = FileProtection.Entity;
            Entity.IoMappings = IoMappings.Select(iom => iom.Entity).ToArray();
            Entity.LBus2Devices = LBus2Devices.Select(device => device.Entity).ToArray();
            Entity.ModuleInformations = ModuleInformationColl.Select(mi => mi.Entity).ToArray();
            Entity.SafeIoMappings = SafeIoMappings.Select(siom => siom.Entity).ToArray();
            Entity.Diagnostics = Diagnostics.Select(d => d.Entity).ToArray();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Looks the module ID up among the LDD's IoDevice entries and builds an
        /// LBus2DeviceContainer from that device's name, image, safety level and category.
        /// IoModuleHelper then fills in its structures, and the container is appended with
        /// AddLBus2Device. Returns false, adding nothing, when no device matches or the match has
        /// no Io; otherwise returns true.
        /// </summary>
        public bool LoadSingleLBus2DeviceFromLDD(ushort moduleId, byte slot, string parameter, TargetDevice tdType)
        {
            var service = ServiceLocator.Instance.Resolve<ILddDataProvider>();
            var ioDevices = new List<IoDevice>();
            service.GetAllDevices().Where(d => d is IoDevice).ToList().ForEach(i => ioDevices.Add(i as IoDevice));

            IoDevice ioDevice = null;
            try
            {
                // Ids are strings, so only those that parse as a ushort can match. An Id of
                // "70000" or "abc" fails TryParse and is skipped, and the first match in provider
                // order wins.
                ioDevice = ioDevices.Find(x => { ushort id; return ushort.TryParse(x.Id, out id) && id == moduleId; });
            }
            catch (Exception ex)
            {
                return false;
            }

            if (ioDevice == null)
                return false;

            if (ioDevice.Io == null)
                return false;
           
            var lbus2Device = new LBus2DeviceContainer(new LBus2Device { DeviceID = moduleId, Slot = slot, Parameter = parameter });
            lbus2Device.Name = ioDevice.Name;
            lbus2Device.ImagePath = ioDevice.Image;
            // Any nonzero SafetyLevel sets IsSdtModule.
            lbus2Device.IsSdtModule = (int)ioDevice.SafetyLevel != 0;
            lbus2Device.Category = ioDevice.Category;

            IoModuleHelper.UpdateIoModuleConfigDataStructure(ioDevice, lbus2Device);

            // Add filter constant bytes if necessary.
            if (lbus2Device.IsExistFilterConfigData)
            {
                // The buffer is 16 bytes; ConvertString2Param fills it from the stored parameter
                // string when one exists.
                var parameterBytes = new byte[16];
                // A module without stored parameters (IODB import, a file without them) starts from zero bytes.
                if (lbus2Device.Parameter != null)
                    EAModuleHelper.ConvertString2Param(lbus2Device.Parameter, ref parameterBytes);

                var updatedParameterBytes = EAModuleHelper.ReplaceFilterConstantBytes(parameterBytes);

                // Parameter is only rewritten when replacing the filter constant bytes changes the
                // string form. A module whose bytes already match keeps its stored text.
                if (EAModuleHelper.ConvertParam2String(parameterBytes) != EAModuleHelper.ConvertParam2String(updatedParameterBytes))
                    lbus2Device.Parameter = EAModuleHelper.ConvertParam2String(updatedParameterBytes);
            }

            // ApplyChanges runs here, after the parameter step, and again after the data structure
            // and module-info steps, so both stages are applied before the device is added.
            lbus2Device.ApplyChanges();

            IoModuleHelper.UpdateIoModuleDataStructure(ioDevice, lbus2Device);

            // -1 is the value passed when reading from the entity. Any other TargetDevice also
            // adds a ModuleInformation for this device, which AddModuleInformation ignores if that
            // ModuleId is already listed.
            if (!tdType.Equals((TargetDevice)(-1)))
                LoadSingleModuleInfoLBus2DeviceFromLDD(ioDevice, moduleId);

            lbus2Device.ApplyChanges();

            AddLBus2Device(lbus2Device);

            return true;
        }

        /// <summary>
        /// The device is subscribed before it is added, so its later changes mark the configuration
        /// dirty.
        /// </summary>
        public void AddLBus2Device(LBus2DeviceContainer device)
        {
            device.IsDirtyChanged += OnIsDirtyChanged;
            LBus2Devices.Add(device);
            SetDirtyFlag();
        }

        public void RemoveLBus2Device(LBus2DeviceContainer device)
        {
            device.IsDirtyChanged -= OnIsDirtyChanged;
            // The dirty flag is set even when the device was not in the list.
            LBus2Devices.Remove(device);
            SetDirtyFlag();
        }

        public void RemoveAllLBus2Devices()
        {
            foreach (var device in LBus2Devices)
                device.IsDirtyChanged -= OnIsDirtyChanged;

            LBus2Devices.Clear();
            SetDirtyFlag();
        }

        public void AddIoMapping(IoMappingContainer ioMapping)
        {
            ioMapping.IsDirtyChanged += OnIsDirtyChanged;
            IoMappings.Add(ioMapping);
            SetDirtyFlag();
        }

        public void UpdateIoMapping(IoMappingContainer oldIoMapping, IoMappingContainer newIoMapping)
        {
            // Replaces in place to keep the mapping's position. If the old mapping is not in the
            // list, everything stays unchanged, including the dirty flag.
            var index = IoMappings.IndexOf(oldIoMapping);
            if (index >= 0)
            {
                IoMappings[index].IsDirtyChanged -= OnIsDirtyChanged;
                newIoMapping.IsDirtyChanged += OnIsDirtyChanged;
                IoMappings[index] = newIoMapping;
                SetDirtyFlag();
            }
        }

        public void RemoveIoMapping(IoMappingContainer ioMapping)
        {
            ioMapping.IsDirtyChanged -= OnIsDirtyChanged;
            IoMappings.Remove(ioMapping);
            SetDirtyFlag();
        }

        public void RemoveAllIoMappings()
        {
            // Detaching first means the cleared mappings can no longer set this container dirty.
            foreach (var iom in IoMappings)
                iom.IsDirtyChanged -= OnIsDirtyChanged;

            IoMappings.Clear();
            SetDirtyFlag();
        }

        public void AddSafeIoMapping(SafeIoMappingContainer safeIoMapping)
        {
            safeIoMapping.IsDirtyChanged += OnIsDirtyChanged;
            SafeIoMappings.Add(safeIoMapping);
            SetDirtyFlag();
        }

        public void UpdateSafeIoMapping(SafeIoMappingContainer oldSafeIoMapping, SafeIoMappingContainer newSafeIoMapping)
        {
            var index = SafeIoMappings.IndexOf(oldSafeIoMapping);
            if (index >= 0)
            {
                // Same in-place replacement as UpdateIoMapping, keeping the safe mapping's index.
                SafeIoMappings[index].IsDirtyChanged -= OnIsDirtyChanged;
                newSafeIoMapping.IsDirtyChanged += OnIsDirtyChanged;
                SafeIoMappings[index] = newSafeIoMapping;
                SetDirtyFlag();
            }
        }

        public void RemoveSafeIoMapping(SafeIoMappingContainer safeIoMapping)
        {
            safeIoMapping.IsDirtyChanged -= OnIsDirtyChanged;
            SafeIoMappings.Remove(safeIoMapping);
            SetDirtyFlag();
        }

        public void RemoveAllSafeIoMappings()
        {
            foreach (var siom in SafeIoMappings)
                siom.IsDirtyChanged -= OnIsDirtyChanged;

            SafeIoMappings.Clear();
            SetDirtyFlag();
        }

        /// <summary>
        /// Searches the power-supply list first and the bus couplers only when no power supply
        /// matches; an empty power-supply list goes straight to the bus couplers. A match becomes a
        /// ModuleInformation with order number, module ID and name, added through
        /// AddModuleInformation. Returns whether any device matched, even if that ModuleId was
        /// already listed and nothing was added.
        /// </summary>
        public bool LoadSingleModuleInformationFromLDD(ushort moduleId, List<BusCouplerDevice> bc, List<PowerSupplyDevice> psDevices)
        {
            var foundDevice = false;
            object dev = null;
            if (psDevices.Any())
            {
                // As in the device lookup, only Ids that parse as a ushort equal to moduleId
                // match.
                dev = psDevices.Find(x => { ushort id; return ushort.TryParse(x.Id, out id) && id == moduleId; });
            }

            var moduleInfo = new ModuleInformation();

            if (dev == null)
            {
                dev = bc.Find(x => { ushort id; return ushort.TryParse(x.Id, out id) && id == moduleId; });
                if (dev != null && dev is BusCouplerDevice)
                {
                    moduleInfo.ArticleNumber = (dev as BusCouplerDevice).OrderNumber;
                    moduleInfo.ModuleId = moduleId;
                    moduleInfo.Description = (dev as BusCouplerDevice).Name;
                    foundDevice = true;
                }
            }
            else
            {
                if (dev is PowerSupplyDevice)
                {
                    moduleInfo.ArticleNumber = (dev as PowerSupplyDevice).OrderNumber;
                }
                moduleInfo.ModuleId = moduleId;
                moduleInfo.Description = (dev as PowerSupplyDevice).Name;
                foundDevice = true;
            }

            if (foundDevice)
            {
                var moduleInformation = new ModuleInformationContainer(moduleInfo);
                moduleInformation.ApplyChanges();
                AddModuleInformation(moduleInformation);
            }

            return foundDevice;
        }

        /// <summary>
        /// Builds the ModuleInformation from an already resolved IoDevice; a null device adds
        /// nothing and returns false.
        /// </summary>
        public bool LoadSingleModuleInfoLBus2DeviceFromLDD(IoDevice ioDevice, ushort moduleId)
        {
            var foundDevice = false;
            var moduleInfo = new ModuleInformation();
            
            if (ioDevice != null)
            {
                moduleInfo.ArticleNumber = ioDevice.OrderNumber;
                moduleInfo.ModuleId = moduleId;
                moduleInfo.Description = ioDevice.Name;
                foundDevice = true;
            }

            if (foundDevice)
            {
                var moduleInformation = new ModuleInformationContainer(moduleInfo);
                moduleInformation.ApplyChanges();
                AddModuleInformation(moduleInformation);
            }

            return foundDevice;
        }

        public void AddModuleInformation(ModuleInformationContainer moduleInfo)
        {
            // Duplicate ModuleIds are ignored: the second container is neither subscribed nor
            // added, and the dirty flag is untouched.
            if (ModuleInformationColl.FirstOrDefault(x => x.ModuleId == moduleInfo.ModuleId) == null)
            {
                moduleInfo.IsDirtyChanged += OnIsDirtyChanged;
                
                // Descriptions longer than 40 characters are cut to their first 40. For example, a
                // 45-character name loses its last 5 via Remove(40, 5).
                if (moduleInfo.Description.Length > 40)
                    moduleInfo.Description = moduleInfo.Description.Remove(40, moduleInfo.Description.Length - 40);

                ModuleInformationColl.Add(moduleInfo);
                // The list is re-sorted by ModuleId after each insert, so its order does not
                // follow the order of loading.
                ModuleInformationColl.Sort(x => x.ModuleId, true);
                SetDirtyFlag();
            }
        }

        public void RemoveAllModuleInformation()
        {
            foreach (var mi in ModuleInformationColl)
                mi.IsDirtyChanged -= OnIsDirtyChanged;

            ModuleInformationColl.Clear();
            SetDirtyFlag();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Writes only the diagnostics array to the entity, without the rest of OnWriteToEntity.
        /// </summary>
        public void ApplyDiagnostics()
        {
            Entity.Diagnostics = Diagnostics.Select(d => d.Entity).ToArray();
        }

        public void AddDiagnostics(DiagnosticsContainer diagnostics)
        {
            // A diagnostics entry whose DatasetId is already present is ignored.
            if (Diagnostics.FirstOrDefault(x => x.DatasetId == diagnostics.DatasetId) == null)
            {
                diagnostics.IsDirtyChanged += OnIsDirtyChanged;
                Diagnostics.Add(diagnostics);
                SetDirtyFlag();
            }
        }

        public void RemoveDiagnostics(uint datasetId)
        {
            // Removes by DatasetId; an unknown ID changes nothing and leaves the dirty flag alone.
            var item = Diagnostics.FirstOrDefault(x => x.DatasetId == datasetId);
            if (item != null)
            {
                item.IsDirtyChanged -= OnIsDirtyChanged;
                Diagnostics.Remove(item);
                SetDirtyFlag();
            }
        }

        public void RemoveAllDiagnostics()
        {
            foreach (var d in Diagnostics)
                d.IsDirtyChanged -= OnIsDirtyChanged;

            Diagnostics.Clear();
            SetDirtyFlag();
        }

        #endregion



		/// <summary>
		/// Raised with true whenever a subscribed child container becomes dirty. Changes made
		/// directly through the Add and Remove methods do not raise it.
		/// </summary>
		public event System.Action<bool> ContentChanged;

		private void OnIsDirtyChanged(bool dirtyChanged)
		{
			// A child becoming clean is ignored, so this handler only ever sets the container's
			// flag and never clears it.
			if (dirtyChanged) {
				SetDirtyFlag();
                if (ContentChanged != null)
                    ContentChanged(dirtyChanged);
            }
		}
	}
}
