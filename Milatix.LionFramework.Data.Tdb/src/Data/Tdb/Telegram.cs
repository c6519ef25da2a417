/*
 * Serializes a telegram and its safety counterpart as records whose content starts with a fixed
 * block of fields followed by nested child records. Each ReadBytes reads the fixed block at known
 * offsets, then splits the rest into records and dispatches on their tags. Telegram's fixed block
 * is 20 bytes and SafeTelegram's is 16. SafeTelegram stores the key given to GetBytes so that
 * DoProvideContent, which has no parameters, can pass the same key to every nested SDT parameter
 * record.
 */
using System;
using System.Collections.Generic;
using Milatix.LionFramework.Data.Tdb.Data.Tdb;

namespace Milatix.LionFramework.Data.Tdb
{
    /// <summary>
    /// "TG" record: ComId (bytes 0-3), ComParameterId (4-7), DataSetId (8-11), Diagnostic
    /// (12-15), Type (16), Create (17), IsSafetyEnabled (18), a zero byte (19), then the "TM" and
    /// "TP" parameter records when present, the "TS" sources and the "TD" destinations.
    /// </summary>
    public class Telegram : BaseTlvData
    {
        public Telegram()
            : base("TG")
        {
            this.MdParameter = new MdParameter();
            this.PdParameter = new PdParameter();
            this.Sources = new List<Source>();
            this.Destinations = new List<Destination>();
        }

        public uint ComId { get; set; }
        public uint ComParameterId { get; set; }
        public uint DataSetId { get; set; }
        public PortType Type { get; set; }
        public bool Create { get; set; }
        public uint Diagnostic { get; set; }
        public bool IsSafetyEnabled { get; set; }
        public MdParameter MdParameter { get; set; }
        public PdParameter PdParameter { get; set; }
        public List<Source> Sources { get; private set; }
        public List<Destination> Destinations { get; private set; }

        public override byte[] DoProvideContent()
        {
            // Byte 19 is never written and stays zero in the new array. The cast to byte keeps
            // only the low 8 bits of the PortType value.
            byte[] fields = new byte[20];
            BitConverter.GetBytes(this.ComId).CopyTo(fields, 0);
            BitConverter.GetBytes(this.ComParameterId).CopyTo(fields, 4);
            BitConverter.GetBytes(this.DataSetId).CopyTo(fields, 8);
            BitConverter.GetBytes(this.Diagnostic).CopyTo(fields, 12);
            fields[16] = (byte)this.Type;
            // Booleans become 1 or 0, and ReadBytes treats any nonzero byte as true.
            fields[17] = (byte)(this.Create ? 1 : 0);
            fields[18] = (byte)(this.IsSafetyEnabled ? 1 : 0);

            // MdParameter and PdParameter may be null after ReadBytes, so ?. adds a null entry for
            // an absent one.
            var parts = new List<byte[]> { fields, this.MdParameter?.GetBytes(), this.PdParameter?.GetBytes() };
            // Sources and then destinations are appended in list order, and ReadBytes adds them
            // back in the order their records appear.
            this.Sources.ForEach(x => parts.Add(x.GetBytes()));
            this.Destinations.ForEach(x => parts.Add(x.GetBytes()));
            return Concat(parts);
        }

        public override void ReadBytes(byte[] data)
        {
            byte[] content = ContentOf(data);
            this.ComId = BitConverter.ToUInt32(content, 0);
            this.ComParameterId = BitConverter.ToUInt32(content, 4);
            this.DataSetId = BitConverter.ToUInt32(content, 8);
            this.Diagnostic = BitConverter.ToUInt32(content, 12);
            this.Type = (PortType)content[16];
            this.Create = content[17] != 0;
            this.IsSafetyEnabled = content[18] != 0;
            // Both parameters are reset so that a telegram without "TM" or "TP" ends with null
            // rather than the default instances from the constructor. Sources and Destinations are
            // not cleared, so reading into a filled telegram appends to them.
            this.MdParameter = null;
            this.PdParameter = null;
            // Splitting starts at offset 20, just past the fixed block. A record whose tag matches
            // no case is skipped without error.
            foreach (byte[] record in SplitRecords(content, 20))
            {
                switch (TagOf(record))
                {
                    case "TM":
                        this.MdParameter = new MdParameter();
                        this.MdParameter.ReadBytes(record);
                        break;
                    case "TP":
                        this.PdParameter = new PdParameter();
                        this.PdParameter.ReadBytes(record);
                        break;
                    case "TS":
                        Source source = new Source();
                        source.ReadBytes(record);
                        this.Sources.Add(source);
                        break;
                    case "TD":
                        Destination destination = new Destination();
                        destination.ReadBytes(record);
                        this.Destinations.Add(destination);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// "ST" record with CRC, the safety part of a telegram: ComId (bytes 0-3), DataSetId (4-7),
    /// Diagnostic (8-11), Type (12), Create (13), isPDTelegramm (14), a zero byte (15), then the
    /// "SS" source and "SD" destination SDT parameter records, each with its own CRC.
    /// </summary>
    public class SafeTelegram : SafeBaseTlvData
    {
        public SafeTelegram()
            : base("ST")
        {
            this.SourceSdtParameters = new List<SourceSdtParameter>();
            this.DestinationSdtParameters = new List<DestinationSdtParameter>();
        }

        public uint ComId { get; set; }
        public uint DataSetId { get; set; }
        public bool Create { get; set; }
        public uint Diagnostic { get; set; }
        public PortType Type { get; set; }
        public bool isPDTelegramm { get; set; }
        public List<SourceSdtParameter> SourceSdtParameters { get; private set; }
        public List<DestinationSdtParameter> DestinationSdtParameters { get; private set; }
        public int TargetDeviceKey { get; set; }

        /// <summary>
        /// The key also chooses the CRC of the SDT parameter records.
        /// </summary>
        public override byte[] GetBytes(int typeKey = -1)
        {
            // The key is stored before calling the base so that DoProvideContent sees it when it
            // writes the SDT parameter records. A call without an argument resets the key to -1.
            TargetDeviceKey = typeKey;
            return base.GetBytes(typeKey);
        }

        public override byte[] DoProvideContent()
        {
            // The fixed block is 16 bytes; byte 15 is never written and stays zero.
            byte[] fields = new byte[16];
            BitConverter.GetBytes(this.ComId).CopyTo(fields, 0);
            BitConverter.GetBytes(this.DataSetId).CopyTo(fields, 4);
            BitConverter.GetBytes(this.Diagnostic).CopyTo(fields, 8);
            fields[12] = (byte)this.Type;
            fields[13] = (byte)(this.Create ? 1 : 0);
            fields[14] = (byte)(this.isPDTelegramm ? 1 : 0);

            var parts = new List<byte[]> { fields };
            // Each SDT parameter record is written with the same key as the telegram, so its own
            // CRC follows that key.
            this.SourceSdtParameters.ForEach(x => parts.Add(x.GetBytes(TargetDeviceKey)));
            this.DestinationSdtParameters.ForEach(x => parts.Add(x.GetBytes(TargetDeviceKey)));
            return Concat(parts);
        }

        public override void ReadBytes(byte[] data)
        {
            byte[] content = ContentOf(data);
            this.ComId = BitConverter.ToUInt32(content, 0);
            this.DataSetId = BitConverter.ToUInt32(content, 4);
            this.Diagnostic = BitConverter.ToUInt32(content, 8);
            this.Type = (PortType)content[12];
            this.Create = content[13] != 0;
            this.isPDTelegramm = content[14] != 0;
            // Splitting starts at offset 16, past the fixed block, and the new records are
            // appended to the existing lists.
            foreach (byte[] record in SplitRecords(content, 16))
            {
                // Only "SS" is checked: any other tag, including an unknown one, is read as a
                // DestinationSdtParameter. Telegram, by contrast, skips unknown tags.
                if (TagOf(record) == "SS")
                {
                    SourceSdtParameter parameter = new SourceSdtParameter();
                    parameter.ReadBytes(record);
                    this.SourceSdtParameters.Add(parameter);
                }
                else
                {
                    DestinationSdtParameter parameter = new DestinationSdtParameter();
                    parameter.ReadBytes(record);
                    this.DestinationSdtParameters.Add(parameter);
                }
            }
        }
    }
}
