/*
 * Wraps a list of ComParameter blocks in one "CP" record whose content is the 8-byte blocks back
 * to back; three parameters give 24 bytes of content and a 28-byte record.
 */
using System.Collections.Generic;

namespace Milatix.LionFramework.Data.Tdb
{
    public class ComParameterList : BaseTlvData
    {
        public ComParameterList()
            : base("CP")
        {
            this.ComParameters = new List<ComParameter>();
        }

        public List<ComParameter> ComParameters { get; private set; }

        public override void ReadBytes(byte[] data)
        {
            // ContentOf strips the header, then each full 8 bytes becomes a parameter appended to
            // the list; a shorter tail is ignored and earlier entries are kept.
            ReadBlocks(ContentOf(data), 0, 8, this.ComParameters);
        }

        public override byte[] DoProvideContent()
        {
            List<byte[]> contentBytes = new List<byte[]>();
            // determine length
            var length = 0;
            foreach (ComParameter comParameter in this.ComParameters)
            {
                byte[] comParameterBytes = comParameter.GetBytes();
                contentBytes.Add(comParameterBytes);
                length += comParameterBytes.Length;
            }

            // field-content
            byte[] result = new byte[length];
            var index = 0;
            foreach (byte[] comParameterBytes in contentBytes)
            {
                comParameterBytes.CopyTo(result, index);
                index += comParameterBytes.Length;
            }
            return result;
        }
    }
}
