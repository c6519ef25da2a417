/*
 * Holds a "DS" record whose content is a 4-byte Id followed by 8-byte element blocks; two elements
 * give 20 bytes of content and a 24-byte record.
 */
using System;
using System.Collections.Generic;

namespace Milatix.LionFramework.Data.Tdb
{
    public class DataSet : BaseTlvData
    {
        public DataSet()
            : base("DS")
        {
            this.Elements = new List<Element>();
        }

        public UInt32 Id { get; set; }
        public List<Element> Elements { get; private set; }

        public override void ReadBytes(byte[] data)
        {
            byte[] content = ContentOf(data);
            this.Id = BitConverter.ToUInt32(content, 0);
            // Elements start after the Id at offset 4 and are appended to the existing list; bytes
            // that do not fill a whole block are ignored.
            ReadBlocks(content, 4, 8, this.Elements);
        }

        public override byte[] DoProvideContent()
        {
            List<byte[]> contentBytes = new List<byte[]>();
            // determine length
            var length = 0;
            // Add DataSetId
            length += 4;
            foreach(Element element in this.Elements)
            {
                byte[] elementBytes = element.GetBytes();
                length += elementBytes.Length;
                contentBytes.Add(elementBytes);
            }
            
            // field-content
            byte[] result = new byte[length];
            // The Id fills the bytes 0-3 that were counted before the loop, and the elements
            // follow from index 4.
            BitConverter.GetBytes(this.Id).CopyTo(result, 0);
            var index = 4;
            foreach(byte[] elementBytes in contentBytes)
            {
                Array.Copy(elementBytes, 0, result, index, elementBytes.Length);
                index += elementBytes.Length;
            }
            return result;
        }

    }
}
