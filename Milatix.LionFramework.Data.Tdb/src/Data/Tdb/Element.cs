/*
 * Describes one data set element as a headerless 8-byte block: ElementType at 0-3,
 * RelevantBitLength at 4, a zero byte at 5 and ArraySize at 6-7. GetBytes returns the bare block,
 * which DataSet places after its Id.
 */
using System;

namespace Milatix.LionFramework.Data.Tdb
{
    public class Element : BaseTlvData
    {
        public Element()
            : base(string.Empty)
        {
            // A new element counts as a single value rather than an array of zero.
            this.ArraySize = 1;
        }

        public uint ElementType { get; set; }
        public byte RelevantBitLength { get; set; }
        public UInt16 ArraySize { get; set; }
        public override byte[] GetBytes()
        {
            return DoProvideContent();
        }
        public override void ReadBytes(byte[] data)
        {
            this.ElementType = BitConverter.ToUInt32(data, 0);
            this.RelevantBitLength = data[4];
            // Byte 5 is skipped, as no property is stored there.
            this.ArraySize = BitConverter.ToUInt16(data, 6);
        }

        public override byte[] DoProvideContent()
        {
            byte[] result = new byte[8];
            
            var elementTypeBytes = BitConverter.GetBytes((UInt32)this.ElementType);
            elementTypeBytes.CopyTo(result, 0);
            result[4] = (byte)this.RelevantBitLength;
            result[5] = 0;
            var arraySizeBytes = BitConverter.GetBytes((UInt16)this.ArraySize);
            arraySizeBytes.CopyTo(result, 6);
            return result;
        }

    }
}
