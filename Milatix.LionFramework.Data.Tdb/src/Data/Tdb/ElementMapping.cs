/*
 * Maps a data set element to an I/O position in a headerless 4-byte block: the element index, then
 * one 16-bit word holding the slot in its top 5 bits and the offset in its low 11 bits.
 */
using System;

namespace Milatix.LionFramework.Data.Tdb
{
    public class ElementMapping : BaseTlvData
    {
        public ElementMapping()
            : base(string.Empty)
        {
        }
        public UInt16 DataSetElementIdx { get; set; }
        public byte IoSlot { get; set; }
        public UInt16 IoOffset { get; set; }

        public override byte[] GetBytes()
        {
            return DoProvideContent();
        }

        public override void ReadBytes(byte[] data)
        {
            this.DataSetElementIdx = BitConverter.ToUInt16(data, 0);
            UInt16 slotOffset = BitConverter.ToUInt16(data, 2);
            // Example: word 6244 gives slot 6244 / 2048 = 3 and offset 6244 & 2047 = 100.
            this.IoSlot = (byte)(slotOffset / 2048);
            this.IoOffset = (UInt16)(slotOffset & 2047);
        }

        public override byte[] DoProvideContent()
        {
            byte[] result = new byte[4];

            var dataSetElementIdxBytes = BitConverter.GetBytes((UInt16)this.DataSetElementIdx);
            dataSetElementIdxBytes.CopyTo(result, 0);

            // Offsets above 2047 are masked, and the product is cut to 16 bits, so slot 33 reads
            // back as 1.
            var shift = (UInt16)(this.IoSlot * 2048);
            var ioOffsetBytes = BitConverter.GetBytes((UInt16)((this.IoOffset & 2047) + shift));
            ioOffsetBytes.CopyTo(result, 2);

            return result;
        }
    }
}
