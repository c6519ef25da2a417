/*
 * Passes a memory size through as a bare "DM" record: GetBytes returns the inner GenericTlvData
 * record instead of wrapping it in a second header, and ReadBytes takes that same record. A null
 * MemorySize writes nothing.
 */
namespace Milatix.LionFramework.Data.Tdb
{
    public class DeviceConfiguration : BaseTlvData
    {
        public DeviceConfiguration()
            : base("DM")
        {
            this.MemorySize = new GenericTlvData<uint>("DM");
        }
        public GenericTlvData<uint> MemorySize { get; set; }

        public override byte[] GetBytes()
        {
            return DoProvideContent();
        }

        public override void ReadBytes(byte[] data)
        {
            this.MemorySize = new GenericTlvData<uint>("DM");
            this.MemorySize.ReadBytes(data);
        }

        public override byte[] DoProvideContent()
        {
            if (MemorySize != null)
            {
                return this.MemorySize.GetBytes();
            }
            return new byte[0];
        }
    }
}
