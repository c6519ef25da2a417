/*
 * Holds the "CS" record whose content is only the 4-byte Sil0CheckSum, 8 bytes with its header;
 * LBus2Config writes it last.
 */
using System;

namespace Milatix.LionFramework.Data.Tdb
{
    public class FileProtection : BaseTlvData
    {
        public FileProtection() : base("CS")
        {
            
        }

        public uint Sil0CheckSum { get; set; }

        public override void ReadBytes(byte[] data)
        {
            this.Sil0CheckSum = BitConverter.ToUInt32(ContentOf(data), 0);
        }

        public override byte[] DoProvideContent()
        {
            return BitConverter.GetBytes(this.Sil0CheckSum);
        }
    }
}
