/*
 * Adds a 4-byte CRC-32 after the content of a record, making it a safe record. The length field
 * counts content plus CRC, and the CRC covers header and content, so 12 bytes of content give
 * length 16 and a 20-byte record. GetBytes picks one of two CRC routines by the key it is given,
 * HasCorrectCrc checks a stored CRC against the correct routine, and CrcSize lets ContentOf leave
 * the CRC out when reading.
 */
using System;

namespace Milatix.LionFramework.Data.Tdb
{
    public class SafeBaseTlvData : BaseTlvData
    {
        public SafeBaseTlvData(string tlvType)
            : base(tlvType)
        {

        }
        /// <summary>
        /// Set by each GetBytes call to the CRC just written; reading does not set it.
        /// </summary>
        public uint SafetyCrc32 { get; private set; }

        /// <summary>
        /// A record on its own gets the correct CRC, as with a positive typeKey.
        /// </summary>
        public override byte[] GetBytes()
        {
            return GetBytes(1);
        }

        protected override int CrcSize
        {
            get { return 4; }
        }

        /// <summary>
        /// True when the last four bytes of the record are the correct CRC (positive typeKey) of
        /// the bytes before them, false when they are the CRC written for a key of 0 or below.
        /// </summary>
        protected bool HasCorrectCrc(byte[] data)
        {
            return BitConverter.ToUInt32(data, data.Length - 4) == CalculateCrc32(data, 0, (uint)(data.Length - 4));
        }

        public override byte[] GetBytes(int typeKey = -1)
        {
            byte[] content = DoProvideContent();
            if (content != null)
            {
                ushort length = (ushort)content.Length;
                // The length written to the header already includes the 4 CRC bytes, unlike in a
                // plain record.
                length = (ushort)(length + 4);
                byte[] result = new byte[length + 4];
                byte[] lengthBytes = System.BitConverter.GetBytes((short)length);
                result[0] = System.Convert.ToByte(TlvType[0]);
                result[1] = System.Convert.ToByte(TlvType[1]);
                result[2] = lengthBytes[0];
                result[3] = lengthBytes[1];
                
                System.Array.Copy(content, 0, result, 4, content.Length);

                this.Length = length;
                uint crc32;
                // Any key of 0 or below, including the default -1, uses the alternate routine.
                if (typeKey <= 0)
                {
                    crc32 = CalculateCrc32Faulty(result, 0, (uint)(content.Length + 4));
                }
                else
                {
                    crc32 = CalculateCrc32(result, 0, (uint)(content.Length + 4));
                }
                SafetyCrc32 = crc32;
                byte[] crc32Bytes = System.BitConverter.GetBytes(crc32);
                System.Array.Copy(crc32Bytes, 0, result, 4 + content.Length, 4); // Content + 4 Byte header- and 4 crc_bytes
                return result;
            }
            else
            {
                return null;
            }
        }

        public override void ReadBytes(byte[] data)
        {
        }

        public override byte[] DoProvideContent()
        {
            return null;
        }

        /// <summary>
        /// Same loop as CalculateCrc32, but the carry is tested with mask 0x08000000 instead of the
        /// top bit, so it gives a different value for the same bytes; HasCorrectCrc relies on that
        /// difference.
        /// </summary>
        private uint CalculateCrc32Faulty(byte[] data, uint offset, uint length)
        {
            // 0xFFFFFFFF preset
            uint crc32 = 0xFFFFFFFF;

            // Every call here passes offset 0, so this check does not return early.
            if (offset + length > length)
            {
                return 0;
            }

            for (uint i = offset; i < offset + length; i++)
            {
                int b = data[i];
                crc32 ^= (uint)(b << 24);
                for (int j = 0; j < 8; ++j)
                {
                    crc32 = ((crc32 << 1) ^ ((crc32 & 0x08000000) != 0 ? 0x4C11DB7u : 0u));
                }
            }

            return crc32;
        }

        /// <summary>
        /// MSB-first CRC-32 with polynomial 0x04C11DB7, start value 0xFFFFFFFF and no final
        /// inversion, over the bytes from offset to offset + length - 1.
        /// </summary>
        private uint CalculateCrc32(byte[] data, uint offset, uint length)
        {
            // 0xFFFFFFFF preset
            uint crc32 = 0xFFFFFFFF;

            if (offset + length > length)
            {
                return 0;
            }

            for (uint i = offset; i < offset + length; i++)
            {
                int b = data[i];
                crc32 ^= (uint)(b << 24);
                for (int j = 0; j < 8; ++j)
                {
                    crc32 = ((crc32 << 1) ^ ((crc32 & 0x80000000) != 0 ? 0x4C11DB7u : 0u));
                }
            }

            return crc32;
        }
    }
}
