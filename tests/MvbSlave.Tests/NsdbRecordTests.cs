/*
 * Writes NSDB record bytes with NSDBFileWriter, saves them to a temporary file and reads them back
 * with NSDBFileReader. It checks that byte sums, safety checksums, header fields and the signal
 * name table agree between the two sides, and how SDT entries compare for equality. Reader and
 * writer must reset their sums at the same byte so that both cover the same range.
 */
using System.IO;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Milatix.LionFramework.LionMvbSlaveConfigurator.DataRep;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator.Tests
{
    [TestClass]
    public class NsdbRecordTests
    {
        /// <summary>
        /// Saves the writer's bytes to a new temporary file and returns its path; the caller
        /// deletes it.
        /// </summary>
        static string WriteToTempFile(NSDBFileWriter writer)
        {
            var path = Path.GetTempFileName();
            Assert.IsTrue(writer.SaveToFile(path));
            return path;
        }

        /// <summary>
        /// The writer's byte sum and CRC-32/MPEG-2 over a block equal the reader's over the same
        /// bytes, and the header fields read back as written; a read past the end of a damaged
        /// (short) record is counted as a read error.
        /// </summary>
        [TestMethod]
        public void HeaderBlockRoundTripsWithByteSumAndSafetyChecksum()
        {
            var hdr = new NSDBHeaderRec();
            // "2,5" gives nVersionHigh 2 and nVersionLow 5, as read back below.
            hdr.SetVersionString("2,5");
            var writer = new NSDBFileWriter();
            writer.WriteUI32(0);
            // The leading four bytes are written before the reset, so they stay out of the byte
            // sum; this matches the reader, which reads them before its own reset.
            writer.ByteSumReset();
            writer.WriteUI16((ushort)NSDBRecordType.HeaderRecord);
            writer.WriteUI16((ushort)NSDBHeaderRec.StaticByteLength);
            writer.WriteUI8(hdr.nVersionHigh);
            writer.WriteUI8(hdr.nVersionLow);
            writer.WriteString(hdr.Vehicle, 16);
            // Nine ASCII digits as the last nine bytes of the block, used below as a fixed
            // checksum input.
            writer.WriteString("123456789");
            var sum = writer.ByteSum;
            // Starts at offset 4, after the leading UI32, which is where the reader resets its
            // safety checksum.
            var crc = writer.SafetyChecksum(4, writer.Length - 4);
            // Covers only the nine digits, so the result can be compared with the fixed value
            // below.
            var crcCheck = writer.SafetyChecksum(writer.Length - 9, 9);

            var path = WriteToTempFile(writer);
            var reader = NSDBFileReader.Open(path);
            reader.NextUI32();
            reader.SafetyChecksumReset();
            reader.ByteSumReset();
            Assert.AreEqual((ushort)NSDBRecordType.HeaderRecord, reader.NextUI16());
            Assert.AreEqual(NSDBHeaderRec.StaticByteLength, reader.NextUI16());
            Assert.AreEqual(2, reader.NextUI8());
            Assert.AreEqual(5, reader.NextUI8());
            Assert.AreEqual("VehicleIdent", reader.NextString(16));
            // Skipped bytes still count toward the reader's sum and checksum; otherwise they could
            // not equal the writer's.
            reader.Skip(9);
            Assert.AreEqual(sum, reader.ByteSum);
            Assert.AreEqual(crc, reader.SafetyChecksum);
            // The standard CRC-32/MPEG-2 check value over these nine digits.
            Assert.AreEqual(0x0376E6E7u, crcCheck);
            Assert.AreEqual(0, reader.ReadErrorCount);

            reader.NextUI16();
            // One UI16 read past the end of the data raises the error count from 0 to 2.
            Assert.AreEqual(2, reader.ReadErrorCount);
            reader.Close();
            File.Delete(path);
        }

        /// <summary>
        /// Signal names (also non-ASCII ones) are written one byte per char, so the name table
        /// length matches and the name references resolve when read back.
        /// </summary>
        [TestMethod]
        public void SdtV2WithSwappedPeriodsIsNotEqualAndTguardIsIgnored()
        {
            var sdt = new SDTv2 { SMI = 7, Ttx_period = 100, Trx_period = 200 };
            // Swapping the transmit and receive periods makes the entries unequal, so each period
            // is compared with its own counterpart; a differing Tguard does not matter.
            Assert.IsFalse(sdt.Equals(new SDTv2 { SMI = 7, Ttx_period = 200, Trx_period = 100 }));
            Assert.IsTrue(sdt.Equals(new SDTv2 { SMI = 7, Ttx_period = 100, Trx_period = 200, Tguard = 40 }));
        }

        [TestMethod]
        public void SignalNameTableRoundTripsNonAsciiNames()
        {
            var rec = new NSDBSignalsRecord();
            rec.SigDescrList.Add(new NSDBSignalsRecord.NSDBSignalDescrRec());
            rec.SigDescrList.Add(new NSDBSignalsRecord.NSDBSignalDescrRec());
            rec.AddGroupNameReference(0, "Türen");
            rec.AddSignalNameReference(0, "Tür offen");
            rec.AddGroupNameReference(1, "Türen");
            rec.AddSignalNameReference(1, "Tür zu");

            var writer = new NSDBFileWriter();
            // One byte is written per character, so "ü" takes one byte and the written length
            // equals the string length.
            writer.WriteString(rec.SignalNamesLine);
            Assert.AreEqual(rec.SignalNamesLine.Length, writer.Length);
            var path = WriteToTempFile(writer);

            var read = new NSDBSignalsRecord();
            foreach (var d in rec.SigDescrList)
                read.SigDescrList.Add(new NSDBSignalsRecord.NSDBSignalDescrRec
                {
                    OffsetGroupName = (uint)(d.OffsetGroupName + rec.SigDescrListBytelength),
                    OffsetSignalName = (uint)(d.OffsetSignalName + rec.SigDescrListBytelength)
                });
            var reader = NSDBFileReader.Open(path);
            Assert.IsTrue(read.AddNames(reader.NextBytes((int)reader.Length)));
            reader.Close();
            File.Delete(path);
            Assert.AreEqual("Tür zu", read.SigDescrList[1].SignalName);
            Assert.AreEqual("Türen", read.SigDescrList[1].GroupName);

            // Pointing the signal name at offset 3 makes CheckReferences return false.
            read.SigDescrList[1].OffsetSignalName = 3;
            Assert.IsFalse(read.CheckReferences());
        }
    }
}
