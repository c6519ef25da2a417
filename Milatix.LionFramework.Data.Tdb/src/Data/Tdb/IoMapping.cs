/*
 * Holds the I/O mappings of a configuration. IoMappingList has no header; its bytes are "MA"
 * records back to back. Each IoMapping record holds a 4-byte ComId followed by 4-byte
 * ElementMapping blocks, so a mapping with two elements has 12 bytes of content and a 16-byte
 * record.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Milatix.LionFramework.Data.Tdb
{
    public class IoMappingList : BaseTlvData
    {
        public IoMappingList()
            : base(string.Empty)
        {
            this.IoMappings = new List<IoMapping>();
        }

        public List<IoMapping> IoMappings { get; private set; }

        public override byte[] GetBytes()
        {
            return DoProvideContent();
        }

        public override void ReadBytes(byte[] data)
        {
            // Each record in data becomes an IoMapping appended to the list; LBus2Config passes
            // one record per call.
            ReadRecords(data, this.IoMappings);
        }

        public override byte[] DoProvideContent()
        {
            List<byte[]> contentBytes = new List<byte[]>();
            // determine length
            var length = 0;
            foreach (IoMapping ioMapping in this.IoMappings)
            {
                // Each IoMapping returns a full MA record with header, so the joined bytes can be
                // split again by SplitRecords.
                byte[] ioMappingBytes = ioMapping.GetBytes();
                contentBytes.Add(ioMappingBytes);
                length += ioMappingBytes.Length;
            }

            // field-content
            byte[] result = new byte[length];
            var index = 0;
            foreach (byte[] ioMappingBytes in contentBytes)
            {
                ioMappingBytes.CopyTo(result, index);
                index += ioMappingBytes.Length;
            }
            return result;
        }
    }

    public class IoMapping : BaseTlvData
    {
        public IoMapping()
            : base("MA")
        {
            this.ElementMappings = new List<ElementMapping>();
        }

        public uint ComId { get; set; }
        public List<ElementMapping> ElementMappings { get; private set; }

        public override void ReadBytes(byte[] data)
        {
            byte[] content = ContentOf(data);
            this.ComId = BitConverter.ToUInt32(content, 0);
            // Element mappings start at offset 4, right after ComId; a tail shorter than 4 bytes
            // is dropped.
            ReadBlocks(content, 4, 4, this.ElementMappings);
        }

        public override byte[] DoProvideContent()
        {
            // determine length, 4 Bytes for ComId
            var length = 4;
            // Pieces are collected first so the result array can be allocated once at its final
            // size.
            List<byte[]> contentBytes = new List<byte[]>();
            foreach (ElementMapping elementMapping in this.ElementMappings)
            {
                byte[] elementMappingBytes = elementMapping.GetBytes();
                contentBytes.Add(elementMappingBytes);
                length += elementMappingBytes.Length;
            }

            // field-content
            byte[] result = new byte[length];
            // ComId fills the 4 bytes counted in the starting length, and the mappings follow from
            // index 4.
            BitConverter.GetBytes(this.ComId).CopyTo(result, 0);
            var index = 4;
            foreach (byte[] elementMappingBytes in contentBytes)
            {
                elementMappingBytes.CopyTo(result, index);
                index += elementMappingBytes.Length;
            }
            return result;
        }
    }
}
