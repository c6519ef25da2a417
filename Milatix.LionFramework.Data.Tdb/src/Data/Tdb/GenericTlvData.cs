/*
 * Wraps a single string, uint or bool value in a plain record whose tag the caller chooses.
 * Content is padded with zeros to a multiple of 4. A string gets a zero terminator first, so "AB"
 * and "ABC" both become 4 bytes, while a bool's single byte also becomes 4.
 */
using System;
using System.Text;

namespace Milatix.LionFramework.Data.Tdb
{
    public class GenericTlvData<T> : BaseTlvData
    {
        public GenericTlvData(string tlvType)
            : base(tlvType)
        {
                
        }
        public T Value { get; set; }

        /// <summary>
        /// Reads a string up to its zero terminator (no content gives null), a uint from 4 bytes
        /// and a bool from the first byte.
        /// </summary>
        public override void ReadBytes(byte[] data)
        {
            byte[] content = ContentOf(data);
            object value = null;
            // Empty content for a string matches no branch and leaves Value null; a string with no
            // terminator is read to the end of the content.
            if (typeof(T) == typeof(string) && content.Length > 0)
            {
                int end = Array.IndexOf(content, (byte)0);
                value = Encoding.UTF8.GetString(content, 0, end < 0 ? content.Length : end);
            }
            else if (typeof(T) == typeof(uint))
            {
                value = BitConverter.ToUInt32(content, 0);
            }
            else if (typeof(T) == typeof(bool))
            {
                value = content[0] != 0;
            }
            Value = value == null ? default(T) : (T)value;
        }

        public override byte[] DoProvideContent()
        {
            byte[] validBytes;
            // A null Value gives empty content, so the record is just its 4-byte header.
            if (Value == null)
            {
                validBytes = new byte[0];
            }
            else if (Value is string)
            {
                validBytes = Encoding.UTF8.GetBytes(Value.ToString());
                byte[] newArray = new byte[validBytes.Length + 1];
                validBytes.CopyTo(newArray, 0);
                validBytes = newArray;
            }
            else if (Value is uint)
            {
                validBytes = System.BitConverter.GetBytes(Convert.ToUInt32(Value));
            }
            else if (Value is bool)
            {
                validBytes = System.BitConverter.GetBytes(Convert.ToBoolean(Value));
            }
            else
            {
                // Any other type of Value, such as int, is rejected when written, while ReadBytes
                // leaves such a Value at its default.
                throw new NotSupportedException("Type is not supported " + Value.GetType());
            }

            // The new array is already zero-filled; the loop writes the same zeros again.
            if (validBytes.Length % 4 != 0)
            {
                byte[] newArray = new byte[validBytes.Length + (4 - (validBytes.Length % 4))];
                Array.Copy(validBytes, 0, newArray, 0, validBytes.Length);
                //Adding empty fix length
                for (int i = 0; i < (4 - (validBytes.Length % 4)); i++)
                {
                    newArray[newArray.Length - 1 - i] = 0;
                }
                validBytes = newArray;
            }

            return validBytes;
        }
    }
}
