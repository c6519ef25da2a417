using System;
using System.Collections.Generic;
using System.Linq;

namespace Milatix.LionFramework.Data.Tdb
{
    /// <summary>
    /// Headerless concatenation of "SM" records, each with the CRC the key chooses. A null list
    /// yields an empty array.
    /// </summary>
    public class SafeIoMappingList : BaseTlvData
    {
        public SafeIoMappingList()
            : base(string.Empty)
        {
            this.SafeIoMappings = new List<SafeIoMapping>();
        }

        public List<SafeIoMapping> SafeIoMappings { get; set; }
        public int TargetDeviceKey { get; set; }

        public override byte[] GetBytes()
        {
            return DoProvideContent();
        }

        public override byte[] GetBytes(int targetDeviceKey)
        {
            TargetDeviceKey = targetDeviceKey;
            return DoProvideContent();
        }

        public override byte[] DoProvideContent()
        {
            if (this.SafeIoMappings == null)
            {
                return new byte[0];
            }
            return Concat(this.SafeIoMappings.Select(x => x.GetBytes(TargetDeviceKey)));
        }

        public override void ReadBytes(byte[] data)
        {
            if (this.SafeIoMappings == null)
            {
                this.SafeIoMappings = new List<SafeIoMapping>();
            }
            ReadRecords(data, this.SafeIoMappings);
        }
    }

    /// <summary>
    /// "SM" record with CRC: the content of an IoMapping (4-byte ComId, 4-byte element mappings),
    /// then the CRC.
    /// </summary>
    public class SafeIoMapping : SafeBaseTlvData
    {
        public SafeIoMapping()
            : base("SM")
        {
            this.SafeElementMappings = new List<SafeElementMapping>();
        }

        public uint ComId { get; set; }
        public List<SafeElementMapping> SafeElementMappings { get; private set; }

        public override byte[] DoProvideContent()
        {
            return Concat(new[] { BitConverter.GetBytes(this.ComId) }.Concat(this.SafeElementMappings.Select(x => x.GetBytes())));
        }

        public override void ReadBytes(byte[] data)
        {
            byte[] content = ContentOf(data);
            this.ComId = BitConverter.ToUInt32(content, 0);
            ReadBlocks(content, 4, 4, this.SafeElementMappings);
        }
    }

    /// <summary>
    /// Element mapping of a safe I/O mapping; its 4-byte block is that of ElementMapping.
    /// </summary>
    public class SafeElementMapping : ElementMapping
    {
    }
}
