/*
 * Writes the SDT parameters as a fixed 24-byte content block and reads them back from the same
 * offsets, so a field moved in DoProvideContent must be moved in ReadBytes as well. Source and
 * destination records share this layout and differ only in the tag each subclass passes to the
 * base constructor. Multi-byte fields go through BitConverter, so they are stored in the machine's
 * byte order.
 */
using System;

namespace Milatix.LionFramework.Data.Tdb
{
    /// <summary>
    /// SDT parameter record with CRC: Smi1 (bytes 0-3), Smi2 (4-7), Udv (8-9), RxPeriod (10-11),
    /// TxPeriod (12-13), NRxSafe (14), a zero byte (15), NGuard (16-17), two zero bytes (18-19),
    /// CmThr (20-23). Lmi is not written.
    /// </summary>
    public abstract class SdtParameter : SafeBaseTlvData
    {
        /// <summary>
        /// The tag is handed unchanged to the base; the subclasses below pass "SS" and "SD".
        /// </summary>
        protected SdtParameter(string tlvType)
            : base(tlvType)
        {
        }

        public uint Smi1 { get; set; }
        public uint Smi2 { get; set; }
        public ushort Udv { get; set; }
        public ushort RxPeriod { get; set; }
        public ushort TxPeriod { get; set; }
        public byte NRxSafe { get; set; }
        public ushort NGuard { get; set; }
        public uint CmThr { get; set; }
        public ushort Lmi { get; set; }

        public override byte[] DoProvideContent()
        {
            // A new array is zero-filled, so bytes 15, 18 and 19 stay zero without being written.
            byte[] result = new byte[24];
            BitConverter.GetBytes(this.Smi1).CopyTo(result, 0);
            BitConverter.GetBytes(this.Smi2).CopyTo(result, 4);
            BitConverter.GetBytes(this.Udv).CopyTo(result, 8);
            BitConverter.GetBytes(this.RxPeriod).CopyTo(result, 10);
            BitConverter.GetBytes(this.TxPeriod).CopyTo(result, 12);
            // NRxSafe is a single byte and is stored directly; the 16-bit NGuard therefore starts
            // at byte 16, not 15.
            result[14] = this.NRxSafe;
            BitConverter.GetBytes(this.NGuard).CopyTo(result, 16);
            BitConverter.GetBytes(this.CmThr).CopyTo(result, 20);
            return result;
        }

        public override void ReadBytes(byte[] data)
        {
            // The offsets below are relative to the content returned by ContentOf, not to the raw
            // record; content shorter than 24 bytes makes the later reads throw. ReadBytes never
            // sets Lmi, so Lmi keeps whatever value it had before.
            byte[] content = ContentOf(data);
            this.Smi1 = BitConverter.ToUInt32(content, 0);
            this.Smi2 = BitConverter.ToUInt32(content, 4);
            this.Udv = BitConverter.ToUInt16(content, 8);
            this.RxPeriod = BitConverter.ToUInt16(content, 10);
            this.TxPeriod = BitConverter.ToUInt16(content, 12);
            this.NRxSafe = content[14];
            this.NGuard = BitConverter.ToUInt16(content, 16);
            this.CmThr = BitConverter.ToUInt32(content, 20);
        }
    }

    /// <summary>
    /// "SS" record: SDT parameters of a telegram source.
    /// </summary>
    public class SourceSdtParameter : SdtParameter
    {
        public SourceSdtParameter()
            : base("SS")
        {
        }
    }

    /// <summary>
    /// "SD" record: SDT parameters of a telegram destination.
    /// </summary>
    public class DestinationSdtParameter : SdtParameter
    {
        public DestinationSdtParameter()
            : base("SD")
        {
        }
    }
}
