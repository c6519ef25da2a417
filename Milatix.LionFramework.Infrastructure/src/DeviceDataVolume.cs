using System.Collections.Generic;
using System.Linq;

namespace Milatix.LionFramework.Infrastructure
{
    /// <summary>
    /// The L-Bus² data volume of one I/O device: its input and output data areas and its diagnostic
    /// lengths (DED with the input, DAD with the output), all given in bits.
    /// </summary>
    public class DeviceDataVolume
    {
        public DeviceDataVolume(ushort input2Byte, ushort input1Byte, ushort input1Bit, ushort output1Byte, ushort output2Byte, ushort output1Bit, ushort dedLengthBits, ushort dadLengthBits)
        {
            InputByteLength = BitsToBytes(input2Byte + input1Byte + input1Bit + dedLengthBits);
            OutputByteLength = BitsToBytes(output1Byte + output2Byte + output1Bit + dadLengthBits);
        }

        public string OrderNumber { get; set; }

        public ushort TypeID { get; set; }

        /// <summary>"SiLevel0" or "SiLevel2" (EAModuleHelper.CalculationDataVolume).</summary>
        public string SafetyLevel { get; set; }

        public ushort InputByteLength { get; private set; }

        public ushort OutputByteLength { get; private set; }

        private static ushort BitsToBytes(int bits)
        {
            return (ushort)((bits + 7) / 8);
        }
    }

    /// <summary>
    /// The data volumes of all devices of a station; ByteLengthTotal decides its reaction-time class
    /// (EAModuleHelper.CheckExpansionStage).
    /// </summary>
    public class DeviceDataVolumeContainer
    {
        public DeviceDataVolumeContainer(List<DeviceDataVolume> deviceDataVolumes)
        {
            DeviceDataVolumes = deviceDataVolumes;
        }

        public List<DeviceDataVolume> DeviceDataVolumes { get; private set; }

        public int ByteLengthTotal
        {
            get { return DeviceDataVolumes.Sum(dv => EAModuleHelper.CalculationDataVolume(dv.SafetyLevel, dv)); }
        }
    }
}
