using System;

namespace Milatix.LionFramework.Data.Tdb
{
    /// <summary>
    /// A whole TDB file: the device records as TdbDevice writes them, then the "CO" Cortex record.
    /// The file has no header of its own. Both parts are written with the one TargetDeviceKey.
    /// </summary>
    public class TdbContent
    {
        public TdbContent()
        {
            this.Device = new TdbDevice();
            this.Cortex = new Cortex();
        }

        public TdbDevice Device { get; set; }
        public Cortex Cortex { get; private set; }

        /// <summary>
        /// Below 0: no target device type and no module information; 0: SIL0 versions and the
        /// SIL0 CRC; above 0: SIL2 versions and the correct CRC.
        /// </summary>
        public int TargetDeviceKey { get; set; }

        public byte[] GetBytes()
        {
            this.Cortex.TargetDeviceKey = this.TargetDeviceKey;
            return BaseTlvData.Concat(new[] { this.Device.GetBytes(this.TargetDeviceKey), this.Cortex.GetBytes(this.TargetDeviceKey) });
        }

        /// <summary>
        /// Reads what GetBytes wrote: the last record is the Cortex, the records before it belong
        /// to the device.
        /// </summary>
        public void ReadBytes(byte[] data)
        {
            var records = BaseTlvData.SplitRecords(data, 0);
            int deviceLength = data.Length;
            if (records.Count > 0 && BaseTlvData.TagOf(records[records.Count - 1]) == "CO")
            {
                byte[] cortex = records[records.Count - 1];
                deviceLength -= cortex.Length;
                this.Cortex.ReadBytes(cortex);
                this.TargetDeviceKey = this.Cortex.TargetDeviceKey;
            }
            this.Device = new TdbDevice();
            this.Device.ReadBytes(BaseTlvData.Slice(data, 0, deviceLength));
            this.Cortex.DiagnosticsList = this.Device.LBus2Config.DiagnosticsList;
        }
    }
}
