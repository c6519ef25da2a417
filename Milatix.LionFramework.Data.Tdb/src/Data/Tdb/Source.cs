using System;

namespace Milatix.LionFramework.Data.Tdb
{
    /// <summary>
    /// "TS" record with a 4-byte Id, then the complete U1 and U2 string records with their own
    /// headers.
    /// </summary>
    public class Source : BaseTlvData
    {
        public Source()
            : base("TS")
        {
            this.Uri1 = new GenericTlvData<string>("U1");
            this.Uri2 = new GenericTlvData<string>("U2");
        }

        public uint Id { get; set; }
        public GenericTlvData<string> Uri1 { get; private set; }
        public GenericTlvData<string> Uri2 { get; private set; }

        public override byte[] DoProvideContent()
        {
            return Concat(new[] { BitConverter.GetBytes(this.Id), this.Uri1.GetBytes(), this.Uri2.GetBytes() });
        }

        public override void ReadBytes(byte[] data)
        {
            byte[] content = ContentOf(data);
            this.Id = BitConverter.ToUInt32(content, 0);
            var uris = SplitRecords(content, 4);
            this.Uri1.ReadBytes(uris[0]);
            this.Uri2.ReadBytes(uris[1]);
        }
    }
}
