/*
 * Holds a table of 32 device words as a safe "LD" record: 64 bytes of content, 72 with header and
 * CRC.
 */
using System;

namespace Milatix.LionFramework.Data.Tdb
{
    public class LBus2Devices : SafeBaseTlvData
    {
        public LBus2Devices()
            : base("LD")
        {
            Devices = new ushort[32];
        }

        public ushort[] Devices { get; private set; }

        public override void ReadBytes(byte[] data)
        {
            byte[] content = ContentOf(data);
            // The array is filled in place, so its length of 32 fixes how many words are read.
            for (int i = 0; i < Devices.Length; i++)
            {
                Devices[i] = BitConverter.ToUInt16(content, i * 2);
            }
        }

        public override byte[] DoProvideContent()
        {
            byte[] result = new byte[64];

            for (int i = 0; i < Devices.Length; i++)
            {
                BitConverter.GetBytes(Devices[i]).CopyTo(result, (i * 2));
            }
            return result;
        }
    }
}
