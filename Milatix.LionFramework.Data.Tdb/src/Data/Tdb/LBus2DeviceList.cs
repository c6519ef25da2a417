/*
 * Groups the LBus2 device table and the per-slot parameter records into one headerless run: first
 * the "LD" record, then one "LP" record for each parameter entry with content. The key set through
 * GetBytes is passed to each safe record so all of them get the same CRC variant.
 */
using Milatix.LionFramework.Infrastructure;
using System.Collections.Generic;
using System.Linq;

namespace Milatix.LionFramework.Data.Tdb
{
    public class LBus2DeviceList : BaseTlvData
    {
        public LBus2DeviceList()
            : base(string.Empty)
        {
            this.LBus2Devices = new LBus2Devices();
            this.LBus2DeviceParameters = new List<LBus2DeviceParameter>();
        }

        public LBus2Devices LBus2Devices { get; private set; }
        public List<LBus2DeviceParameter> LBus2DeviceParameters { get; private set; }
        public int TargetDeviceKey { get; set; }

        public override byte[] GetBytes(int targetDeviceKey)
        {
            TargetDeviceKey = targetDeviceKey;
            return DoProvideContent();
        }

        /// <summary>
        /// Reads the "LD" record and the "LP" records in data.
        /// </summary>
        public override void ReadBytes(byte[] data)
        {
            // Each record other than LD, whatever its tag, becomes a parameter entry; Cortex hands
            // over one record per call, so entries accumulate.
            foreach (byte[] record in SplitRecords(data, 0))
            {
                if (TagOf(record) == "LD")
                {
                    this.LBus2Devices.ReadBytes(record);
                }
                else
                {
                    LBus2DeviceParameter parameter = new LBus2DeviceParameter();
                    parameter.ReadBytes(record);
                    this.LBus2DeviceParameters.Add(parameter);
                }
            }
        }

        public override byte[] DoProvideContent()
        {
            var length = 0;

            byte[] lbusDevicesBytes = this.LBus2Devices.GetBytes(TargetDeviceKey);
            length += lbusDevicesBytes.Length;

            List<byte[]> lbusParameterBytes = new List<byte[]>();

            // Example: two entries with nonzero bytes give 72 bytes for LD (4 header, 64 content,
            // 4 CRC) plus 28 per LP record, 128 in all.
            foreach (LBus2DeviceParameter item in this.LBus2DeviceParameters)
            {
                // Parameter initialisiert alle Belegt; an entry without parameters is left out
                if (item.Parameter != null && item.Parameter.Count(p => p != 0) > 0)
                {
                    // An entry left out here is not read back, so entries with all-zero parameters
                    // are gone after a round trip.
                    byte[] itemBytes = item.GetBytes(TargetDeviceKey);
                    lbusParameterBytes.Add(itemBytes);
                    length += itemBytes.Length;
                }
            }
            
            // field-content
            byte[] result = new byte[length];
            var result_index = 0;
            lbusDevicesBytes.CopyTo(result, result_index);
            result_index += lbusDevicesBytes.Length;
            foreach (byte[] item in lbusParameterBytes)
            {
                item.CopyTo(result, result_index);
                result_index += item.Length;
            }
            return result;
        }
    }
}
