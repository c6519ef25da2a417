/*
 * Models a bus interface record whose content is a run of complete child records: two addresses,
 * the process and communication parameter records, then any number of telegram records. ReadBytes
 * walks the child records by their two-character tag and fills the matching property.
 * DoProvideContent measures each present child, allocates one array of the summed size and copies
 * the children in a fixed order. Optional children are null when a record lacks them and are then
 * left out of the output, while Name and Telegrams are always objects. The caller chooses this
 * record's own tag.
 */
using System.Collections.Generic;
using System;

namespace Milatix.LionFramework.Data.Tdb
{
    public class BusInterface : BaseTlvData
    {
        /// <summary>
        /// Every part starts as an empty object, so a fresh interface has a value for each child
        /// until ReadBytes clears the ones the data lacks.
        /// </summary>
        public BusInterface(string tlvType) 
            : base(tlvType)
        {
            this.Name = new GenericTlvData<string>("IN");
            this.HostIp = new GenericTlvData<uint>("IH");
            this.LeaderIp = new GenericTlvData<uint>("IL");
            this.TrdpProcess = new TrdpProcess();
            this.PdComParameter = new PdComParameter();
            this.MdComParameter = new MdComParameter();
            this.Telegrams = new List<Telegram>();
        }

        public GenericTlvData<string> Name { get; private set; }
        public GenericTlvData<uint> HostIp { get; set; }
        public GenericTlvData<uint> LeaderIp { get; set; }
        public TrdpProcess TrdpProcess { get; set; }
        public PdComParameter PdComParameter { get; set; }
        public MdComParameter MdComParameter { get; set; }
        public List<Telegram> Telegrams { get; private set; }

        /// <summary>
        /// Reads the child records; a part the record does not hold is set to null.
        /// </summary>
        public override void ReadBytes(byte[] data)
        {
            // Clearing first means a child missing from data stays null and is then skipped by
            // DoProvideContent, instead of keeping an earlier value; Name is not reset and
            // Telegrams is added to, so reading twice doubles the telegram list.
            this.HostIp = null;
            this.LeaderIp = null;
            this.TrdpProcess = null;
            this.PdComParameter = null;
            this.MdComParameter = null;
            // Offset 4 skips this record's own tag and length; each child record is its 4-byte
            // header plus the count in its length field.
            foreach (byte[] record in SplitRecords(data, 4))
            {
                switch (TagOf(record))
                {
                    case "IN":
                        this.Name.ReadBytes(record);
                        break;
                    case "IH":
                        this.HostIp = new GenericTlvData<uint>("IH");
                        this.HostIp.ReadBytes(record);
                        break;
                    case "IL":
                        this.LeaderIp = new GenericTlvData<uint>("IL");
                        this.LeaderIp.ReadBytes(record);
                        break;
                    case "PR":
                        this.TrdpProcess = new TrdpProcess();
                        this.TrdpProcess.ReadBytes(record);
                        break;
                    case "PP":
                        this.PdComParameter = new PdComParameter();
                        this.PdComParameter.ReadBytes(record);
                        break;
                    case "MP":
                        this.MdComParameter = new MdComParameter();
                        this.MdComParameter.ReadBytes(record);
                        break;
                    // Any tag not listed above, including unknown ones, is read as a telegram and
                    // kept in order of appearance.
                    default:
                        Telegram telegram = new Telegram();
                        telegram.ReadBytes(record);
                        this.Telegrams.Add(telegram);
                        break;
                }
            }
        }

        public override byte[] DoProvideContent()
        {
            byte[] hostContentBytes = null;
            byte[] leaderContentBytes = null;
            byte[] trdpContentBytes = null;
            byte[] pdContentBytes = null;
            byte[] mdContentBytes = null;

            int length = 0;

            // HostIp and LeaderIp come back as complete records with tag and length, so the pieces
            // can be joined as they are; null children add nothing to the length.
            if (HostIp != null)
            {
                hostContentBytes = HostIp.GetBytes();
                length += hostContentBytes.Length;
            }
            if (LeaderIp != null)
            {
                leaderContentBytes = LeaderIp.GetBytes();
                length += leaderContentBytes.Length;
            }
            
            if (this.TrdpProcess != null)
            {
                trdpContentBytes = this.TrdpProcess.GetBytes();
                length += trdpContentBytes.Length;
            }

            if (this.PdComParameter != null)
            {
               pdContentBytes = this.PdComParameter.GetBytes();
               length += pdContentBytes.Length;
            }

            if (this.MdComParameter != null)
            {
                mdContentBytes = this.MdComParameter.GetBytes();
                length += mdContentBytes.Length;
            }

            // Telegram bytes are kept so the copy loop below reuses them instead of calling
            // GetBytes a second time.
            List<Byte[]> telegramBytes = new List<Byte[]>();
            foreach(Telegram telegram in this.Telegrams)
            {
                byte[] itemBytes = telegram.GetBytes();
                telegramBytes.Add(itemBytes);
                length += itemBytes.Length;
            }
            
            // field-content
            byte[] result = new byte[length];
            // The result is sized by the first pass, so the copies must follow the same null
            // checks; output order is HostIp, LeaderIp, TrdpProcess, PdComParameter,
            // MdComParameter, then the telegrams, and Name is not among them.
            var result_index = 0;
            if (hostContentBytes != null)
            {
                Array.Copy(hostContentBytes, 0, result, result_index, hostContentBytes.Length);
                result_index += hostContentBytes.Length;
            }
            if (leaderContentBytes != null)
            {
                Array.Copy(leaderContentBytes, 0, result, result_index, leaderContentBytes.Length);
                result_index += leaderContentBytes.Length;
            }
            if (trdpContentBytes != null)
            {
                Array.Copy(trdpContentBytes, 0, result, result_index, trdpContentBytes.Length);
                result_index += trdpContentBytes.Length;
            }
            if (pdContentBytes != null)
            {
                Array.Copy(pdContentBytes, 0, result, result_index, pdContentBytes.Length);
                result_index += pdContentBytes.Length;
            }
            if (mdContentBytes != null)
            {
                Array.Copy(mdContentBytes, 0, result, result_index, mdContentBytes.Length);
                result_index += mdContentBytes.Length;
            }
            foreach(byte[] item in telegramBytes)
            {
                Array.Copy(item, 0, result, result_index, item.Length);
                result_index += item.Length;
            }

            return result;
        }
    }
}
