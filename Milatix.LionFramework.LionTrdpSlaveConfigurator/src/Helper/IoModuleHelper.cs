using System;
using System.Collections.Generic;
using System.Linq;
using Milatix.LionFramework.Data.Enum;
using Milatix.LionFramework.Data.Model;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Container;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Content;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Helper
{
    /// <summary>
    /// Fills an L-Bus device from its LDD catalogue entry: the I/O items of its data areas and the
    /// filter configuration areas with their choices (same rules as the MVB slave's I/O modules).
    /// </summary>
    public static class IoModuleHelper
    {
        /// <summary>
        /// One title per configuration area (its filter name) and the filter choices for the
        /// module's unit; a module without configuration areas gets one generic "Filter" title.
        /// </summary>
        public static void UpdateIoModuleConfigDataStructure(IoDevice ioDevice, LBus2DeviceContainer lbus2Device)
        {
            var configData = ioDevice.Io.DataStructure.ConfigData;
            lbus2Device.FilterConstantTitle.Clear();
            lbus2Device.FilterConstantList.Clear();

            if (configData != null && configData.ConfigArea.Any())
            {
                lbus2Device.IsExistFilterConfigData = true;
                lbus2Device.FilterConfigAreaCount = configData.ConfigArea.Count;
                foreach (var configArea in configData.ConfigArea)
                {
                    lbus2Device.FilterConstantTitle.Add(string.IsNullOrEmpty(configArea.Filter) ? "Filter" : configArea.Filter);
                }
                lbus2Device.FilterConstantList.AddRange(FilterConstants(configData.Unit));
                return;
            }

            lbus2Device.IsExistFilterConfigData = false;
            lbus2Device.FilterConfigAreaCount = 0;
            lbus2Device.FilterConstantTitle.Add("Filter");
            lbus2Device.FilterConstantList.AddRange(FilterConstants(configData?.Unit));
        }

        /// <summary>
        /// The choices of a filter byte. Byte 1 is the module's own filter (the value a stored 0
        /// is replaced by); the others set a fixed filter time in the module's unit.
        /// </summary>
        private static IEnumerable<EAFilterConstant> FilterConstants(string unit)
        {
            unit = string.IsNullOrEmpty(unit) ? "ms" : unit;
            yield return new EAFilterConstant("Filter (module default)", 1, -1);
            short[] times = { 0, 1, 3, 10, 20 };
            for (int i = 0; i < times.Length; i++)
            {
                yield return new EAFilterConstant(times[i] + " " + unit, (byte)(i + 2), times[i]);
            }
        }

        /// <summary>
        /// Expands each data area into Multiplicity items of BitLength bits at BitOffset +
        /// i·BitLength, first and last marked as group edges, and sets the byte lengths of inputs
        /// and outputs. The summed process and diagnostic data must fit the module's timing data.
        /// </summary>
        public static void UpdateIoModuleDataStructure(IoDevice ioDevice, LBus2DeviceContainer lbus2Device)
        {
            lbus2Device.ListInputs.Clear();
            lbus2Device.ListOutputs.Clear();
            int inBits = 0, outBits = 0, inDiag = 0, outDiag = 0, inEnd = 0, outEnd = 0;

            foreach (var dataArea in ioDevice.Io.DataStructure.DataArea)
            {
                LBus2DeviceItemType itemType;
                if (!TryGetItemType(dataArea, out itemType))
                    continue;
                bool isInput = LBus2DeviceDataItem.IsTypeInput(itemType);
                int total = dataArea.BitLength * dataArea.Multiplicity;
                switch (dataArea.Type)
                {
                    case DataAreaTypes.Input: inBits += total; break;
                    case DataAreaTypes.Output: outBits += total; break;
                    case DataAreaTypes.InputDiag: inDiag += total; break;
                    case DataAreaTypes.OutputDiag: outDiag += total; break;
                }

                for (int i = 0; i < dataArea.Multiplicity; i++)
                {
                    var item = new LBus2DeviceDataItem(lbus2Device, (ushort)(dataArea.BitOffset + i * dataArea.BitLength), (ushort)dataArea.BitLength, itemType)
                    {
                        bIsFirstOfGroup = i == 0,
                        bIsLastOfGroup = i + 1 == dataArea.Multiplicity
                    };
                    (isInput ? lbus2Device.ListInputs : lbus2Device.ListOutputs).Add(item);
                }
                int end = dataArea.BitOffset + total;
                if (isInput) inEnd = Math.Max(inEnd, end); else outEnd = Math.Max(outEnd, end);
            }

            var timing = ioDevice.Io.IoTiming;
            if (timing.PEDLength * 8 < inBits)
                throw new Exception("PED Number mismatch");
            if (timing.PADLength * 8 < outBits)
                throw new Exception("PAD Number mismatch");
            if (timing.DEDLength * 8 < inDiag)
                throw new Exception("DED Number mismatch");
            if (timing.DADLength * 8 < outDiag)
                throw new Exception("DAD Number mismatch");

            lbus2Device.InputByteLength = (ushort)((inEnd + 7) / 8);
            lbus2Device.OutputByteLength = (ushort)((outEnd + 7) / 8);
        }

        /// <summary>
        /// Byte-handled areas are analogue values, bit-handled ones digital; diagnostic areas keep
        /// their direction. Other area types carry no mappable I/O.
        /// </summary>
        private static bool TryGetItemType(DataArea dataArea, out LBus2DeviceItemType itemType)
        {
            bool isByte = dataArea.Handling == DataStructureUnit.Byte;
            switch (dataArea.Type)
            {
                case DataAreaTypes.Input:
                    itemType = isByte ? LBus2DeviceItemType.InputAnalogue : LBus2DeviceItemType.InputDigital;
                    return true;
                case DataAreaTypes.Output:
                    itemType = isByte ? LBus2DeviceItemType.OutputAnalogue : LBus2DeviceItemType.OutputDigital;
                    return true;
                case DataAreaTypes.InputDiag:
                    itemType = LBus2DeviceItemType.InputDiag;
                    return true;
                case DataAreaTypes.OutputDiag:
                    itemType = LBus2DeviceItemType.OutputDiag;
                    return true;
                default:
                    itemType = LBus2DeviceItemType.InputUnused;
                    return false;
            }
        }
    }
}
