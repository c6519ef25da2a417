using System;
using System.Collections.Generic;
using System.Linq;

namespace Milatix.LionFramework.Data.Tdb
{
    /// <summary>
    /// "DS" record with CRC: the content of a DataSet (4-byte Id, 8-byte element blocks), then
    /// the CRC.
    /// </summary>
    public class SafeDataSet : SafeBaseTlvData
    {
        public SafeDataSet()
            : base("DS")
        {
            this.Elements = new List<Element>();
        }

        public UInt32 Id { get; set; }
        public List<Element> Elements { get; private set; }

        public override byte[] DoProvideContent()
        {
            return Concat(new[] { BitConverter.GetBytes(this.Id) }.Concat(this.Elements.Select(x => x.GetBytes())));
        }

        public override void ReadBytes(byte[] data)
        {
            byte[] content = ContentOf(data);
            this.Id = BitConverter.ToUInt32(content, 0);
            ReadBlocks(content, 4, 8, this.Elements);
        }
    }
}
