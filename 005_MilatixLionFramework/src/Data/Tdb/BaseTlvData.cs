using System;

namespace Milatix.LionFramework.Data.Tdb
{
    /// <summary>
    /// Base of every record. A record is a two-character type tag, then a two-byte length, then the
    /// content returned by DoProvideContent.
    /// </summary>
    public abstract class BaseTlvData
    {
        public BaseTlvData(string type)
        {
            // Tags longer than two characters are cut to two. Shorter ones are padded with spaces,
            // so an empty tag becomes two spaces.
            if (type.Length >= 2)
            {
                TlvType = type.Substring(0, 2);
            }
            else
            {
                TlvType = type.PadRight(2);
            }
        }
        public string TlvType { get; private set; }
        public int Length { get; protected set; }

        /// <summary>
        /// Header layout is bytes 0-1 for the tag characters, bytes 2-3 for the content length in
        /// platform byte order, then the content. Returns null when there is no content.
        /// </summary>
        public virtual byte[] GetBytes()
        {
            byte[] content = DoProvideContent();
            if (content != null)
            {
                // The length is held in 16 bits, so content must stay below 65536 bytes.
                ushort length = (ushort)content.Length;
                byte[] result = new byte[length + 4];
                byte[] lengthBytes = System.BitConverter.GetBytes((short)length);
                // Convert.ToByte on a char throws OverflowException for characters above 255.
                result[0] = System.Convert.ToByte(TlvType[0]);
                result[1] = System.Convert.ToByte(TlvType[1]);
                result[2] = lengthBytes[0];
                result[3] = lengthBytes[1];
                this.Length = length;
                Array.Copy(content, 0, result, 4, this.Length);
                return result;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Same layout as the parameterless overload. typeKey is ignored here and only matters to
        /// overrides.
        /// </summary>
        public virtual byte[] GetBytes(int typeKey = -1)
        {
            byte[] content = DoProvideContent();
            if (content != null)
            {
                ushort length = (ushort)content.Length;
                byte[] result = new byte[length + 4];
                byte[] lengthBytes = System.BitConverter.GetBytes((short)length);
                result[0] = System.Convert.ToByte(TlvType[0]);
                result[1] = System.Convert.ToByte(TlvType[1]);
                result[2] = lengthBytes[0];
                result[3] = lengthBytes[1];
                this.Length = length;
                Array.Copy(content, 0, result, 4, this.Length);
                return result;
            }
            else
            {
                return null;
            }
        }

        public virtual void ReadBytes(byte[] data)
        {

        }

        /// <summary>
        /// Null content makes GetBytes return null as well.
        /// </summary>
        public virtual byte[] DoProvideContent()
        {
            return null;
        }
    }
}
