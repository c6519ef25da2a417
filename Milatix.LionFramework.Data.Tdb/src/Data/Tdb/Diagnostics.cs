/*
 * Holds the diagnostics entries that name data sets by Id. DiagnosticsList has no header of its
 * own; its bytes are "DI" records back to back, each 8 bytes (4 header plus a 4-byte DataSetId),
 * so three entries give 24 bytes. Cortex uses these Ids to leave matching data sets out.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Milatix.LionFramework.Data.Tdb
{
    public class DiagnosticsList : BaseTlvData
    {
        public DiagnosticsList()
            : base(string.Empty)
        {
            this.DiagnosticsColl = new List<Diagnostics>();
        }

        public List<Diagnostics> DiagnosticsColl { get; private set; }

        public override byte[] GetBytes()
        {
            return DoProvideContent();
        }

        public override void ReadBytes(byte[] data)
        {
            // Every record in data is read as a Diagnostics and appended; tags are not checked,
            // and a single record passed in adds one entry.
            ReadRecords(data, this.DiagnosticsColl);
        }

        public override byte[] DoProvideContent()
        {
            List<byte[]> contentBytes = new List<byte[]>();
            // determine length
            var length = 0;
            foreach (Diagnostics diagnostics in this.DiagnosticsColl)
            {
                byte[] diagnosticsBytes = diagnostics.GetBytes();
                contentBytes.Add(diagnosticsBytes);
                length += diagnosticsBytes.Length;
            }

            // field-content
            byte[] result = new byte[length];
            var index = 0;
            foreach (byte[] diagnosticsBytes in contentBytes)
            {
                diagnosticsBytes.CopyTo(result, index);
                index += diagnosticsBytes.Length;
            }
            return result;
        }
    }

    public class Diagnostics : BaseTlvData
    {
        public Diagnostics()
            : base("DI")
        {
        }

        public uint DataSetId { get; set; }

        public override void ReadBytes(byte[] data)
        {
            // ContentOf skips the header, so the DataSetId is the first four content bytes.
            this.DataSetId = BitConverter.ToUInt32(ContentOf(data), 0);
        }

        public override byte[] DoProvideContent()
        {
            return BitConverter.GetBytes(this.DataSetId); 
        }
    }
}
