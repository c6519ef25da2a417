/*
 * Holds module descriptions. ModuleInformationList has no header; its bytes are "MI" records back
 * to back. Each record's content is an optional 16-byte article number, two 16-bit words
 * (Reserved1 and ModuleId), and an optional zero-terminated description padded to a multiple of 4.
 * ReadBytes undoes this layout and tells the two cases apart by content length, as the record has
 * no flag for them.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Milatix.LionFramework.Data.Tdb
{
    public class ModuleInformationList : BaseTlvData
    {
        public ModuleInformationList()
            : base(string.Empty)
        {
            this.ModuleInformationColl = new List<ModuleInformation>();
        }

        public List<ModuleInformation> ModuleInformationColl { get; private set; }

        public override byte[] GetBytes()
        {
            return DoProvideContent();
        }

        public override void ReadBytes(byte[] data)
        {
            // Every record becomes a ModuleInformation appended to the list; LBus2Config passes
            // one MI record per call.
            ReadRecords(data, this.ModuleInformationColl);
        }

        public override byte[] DoProvideContent()
        {
            List<byte[]> contentBytes = new List<byte[]>();
            // determine length
            var length = 0;
            foreach (ModuleInformation moduleInformation in this.ModuleInformationColl)
            {
                // Each entry returns its complete MI record, so the list output is those records
                // joined.
                byte[] moduleInformationBytes = moduleInformation.GetBytes();
                contentBytes.Add(moduleInformationBytes);
                length += moduleInformationBytes.Length;
            }

            // field-content
            byte[] result = new byte[length];
            var index = 0;
            foreach (byte[] moduleInformationBytes in contentBytes)
            {
                moduleInformationBytes.CopyTo(result, index);
                index += moduleInformationBytes.Length;
            }
            return result;
        }
    }

    public class ModuleInformation : BaseTlvData
    {
        public ModuleInformation() : base("MI")
        {
            
        }

        public string ArticleNumber { get; set; }
        public UInt16 Reserved1 { get; set; }
        public UInt16 ModuleId { get; set; }
        public string Description { get; set; }


        /// <summary>
        /// A record of 20 bytes or more is taken to hold the article number; a shorter one has
        /// none. The description follows the two words, if there are bytes left.
        /// </summary>
        public override void ReadBytes(byte[] data)
        {
            byte[] content = ContentOf(data);
            int index = 0;
            this.ArticleNumber = null;
            // Example: with an article number and no description the content is 16 + 4 = 20 bytes;
            // without one, a description "Pump" gives 4 + 8 = 12 bytes, read as the two words plus
            // description.
            if (content.Length >= 20)
            {
                this.ArticleNumber = TextOf(content, 0, 16);
                index = 16;
            }
            this.Reserved1 = BitConverter.ToUInt16(content, index);
            this.ModuleId = BitConverter.ToUInt16(content, index + 2);
            index += 4;
            // A description written as an empty string comes back empty, since its terminator pads
            // to 4 bytes; with no bytes left it reads as null.
            this.Description = index < content.Length ? TextOf(content, index, content.Length - index) : null;
        }

        /// <summary>
        /// Reads UTF-8 text within the given range, stopping at the first zero byte; a 16-byte
        /// article number with no zero uses the full range.
        /// </summary>
        private static string TextOf(byte[] content, int offset, int count)
        {
            int end = Array.IndexOf(content, (byte)0, offset, count);
            return System.Text.Encoding.UTF8.GetString(content, offset, (end < 0 ? offset + count : end) - offset);
        }

        public override byte[] DoProvideContent()
        {
            var length = 0;
            // When ArticleNumber is null this array is neither counted nor copied, so the field is
            // left out rather than written as zeros.
            byte[] articleNumberBytes = new byte[16];
            if (ArticleNumber != null)
            {
                // The encoded article number must fit in 16 bytes; a shorter one is followed by
                // zeros, which also end the text on reading.
                articleNumberBytes = System.Text.Encoding.UTF8.GetBytes(ArticleNumber);
                byte[] newArray = new byte[16];
                articleNumberBytes.CopyTo(newArray, 0);
                articleNumberBytes = newArray;
                length += articleNumberBytes.Length;
            }
            byte[] reserved1Bytes = null;
            // A UInt16 is never negative, so both words are always written and every record has
            // them.
            if (Reserved1 >= 0)
            {
                reserved1Bytes = BitConverter.GetBytes((UInt16)Reserved1);
                length += reserved1Bytes.Length;
            }

            byte[] moduleIdBytes = null;
            if (ModuleId >= 0)
            {
                moduleIdBytes = BitConverter.GetBytes((UInt16)ModuleId);
                length += moduleIdBytes.Length;
            }
            byte[] descriptionBytes = null;
            if (Description != null)
            {
                descriptionBytes = System.Text.Encoding.UTF8.GetBytes(Description);
                // The extra byte is the zero terminator; example: "Valve" is 5 bytes, 6 with
                // terminator, padded to 8.
                byte[] newArray = new byte[descriptionBytes.Length + 1];
                descriptionBytes.CopyTo(newArray, 0);
                descriptionBytes = newArray;

                //Content length must be a multiple of 4
                if (descriptionBytes.Length % 4 != 0)
                {
                    newArray = new byte[descriptionBytes.Length + (4 - (descriptionBytes.Length % 4))];
                    Array.Copy(descriptionBytes, 0, newArray, 0, descriptionBytes.Length);
                    //Adding empty fix length
                    for (int i = 0; i < (4 - (descriptionBytes.Length % 4)); i++)
                    {
                        newArray[newArray.Length - 1 - i] = 0;
                    }
                    descriptionBytes = newArray;
                }

                length += descriptionBytes.Length;
            }

            // The copies below follow the same conditions as the length count, so index ends at
            // exactly length.
            byte[] result = new byte[length];
            var index = 0;
            if (ArticleNumber != null)
            {
                Array.Copy(articleNumberBytes, 0, result, index, articleNumberBytes.Length);
                index += articleNumberBytes.Length;
            }
            if (reserved1Bytes != null)
            {
                Array.Copy(reserved1Bytes, 0, result, index, reserved1Bytes.Length);
                index += reserved1Bytes.Length;
            }
            if (moduleIdBytes != null)
            {
                Array.Copy(moduleIdBytes, 0, result, index, moduleIdBytes.Length);
                index += moduleIdBytes.Length;
            }
            if (descriptionBytes != null)
            {
                Array.Copy(descriptionBytes, 0, result, index, descriptionBytes.Length);
                index += descriptionBytes.Length;
            }

            return result;
        }
    }
}
