/*
 * Holds one communication parameter as a headerless 8-byte block: the Id in BitConverter byte
 * order at bytes 0-3, then quality of service, time to live and retries at 4, 5 and 6, with byte 7
 * written as zero and ignored when read. GetBytes returns the bare block with no tag or length.
 */
namespace Milatix.LionFramework.Data.Tdb
{
    public class ComParameter : BaseTlvData
    {
        public ComParameter()
            : base(string.Empty)
        {
        }

        public uint Id { get; set; }
        public byte QualityOfService { get; set; }
        public byte TimeToLive { get; set; }
        public byte Retries { get; set; }

        public override byte[] GetBytes()
        {
            return DoProvideContent();
        }

        public override void ReadBytes(byte[] data)
        {
            this.Id = System.BitConverter.ToUInt32(data, 0);
            this.QualityOfService = data[4];
            this.TimeToLive = data[5];
            this.Retries = data[6];
        }

        public override byte[] DoProvideContent()
        {
            byte[] result = new byte[8];
            byte[] idBytes = System.BitConverter.GetBytes(this.Id);
            
            idBytes.CopyTo(result, 0);
            result[4] = this.QualityOfService;
            result[5] = this.TimeToLive;
            result[6] = this.Retries;
            result[7] = 0;
            return result;
        }
    }
}
