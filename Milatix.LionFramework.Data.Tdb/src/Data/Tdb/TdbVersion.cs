/*
 * Packs a version stamp into the fixed 8-byte content of a "VE" record and reads it back from the
 * same offsets. Year is the only two-byte field; every other field is a single byte.
 */
using System;

namespace Milatix.LionFramework.Data.Tdb
{
    /// <summary>
    /// "VE" record: MajorVersion (byte 0), MinorVersion (1), Year (2-3), Month (4), Day (5), Hour
    /// (6), Minute (7). ConfigurationName is not written.
    /// </summary>
    public class TdbVersion : BaseTlvData
    {
        public TdbVersion()
            : base("VE")
        {
        }

        public byte MajorVersion { get; set; }
        public byte MinorVersion { get; set; }
        public ushort Year { get; set; }
        public byte Month { get; set; }
        public byte Day { get; set; }
        public byte Hour { get; set; }
        public byte Minute { get; set; }
        public string ConfigurationName { get; set; }

        public override byte[] DoProvideContent()
        {
            byte[] result = new byte[8];
            result[0] = this.MajorVersion;
            result[1] = this.MinorVersion;
            // BitConverter uses the machine's byte order, so on a little-endian machine Year 300
            // (0x012C) becomes byte 2 = 0x2C and byte 3 = 0x01.
            BitConverter.GetBytes(this.Year).CopyTo(result, 2);
            result[4] = this.Month;
            result[5] = this.Day;
            result[6] = this.Hour;
            result[7] = this.Minute;
            return result;
        }

        public override void ReadBytes(byte[] data)
        {
            // Content shorter than 8 bytes makes these reads throw. ConfigurationName is never
            // read, so it keeps its previous value.
            byte[] content = ContentOf(data);
            this.MajorVersion = content[0];
            this.MinorVersion = content[1];
            this.Year = BitConverter.ToUInt16(content, 2);
            this.Month = content[4];
            this.Day = content[5];
            this.Hour = content[6];
            this.Minute = content[7];
        }
    }
}
