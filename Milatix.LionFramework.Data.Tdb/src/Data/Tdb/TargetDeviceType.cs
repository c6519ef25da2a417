/*
 * Holds the target device type in a "TT" record with 12 bytes of content: Type at 0-3, major and
 * minor version at 4 and 5, a 16-bit Reserved1 at 6-7 and Reserved2 at 8-11. SafeTargetDeviceType
 * writes it as a safe record with CRC; Cortex uses it and overwrites its versions before writing.
 * TargetDeviceType writes the same layout as a plain 16-byte record.
 */
using System;

namespace Milatix.LionFramework.Data.Tdb
{
    public class SafeTargetDeviceType : SafeBaseTlvData
    {
        public SafeTargetDeviceType()
            : base("TT")
        {
        }

        public uint Type { get; set; }
        public byte MajorVersion { get; set; }
        public byte MinorVersion { get; set; }
        public uint Reserved1 { get; set; }
        public uint Reserved2 { get; set; }

        public override void ReadBytes(byte[] data)
        {
            byte[] content = ContentOf(data);
            this.Type = BitConverter.ToUInt32(content, 0);
            this.MajorVersion = content[4];
            this.MinorVersion = content[5];
            // Only two bytes are read into the 32-bit Reserved1, matching the 16 bits written.
            this.Reserved1 = BitConverter.ToUInt16(content, 6);
            this.Reserved2 = BitConverter.ToUInt32(content, 8);
        }
        public override byte[] DoProvideContent()
        {
            // Content is 12 bytes, which gives a 20-byte record with header and CRC. Reserved1
            // has the 16 bits at 6-7 only.
            byte[] result = new byte[12];
            BitConverter.GetBytes(this.Type).CopyTo(result, 0);
            result[4] = this.MajorVersion;
            result[5] = this.MinorVersion;
            BitConverter.GetBytes((UInt16)this.Reserved1).CopyTo(result, 6);
            BitConverter.GetBytes(this.Reserved2).CopyTo(result, 8);
            return result;
        }
    }

    /// <summary>
    /// Same layout as SafeTargetDeviceType without a CRC: the length field is 12 and the record is
    /// 16 bytes.
    /// </summary>
    public class TargetDeviceType : BaseTlvData
    {
        public TargetDeviceType()
            : base("TT")
        {
        }

        public uint Type { get; set; }
        public byte MajorVersion { get; set; }
        public byte MinorVersion { get; set; }
        public uint Reserved1 { get; set; }
        public uint Reserved2 { get; set; }

        public override void ReadBytes(byte[] data)
        {
            byte[] content = ContentOf(data);
            this.Type = BitConverter.ToUInt32(content, 0);
            this.MajorVersion = content[4];
            this.MinorVersion = content[5];
            this.Reserved1 = BitConverter.ToUInt16(content, 6);
            this.Reserved2 = BitConverter.ToUInt32(content, 8);
        }
        public override byte[] DoProvideContent()
        {
            // A Reserved1 above 65535 loses its high bits here, since only 16 bits are written.
            byte[] result = new byte[12];
            BitConverter.GetBytes(this.Type).CopyTo(result, 0);
            result[4] = this.MajorVersion;
            result[5] = this.MinorVersion;
            BitConverter.GetBytes((UInt16)this.Reserved1).CopyTo(result, 6);
            BitConverter.GetBytes(this.Reserved2).CopyTo(result, 8);
            return result;
        }
    }
}
