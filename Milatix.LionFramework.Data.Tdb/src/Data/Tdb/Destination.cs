/*
 * Holds a "TD" record whose content is a 4-byte Id followed by the complete "U1" record of the URI
 * string.
 */
using System;

namespace Milatix.LionFramework.Data.Tdb
{
    public class Destination : BaseTlvData
    {
        public Destination()
            : base("TD")
        {
            this.Uri1 = new GenericTlvData<string>("U1");
        }

        public uint Id { get; set; }
        public GenericTlvData<string> Uri1 { get; private set; }

        public override void ReadBytes(byte[] data)
        {
            byte[] content = ContentOf(data);
            this.Id = BitConverter.ToUInt32(content, 0);
            // The rest of the content after the Id is the whole U1 record, header included, which
            // Uri1 strips with its own ContentOf.
            this.Uri1.ReadBytes(Slice(content, 4, content.Length - 4));
        }
        public override byte[] DoProvideContent()
        {
            byte[] uriBytes = this.Uri1.GetBytes();
            byte[] destinationBytes = new byte[4 + uriBytes.Length];
            BitConverter.GetBytes(this.Id).CopyTo(destinationBytes, 0);
            uriBytes.CopyTo(destinationBytes, 4);
            return destinationBytes;

        }
    }
}
