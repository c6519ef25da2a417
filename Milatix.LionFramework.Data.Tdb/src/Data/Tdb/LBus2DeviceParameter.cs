/*
 * Holds one slot's parameter bytes as a safe "LP" record: content is the slot byte, three zero
 * bytes and 16 parameter bytes, which is 28 bytes with header and CRC.
 */
using System;

namespace Milatix.LionFramework.Data.Tdb
{
    public class LBus2DeviceParameter : SafeBaseTlvData
    {
        public LBus2DeviceParameter()
            : base("LP")
        {
            Parameter = new byte[16];
        }
        public byte Slot { get; set; }
        public byte[] Parameter { get; set; }

        public override void ReadBytes(byte[] data)
        {
            byte[] content = ContentOf(data);
            this.Slot = content[0];
            this.Parameter = Slice(content, 4, 16);
        }

        public override byte[] DoProvideContent()
        {
            byte[] result = new byte[20];
            result[0] = (byte)this.Slot;
            result[1] = 0x0;
            result[2] = 0x0;
            result[3] = 0x0;
            // A Parameter longer than 16 bytes does not fit the 20-byte block; a shorter one
            // leaves zeros after it.
            this.Parameter.CopyTo(result, 4);
            return result;
        }
    }
}
