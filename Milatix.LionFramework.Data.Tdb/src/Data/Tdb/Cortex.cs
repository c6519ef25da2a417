/*
 * Builds and reads the safe "CO" record of a safety configuration. Its content starts with an
 * 8-byte prefix (major and minor version at bytes 0 and 1, bytes 2-3 zero, Sil0CheckSum at 4-7),
 * followed by complete child records: an optional target device type, the LBus2 device and
 * parameter records, the safe I/O mappings, safe telegrams and safe data sets. TargetDeviceKey
 * links the two directions: ReadBytes derives it from the CRC the record carries, and
 * DoProvideContent passes it to every child so each picks the same CRC variant, and picks the
 * matching version pair from AppProperties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Milatix.LionFramework.Infrastructure;

namespace Milatix.LionFramework.Data.Tdb
{
    public class Cortex : SafeBaseTlvData
    {
        /// <summary>
        /// All child containers start empty; DiagnosticsList alone has a public setter and may be
        /// set to null, which DoProvideContent allows for.
        /// </summary>
        public Cortex()
            : base("CO")
        {
            this.LBus2Devices = new LBus2DeviceList();
            this.SafeIoMappings = new SafeIoMappingList();

            this.SafeTelegrams = new List<SafeTelegram>();
            this.SafeDataSets = new List<SafeDataSet>();
            this.DiagnosticsList = new DiagnosticsList();
            this.TargetDeviceType = new SafeTargetDeviceType();

        }

        public LBus2DeviceList LBus2Devices { get; private set; }
        public SafeIoMappingList SafeIoMappings { get; private set; }
        public DiagnosticsList DiagnosticsList { get; set; }
        public List<SafeTelegram> SafeTelegrams { get; private set; }
        public List<SafeDataSet> SafeDataSets { get; private set; }
        public UInt32 Sil0CheckSum { get; set; }
        public SafeTargetDeviceType TargetDeviceType { get; private set; }
        public byte MajorVersion { get; set; }
        public byte MinorVersion { get; set; }
        /// <summary>
        /// Below 1, children get the alternate CRC and 1 or above the correct one; below 0 the
        /// target device type record is also left out.
        /// </summary>
        public int TargetDeviceKey { get; set; }

        /// <summary>
        /// Reads the prefix into MajorVersion, MinorVersion and Sil0CheckSum, then the child
        /// records. TargetDeviceKey is set to what the record was written with: -1 without a
        /// target device type, 1 for the correct CRC, else 0.
        /// </summary>
        public override void ReadBytes(byte[] data)
        {
            byte[] content = ContentOf(data);
            this.MajorVersion = content[0];
            this.MinorVersion = content[1];
            // Bytes 2 and 3 of the prefix are skipped; the child records start at offset 8 of the
            // content.
            this.Sil0CheckSum = BitConverter.ToUInt32(content, 4);
            this.TargetDeviceKey = -1;
            foreach (byte[] record in SplitRecords(content, 8))
            {
                switch (TagOf(record))
                {
                    case "TT":
                        this.TargetDeviceType.ReadBytes(record);
                        // The check runs over the whole Cortex record, not the TT record, so the
                        // key follows the CRC of the outer record.
                        this.TargetDeviceKey = HasCorrectCrc(data) ? 1 : 0;
                        break;
                    // Both tags go to the same list object, which splits the single record it gets
                    // and files it as device table or parameter entry, so the records may come in
                    // any order.
                    case "LD":
                    case "LP":
                        this.LBus2Devices.ReadBytes(record);
                        break;
                    case "SM":
                        this.SafeIoMappings.ReadBytes(record);
                        break;
                    case "DS":
                        SafeDataSet dataSet = new SafeDataSet();
                        dataSet.ReadBytes(record);
                        this.SafeDataSets.Add(dataSet);
                        break;
                    default:
                        SafeTelegram telegram = new SafeTelegram();
                        telegram.ReadBytes(record);
                        this.SafeTelegrams.Add(telegram);
                        break;
                }
            }
        }

        public override byte[] DoProvideContent()
        {
            int length = 0;

            byte[] lbusBytes = this.LBus2Devices.GetBytes(TargetDeviceKey);
            length += lbusBytes.Length;

            byte[] targetDeviceTypeBytes = null;
            // AppProperties is resolved on every call, even when no target device type is written.
            AppProperties appProperities = ServiceLocator.Instance.Resolve<AppProperties>();

            // Update TargetDeviceType 
            byte[] majorVersionBytes = null;
            byte[] minorVersionBytes = null;
            if (this.TargetDeviceType != null && TargetDeviceKey >= 0)
            {
                // Key 0 takes the Sil0 version pair and any positive key the Sil2 pair; only the
                // first byte of each converted value is kept, both in the TT record and in the
                // prefix.
                if (TargetDeviceKey.Equals(0))
                {
                    majorVersionBytes = System.BitConverter.GetBytes(appProperities.MajorVersionSil0);
                    minorVersionBytes = System.BitConverter.GetBytes(appProperities.MinorVersionSil0);
                }
                else
                {
                    majorVersionBytes = System.BitConverter.GetBytes(appProperities.MajorVersionSil2);
                    minorVersionBytes = System.BitConverter.GetBytes(appProperities.MinorVersionSil2);
                }


                this.TargetDeviceType.MajorVersion = majorVersionBytes[0];
                this.TargetDeviceType.MinorVersion = minorVersionBytes[0];

                targetDeviceTypeBytes = this.TargetDeviceType.GetBytes(TargetDeviceKey);
                length += targetDeviceTypeBytes.Length;
            }

            byte[] iomappingBytes = this.SafeIoMappings.GetBytes(TargetDeviceKey);
            length += iomappingBytes.Length;
            List<byte[]> telegramsBytes = new List<byte[]>();
            foreach (SafeTelegram item in this.SafeTelegrams)
            {
                byte[] itemBytes = item.GetBytes(TargetDeviceKey);
                length += itemBytes.Length;
                telegramsBytes.Add(itemBytes);
            }
            // A data set is written only if no diagnostics entry has its Id as DataSetId; with a
            // null or empty list every data set is written, after the telegrams.
            foreach (SafeDataSet dataSet in this.SafeDataSets)
            {
                // Ausschliessen wenn DS in Diagnose enthalten
                if (this.DiagnosticsList == null || !this.DiagnosticsList.DiagnosticsColl.Any() ||
                    !this.DiagnosticsList.DiagnosticsColl.Where(x => x.DataSetId == dataSet.Id).Any())
                {

                    byte[] itemBytes = dataSet.GetBytes(TargetDeviceKey);
                    length += itemBytes.Length;
                    telegramsBytes.Add(itemBytes);

                }
            }

            // field-content
            byte[] result = new byte[length + 8];
            var result_index = 8; // Startindex nachdem die Versionsnummern und CRC aktualisiert wurden
            // Update Versionsnummern und CRC
            if (targetDeviceTypeBytes != null)
            {
                // With no target device type written, bytes 0 and 1 stay zero; the MajorVersion
                // and MinorVersion properties filled by ReadBytes are not written back.
                result[0] = majorVersionBytes[0];
                result[1] = minorVersionBytes[0];
            }
            // Sil0CheckSum is copied as it stands into bytes 4-7 and is not recomputed here.
            byte[] sillcrc = System.BitConverter.GetBytes(this.Sil0CheckSum);
            result[4] = sillcrc[0];
            result[5] = sillcrc[1];
            result[6] = sillcrc[2];
            result[7] = sillcrc[3];

            // Copy rest without HEADER + vESN + vmSN
            if (targetDeviceTypeBytes != null)
            {
                targetDeviceTypeBytes.CopyTo(result, result_index);
                result_index += targetDeviceTypeBytes.Length;
            }
            // Order after the prefix: TT record, LBus2 records, safe I/O mappings, then telegrams
            // followed by the kept data sets.
            lbusBytes.CopyTo(result, result_index);
            result_index += lbusBytes.Length;
            iomappingBytes.CopyTo(result, result_index);
            result_index += iomappingBytes.Length;
            foreach (byte[] item in telegramsBytes)
            {
                item.CopyTo(result, result_index);
                result_index += item.Length;
            }
            return result;
        }
    }
}
