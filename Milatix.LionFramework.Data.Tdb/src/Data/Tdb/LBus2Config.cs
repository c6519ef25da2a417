/*
 * Builds and reads a headerless run of records for an LBus2 configuration: the "VE" version
 * record, module information records, the "MA" mapping records and the "CS" checksum record, in
 * that order. The target device key given through GetBytes decides whether module information is
 * written. ReadBytes accepts the records in any order and matches them by tag; the diagnostics
 * list it can fill is not part of the written output.
 */
using Milatix.LionFramework.Infrastructure;
using System.Collections.Generic;

namespace Milatix.LionFramework.Data.Tdb
{
    public class LBus2Config : BaseTlvData
    {
        public LBus2Config()
            : base(string.Empty)
        {
            this.TdbVersion = new TdbVersion();
            this.DiagnosticsList = new DiagnosticsList();
            this.IoMappings = new IoMappingList();
            this.FileProtection = new FileProtection();
            this.ModuleInformationColl = new ModuleInformationList();

        }

        public TdbVersion TdbVersion { get; set; }
        public DiagnosticsList DiagnosticsList { get; set; }
        public IoMappingList IoMappings { get; set; }
        public FileProtection FileProtection { get; set; }
        public ModuleInformationList ModuleInformationColl { get; set; }
        public int TargetDeviceKey { get; set; }

        /// <summary>
        /// Stores the key and returns the bare content, so this object adds no tag, length or CRC
        /// of its own.
        /// </summary>
        public override byte[] GetBytes(int targetDeviceKey)
        {
            TargetDeviceKey = targetDeviceKey;
            return DoProvideContent();
        }
        /// <summary>
        /// Reads the records of this sequence in data ("VE", "MI", "MA", "CS", and the "DI"
        /// records TdbDevice writes for DiagnosticsList).
        /// </summary>
        public override void ReadBytes(byte[] data)
        {
            // Tags not listed are ignored. Each MI, MA and DI record is passed on its own and
            // appended to its list, so reading into a used object adds to what it holds.
            foreach (byte[] record in SplitRecords(data, 0))
            {
                switch (TagOf(record))
                {
                    case "VE":
                        this.TdbVersion.ReadBytes(record);
                        break;
                    case "MI":
                        this.ModuleInformationColl.ReadBytes(record);
                        break;
                    case "MA":
                        this.IoMappings.ReadBytes(record);
                        break;
                    case "CS":
                        this.FileProtection.ReadBytes(record);
                        break;
                    case "DI":
                        // DiagnosticsList has a public setter and may have been set to null, so it
                        // is created again when needed.
                        if (this.DiagnosticsList == null)
                        {
                            this.DiagnosticsList = new DiagnosticsList();
                        }
                        this.DiagnosticsList.ReadBytes(record);
                        break;
                }
            }
        }

        public override byte[] DoProvideContent()
        {
            var length = 0;

            byte[] tdbVersionBytes = this.TdbVersion.GetBytes();
            length += tdbVersionBytes.Length;

            byte[] iomappingsBytes = this.IoMappings.GetBytes();
            length += iomappingsBytes.Length;

            byte[] fileProtectionBytes = this.FileProtection.GetBytes();
            length += fileProtectionBytes.Length;

            byte[] moduleInformationBytes = null;
            // Module information is written only when there is at least one entry and the key is 0
            // or more; a key of -1 leaves it out even if entries exist.
            if (this.ModuleInformationColl.ModuleInformationColl.Count > 0 && TargetDeviceKey >= 0)
            {
                moduleInformationBytes = this.ModuleInformationColl.GetBytes();
                length += moduleInformationBytes.Length;
            }

            // field-content
            byte[] result = new byte[length];
            var result_index = 0;
            tdbVersionBytes.CopyTo(result, result_index);
            result_index += tdbVersionBytes.Length;
            // Module information sits between the version record and the mappings.
            if (moduleInformationBytes != null)
            {
                moduleInformationBytes.CopyTo(result, result_index);
                result_index += moduleInformationBytes.Length;
            }
            
            iomappingsBytes.CopyTo(result, result_index);
            result_index += iomappingsBytes.Length;
            fileProtectionBytes.CopyTo(result, result_index);
            result_index += fileProtectionBytes.Length;
            return result;
        }
    }
}
