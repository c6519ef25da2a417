/*
 * Only Slot, DeviceID and Parameter pass between this container and its LBus2Device entity,
 * through OnReadFromEntity and OnWriteToEntity. Everything else is set from outside and kept only
 * in memory. Of the three, only a change to Parameter marks the container dirty.
 */
using System.Collections.Generic;
using System.Linq;
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Content;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Container
{
    /// <summary>
    /// One I/O module on the L-Bus: slot, device id and 16-byte parameter string come from the
    /// file; name, image, I/O items and filter constants are filled from the LDD catalogue
    /// (Helper.IoModuleHelper) and are not stored. The file (and the TRDP to TDB converter) holds the
    /// parameter packed, "0x0301…"; Parameter holds it as EAModuleHelper writes it, " 0x03 0x01 …".
    /// </summary>
    public class LBus2DeviceContainer : EntityContainerBase<LBus2Device>
    {
        private byte _slot;
        private ushort _deviceId;
        private string _parameter;

        public LBus2DeviceContainer(LBus2Device device) : base(device)
        {
            // The lists start empty and have no setter outside the class, so callers fill these
            // same instances.
            FilterConstantTitle = new List<string>();
            FilterConstantList = new List<EAFilterConstant>();
            ListInputs = new List<LBus2DeviceDataItem>();
            ListOutputs = new List<LBus2DeviceDataItem>();
            Init();
        }

        #region persisted
        public byte Slot
        {
            get { return _slot; }
            // A Slot change also notifies SlotIdent, since that text is built from Slot. Changes
            // to Slot or DeviceID do not set the dirty flag.
            set
            {
                if (value != _slot)
                {
                    _slot = value;
                    OnPropertyChanged("Slot");
                    OnPropertyChanged("SlotIdent");
                }
            }
        }

        public ushort DeviceID
        {
            get { return _deviceId; }
            set
            {
                if (value != _deviceId)
                {
                    _deviceId = value;
                    OnPropertyChanged("DeviceID");
                }
            }
        }

        public string Parameter
        {
            get { return _parameter; }
            set
            {
                if (value != _parameter)
                {
                    _parameter = value;
                    OnPropertyChanged("Parameter");
                    SetDirtyFlag();
                }
            }
        }
        #endregion

        #region from the LDD
        /// <summary>
        /// Name is an auto-property, so changing it raises no PropertyChanged and SlotIdent is not
        /// refreshed.
        /// </summary>
        public string Name { get; set; }
        public string ImagePath { get; set; }
        public string Category { get; set; }
        public bool IsSdtModule { get; set; }
        public bool IsExistFilterConfigData { get; set; }
        public int FilterConfigAreaCount { get; set; }
        public List<string> FilterConstantTitle { get; private set; }
        public List<EAFilterConstant> FilterConstantList { get; private set; }
        public ushort InputByteLength { get; set; }
        public ushort OutputByteLength { get; set; }
        public List<LBus2DeviceDataItem> ListInputs { get; private set; }
        public List<LBus2DeviceDataItem> ListOutputs { get; private set; }
        #endregion

        /// <summary>
        /// With both lengths at 0, neither IsInputOnly nor IsOutputOnly is true; the same holds
        /// when both are above 0.
        /// </summary>
        public bool IsInputOnly => InputByteLength > 0 && OutputByteLength == 0;

        public bool IsOutputOnly => OutputByteLength > 0 && InputByteLength == 0;

        /// <summary>
        /// Slot 3 holding "DI 16" gives "3 (DI 16)".
        /// </summary>
        public string SlotIdent => string.Format("{0} ({1})", Slot, Name);

        public override string ToString() => SlotIdent;

        protected override void OnReadFromEntity()
        {
            Slot = Entity.Slot;
            DeviceID = Entity.DeviceID;
            // Written to the field, not through the setter, so reading the entity raises no
            // Parameter change and does not mark the container dirty. The packed hex text is
            // parsed to bytes and rebuilt in the spaced form.
            _parameter = Entity.Parameter == null ? null : EAModuleHelper.ConvertParam2String(EAModuleHelper.ConvertHexStringToByte(Entity.Parameter));
        }

        protected override void OnWriteToEntity()
        {
            Entity.Slot = Slot;
            Entity.DeviceID = DeviceID;
            // Strips every " 0x" separator and puts a single "0x" in front. For example, " 0x03
            // 0x0a" becomes "030a", is upper-cased to "030A", and ends as "0x030A".
            Entity.Parameter = Parameter == null ? null : "0x" + Parameter.Replace(" 0x", "").ToUpper();
        }
    }
}
