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

        /// <summary>
        /// Fills this object from the bytes GetBytes wrote: the complete record with its header
        /// (and CRC), or the raw block for headerless types.
        /// </summary>
        public virtual void ReadBytes(byte[] data)
        {

        }

        /// <summary>
        /// Content of a complete record: the bytes after the 4-byte header, as many as the length
        /// field counts less the CRC bytes of safe records. Also sets Length.
        /// </summary>
        protected byte[] ContentOf(byte[] data)
        {
            this.Length = BitConverter.ToUInt16(data, 2);
            return Slice(data, 4, this.Length - CrcSize);
        }

        /// <summary>
        /// Bytes after the content in a record: 4 for safe records.
        /// </summary>
        protected virtual int CrcSize
        {
            get { return 0; }
        }

        public static byte[] Slice(byte[] data, int offset, int count)
        {
            byte[] result = new byte[count];
            Array.Copy(data, offset, result, 0, count);
            return result;
        }

        /// <summary>
        /// Splits data from offset on into complete records. Each is its header plus the length
        /// field's count of bytes, which for safe records includes the CRC.
        /// </summary>
        public static System.Collections.Generic.List<byte[]> SplitRecords(byte[] data, int offset)
        {
            var records = new System.Collections.Generic.List<byte[]>();
            while (offset + 4 <= data.Length)
            {
                int size = 4 + BitConverter.ToUInt16(data, offset + 2);
                records.Add(Slice(data, offset, size));
                offset += size;
            }
            return records;
        }

        /// <summary>
        /// Reads headerless blocks of the given size from offset to the end of content.
        /// </summary>
        protected static void ReadBlocks<T>(byte[] content, int offset, int size, System.Collections.Generic.List<T> items) where T : BaseTlvData, new()
        {
            for (int i = offset; i + size <= content.Length; i += size)
            {
                T item = new T();
                item.ReadBytes(Slice(content, i, size));
                items.Add(item);
            }
        }

        /// <summary>
        /// Reads the complete records in data, all of one type, into items.
        /// </summary>
        protected static void ReadRecords<T>(byte[] data, System.Collections.Generic.List<T> items) where T : BaseTlvData, new()
        {
            foreach (byte[] record in SplitRecords(data, 0))
            {
                T item = new T();
                item.ReadBytes(record);
                items.Add(item);
            }
        }

        /// <summary>
        /// The two tag characters of a complete record.
        /// </summary>
        public static string TagOf(byte[] record)
        {
            return new string(new[] { (char)record[0], (char)record[1] });
        }

        /// <summary>
        /// Joins the parts in order; null parts are skipped.
        /// </summary>
        public static byte[] Concat(System.Collections.Generic.IEnumerable<byte[]> parts)
        {
            var result = new System.Collections.Generic.List<byte>();
            foreach (byte[] part in parts)
            {
                if (part != null)
                {
                    result.AddRange(part);
                }
            }
            return result.ToArray();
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
