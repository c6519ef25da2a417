/*
 * Checks the binary records produced by the TDB content classes, and writes whole TDB files. Most
 * tests set the same values on a content object and on a private struct that mirrors the expected
 * record layout, or fill a byte array by hand with BitConverter. They then pass the expected bytes
 * and the object's GetBytes result to CompareByteData. Each record checked starts with two ASCII
 * tag bytes and a 16-bit Length; wherever a test gives Length as a literal, it counts the bytes
 * after that 4-byte header, including any trailing Crc32. The two file tests build a TdbContent
 * tree and hand it to TdbDataProvider.Write without asserting anything, so they can fail only by
 * throwing.
 */
namespace Milatix.LionFramework.Data.Tdb.Tests
{
    using Microsoft.VisualStudio.TestTools.UnitTesting;
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>
    /// Uses StructureToByteArray, UpdateCrc32 and CompareByteData from BaseTdbTest. The nested
    /// structs are private and serve only as expected byte layouts for the tests below.
    /// </summary>
    [TestClass()]
    public class TdbTests : BaseTdbTest
    {
        /// <summary>
        /// Expected 'DS' record for DataSet: the 4-byte header, ID, then two 8-byte TestElement
        /// entries, 24 bytes in all, hence Length 20. It fixes the element count at exactly two, so
        /// a test with another count needs another struct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct TestDataSet
        {
            /// <summary>
            /// T1 and T2 hold the two ASCII tag bytes and Length holds the byte count after the
            /// header; these three leading fields recur in every struct here except TestElement and
            /// TestElementMapping.
            /// </summary>
            public byte T1;
            public byte T2;
            public ushort Length;
            public UInt32 ID;
            public TestElement Element0;
            public TestElement Element1;
        }

        /// <summary>
        /// Expected 'TD' record: header, Id and one nested 12-byte TestUri, 20 bytes in all.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct TestDestination
        {
            public byte T1;
            public byte T2;
            public ushort Length;
            public UInt32 Id;
            public TestUri U1;
        }

        /// <summary>
        /// Expected 'DI' record: header plus one 32-bit DataSetID, 8 bytes, Length 4.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct TestDiagnostics
        {
            public byte T1;
            public byte T2;
            public ushort Length;
            public uint DataSetID;
        }

        /// <summary>
        /// One data set element as it sits inside a 'DS' record, with no header of its own.
        /// Sequential layout aligns the UInt16, so one padding byte follows RelevantBitLength at
        /// offset 4 and ArraySize lands at offset 6, giving 8 bytes per element.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct TestElement
        {
            public UInt32 Type;
            public byte RelevantBitLength;
            public UInt16 ArraySize;
        }

        /// <summary>
        /// One 4-byte mapping entry inside an 'MA' or 'SM' record; IoSlotOffset holds slot and
        /// offset packed into one UInt16, as the I/O mapping tests compute it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct TestElementMapping
        {
            public UInt16 DataSetElementIdx;
            public UInt16 IoSlotOffset;
        }

        /// <summary>
        /// Expected 'CS' record: header and one 32-bit checksum at offsets 4 to 7.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct TestFileProtection
        {
            public byte T1;
            public byte T2;
            public ushort Length;
            public UInt32 NetXCheckSum;
        }

        /// <summary>
        /// Expected 'MA' record with exactly two element mappings: 4 + 4 + 2 × 4 = 16 bytes, Length
        /// 12, and no Crc32.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct TestIoMapping
        {
            public byte T1;
            public byte T2;
            public ushort Length;
            public UInt32 ComId;
            public TestElementMapping ElementMappings0;
            public TestElementMapping ElementMappings1;
        }

        /// <summary>
        /// Expected 'LD' record: header, a fixed table of 32 UInt16 device entries and a Crc32, 4 +
        /// 64 + 4 = 72 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct TestLBus2Device
        {
            public byte T1;
            public byte T2;
            public ushort Length;
            /// <summary>
            /// ByValArray with SizeConst 32 makes the marshaller write the array inline as 64 bytes
            /// rather than as a reference, and the test allocates all 32 entries to match.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, ArraySubType = UnmanagedType.U2, SizeConst = 32)]
            public UInt16[] Devices;
            /// <summary>
            /// The Crc32 sits at offset 68, the last four bytes of the record.
            /// </summary>
            public uint Crc32;
        }

        /// <summary>
        /// Expected 'LP' record: header, a one-byte Slot padded to 4 bytes, 16 inline parameter
        /// bytes and a Crc32, 28 bytes in all.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct TestLBus2DeviceParameter
        {
            public byte T1;
            public byte T2;
            public ushort Length;
            public byte Slot;
            /// <summary>
            /// A byte array needs no alignment, so without these three bytes Parameter would start
            /// at offset 5 instead of 8; the test never sets them, so they stay zero in the
            /// expected bytes.
            /// </summary>
            public byte Padding1, Padding2, Padding3;
            [MarshalAs(UnmanagedType.ByValArray, ArraySubType = UnmanagedType.U1, SizeConst = 16)]
            public byte[] Parameter;
            public UInt32 Crc32;
        }

        /// <summary>
        /// Expected 'TM' record. Size = 16 fixes the marshalled size at the 16 bytes the fields
        /// fill: the header, two 32-bit timeouts, then four one-byte fields at offsets 12 to 15.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4, Size = 16)]
        private struct TestMdParameter
        {
            public byte T1;
            public byte T2;
            public ushort Length;
            public UInt32 ConfirmTimeout;
            public UInt32 ReplyTimeout;
            /// <summary>
            /// Marshalled as one byte; without I1, a bool field in a marshalled struct takes four
            /// bytes and would push Callback, Protocol and Retries to later offsets.
            /// </summary>
            [MarshalAsAttribute(UnmanagedType.I1)]
            public bool Marshall;
            [MarshalAsAttribute(UnmanagedType.I1)]
            public bool Callback;
            public byte Protocol;
            public byte Retries;
        }

        /// <summary>
        /// Expected 'TP' record, 24 bytes: header, three UInt32 values at offsets 4, 8 and 12,
        /// three one-byte flags at 16 to 18, one padding byte, OffsetAddress at 20 and two trailing
        /// padding bytes up to Size 24.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4, Size = 24)]
        private struct TestPdParameter
        {
            public byte T1;
            public byte T2;
            public ushort Length;
            public UInt32 Timeout;
            public UInt32 Cycle;
            public UInt32 Redundant;
            [MarshalAsAttribute(UnmanagedType.I1)]
            public bool Marshall;
            [MarshalAsAttribute(UnmanagedType.I1)]
            public bool Callback;
            [MarshalAsAttribute(UnmanagedType.I1)]
            public bool ValidityBehaviour;
            /// <summary>
            /// Sequential layout aligns this UInt16 to offset 20, which leaves one padding byte
            /// after the three flags.
            /// </summary>
            public UInt16 OffsetAddress;
        }

        /// <summary>
        /// Same layout as TestDataSet with a trailing Crc32: 28 bytes, Length 24. The test tags it
        /// 'DS' like the plain data set.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct TestSafeDataSet
        {
            public byte T1;
            public byte T2;
            public ushort Length;
            public UInt32 ID;
            public TestElement Element0;
            public TestElement Element1;
            public uint Crc32;
        }

        /// <summary>
        /// Same layout as TestIoMapping plus a trailing Crc32: 20 bytes, Length 16.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct TestSafeIoMapping
        {
            public byte T1;
            public byte T2;
            public ushort Length;
            public UInt32 ComId;
            public TestElementMapping ElementMappings0;
            public TestElementMapping ElementMappings1;
            public uint Crc32;
        }

        /// <summary>
        /// Expected layout shared by the source ('SS') and destination ('SD') SDT parameter
        /// records, 32 bytes. Alignment adds one padding byte after NrxSafe at 18 so that NGuard
        /// sits at 20, and two bytes after NGuard so that CmThr sits at 24, with Crc32 at 28.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct TestSdtParmaeter
        {
            public byte T1;
            public byte T2;
            public ushort Length;
            public UInt32 Smi1;
            public UInt32 Smi2;
            public UInt16 Udv;
            public UInt16 RxPeriod;
            public UInt16 TxPeriod;
            public byte NrxSafe;
            public UInt16 NGuard;
            public UInt32 CmThr;
            public uint Crc32;
        }

        /// <summary>
        /// Expected 'TS' record: header, Id and two nested TestUri records, 4 + 4 + 12 + 12 = 32
        /// bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct TestSource
        {
            public byte T1;
            public byte T2;
            public ushort Length;
            public UInt32 Id;
            public TestUri U1;
            public TestUri U2;
        }

        /// <summary>
        /// Expected 'VE' record: header, Major, Minor, a UInt16 Year at offset 6, then Month, Day,
        /// Hour and Minute, 12 bytes with Length 8. Year already falls on an even offset, so no
        /// padding is needed.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct TestTdbVersion
        {
            public byte T1;
            public byte T2;
            public ushort Length;
            public byte Major;
            public byte Minor;
            public UInt16 Year;
            public byte Month;
            public byte Day;
            public byte Hour;
            public byte Minute;
        }

        /// <summary>
        /// Nested 12-byte URI record: its own tag and Length, followed by exactly 8 inline URI
        /// bytes, so the tests pad their strings with NULs to 8 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct TestUri
        {
            public byte T1;
            public byte T2;
            public ushort Length;
            [MarshalAs(UnmanagedType.ByValArray, ArraySubType = UnmanagedType.U1, SizeConst = 8)]
            public byte[] Uri;
        }

        /// <summary>
        /// Write a complete TDB file with test data.
        /// Used for initial tests against an external TDB creation tool.
        /// </summary>
        [TestMethod(), TestCategory("TDB")]
        public void TdbTestTotal()
        {
            // Nothing is asserted after Write, so this test reports failure only if building the
            // tree or writing it throws.
            TdbContent tdb = new TdbContent();
            tdb.Device.HostName.Value = "TestHostname1";
            tdb.Device.LeaderName.Value = "TestLeader";
            tdb.Device.Type.Value = "TestType";
            tdb.Device.DeviceConfiguration.MemorySize.Value = 1000;
            tdb.Device.ComParameterList.ComParameters.Add(new ComParameter()
                { Id = 1000, QualityOfService = 10, TimeToLive = 100, Retries = 4 });
            tdb.Device.ComParameterList.ComParameters.Add(new ComParameter()
                { Id = 2000, QualityOfService = 20, TimeToLive = 200, Retries = 9 });

            // Dataset1
            DataSet ds1 = new DataSet();
            tdb.Device.DataSetList.Add(ds1);
            ds1.Id = 100;
            ds1.Elements.Add(new Element() { ArraySize = 1, ElementType = 1, RelevantBitLength = 4 });
            ds1.Elements.Add(new Element() { ArraySize = 1, ElementType = 10, RelevantBitLength = 10 });

            // Dataset2
            DataSet ds2 = new DataSet();
            tdb.Device.DataSetList.Add(ds2);
            ds2.Id = 200;
            ds2.Elements.Add(new Element() { ArraySize = 1, ElementType = 1, RelevantBitLength = 4 });

            // BusInterface1
            BusInterface bi1 = new BusInterface("E1");
            tdb.Device.BusInterfaceList.Add(bi1);
            bi1.HostIp.Value = BitConverter.ToUInt32(IPAddress.Parse("192.168.0.1").GetAddressBytes(), 0);
            bi1.LeaderIp.Value = BitConverter.ToUInt32(IPAddress.Parse("192.168.0.2").GetAddressBytes(), 0);
            bi1.Name.Value = "BusInterfaceTest";
            bi1.TrdpProcess.Blocking = true;
            bi1.TrdpProcess.CycleTime = 333;
            bi1.TrdpProcess.Priority = 100;
            bi1.TrdpProcess.TrafficShaping = false;
            bi1.MdComParameter.Callback = true;
            bi1.MdComParameter.ConfirmTimeout = 104000;
            bi1.MdComParameter.ConnectTimeout = 1000;
            bi1.MdComParameter.Marshall = false;
            bi1.MdComParameter.NumSessions = 10;
            bi1.MdComParameter.Protocol = Protocols.HTTP;
            bi1.MdComParameter.QualityOfService = 10;
            bi1.MdComParameter.ReplyTimeout = 1000;
            bi1.MdComParameter.TcpPort = 10000;
            bi1.MdComParameter.TimeToLive = 100;
            bi1.MdComParameter.UdpPort = 20000;
            bi1.MdComParameter.Retries = 3;
            bi1.PdComParameter.Callback = false;
            bi1.PdComParameter.Marshall = false;
            bi1.PdComParameter.Port = 100;
            bi1.PdComParameter.QualityOfService = 123;
            bi1.PdComParameter.TimeoutValue = 100000;
            bi1.PdComParameter.TimeToLive = 200;
            bi1.PdComParameter.ValidityBehaviour = false;

            Telegram t1 = new Telegram();
            bi1.Telegrams.Add(t1);
            t1.ComId = 100;
            t1.ComParameterId = 50;
            t1.DataSetId = 10;
            Destination dst = new Destination();
            dst.Id = 1000;
            dst.Uri1.Value = "http://192.168.50.10/Test";
            t1.Destinations.Add(dst);
            // t1 has safety off and t2 below has it on, so the file carries one telegram with each
            // IsSafetyEnabled setting.
            t1.IsSafetyEnabled = false;
            t1.MdParameter.Callback = false;
            t1.MdParameter.ConfirmTimeout = 10000;
            t1.MdParameter.Marshall = false;
            t1.MdParameter.Protocol = Protocols.HTTP;
            t1.MdParameter.ReplyTimeout = 10000;
            t1.PdParameter.Callback = true;
            t1.PdParameter.Cycle = 1000;
            t1.PdParameter.Marshall = false;
            t1.PdParameter.OffsetAddress = 10000;
            t1.PdParameter.Redundant = 10;
            t1.PdParameter.Timeout = 10000;
            t1.PdParameter.ValidityBehaviour = false;
            Telegram t2 = new Telegram();
            bi1.Telegrams.Add(t2);
            t2.ComId = 200;
            t2.ComParameterId = 50;
            t2.DataSetId = 10;
            Source src = new Source();
            src.Id = 1000;
            src.Uri1.Value = "http://192.168.50.10/Test";
            src.Uri2.Value = "http://192.168.50.20/Test";
            // The second telegram reuses the dst object built for the first one.
            t2.Destinations.Add(dst);
            t2.Sources.Add(src);
            t2.IsSafetyEnabled = true;
            t2.MdParameter.Callback = false;
            t2.MdParameter.ConfirmTimeout = 10000;
            t2.MdParameter.Marshall = false;
            t2.MdParameter.Protocol = Protocols.HTTP;
            t2.MdParameter.ReplyTimeout = 10000;
            t2.PdParameter.Callback = true;
            t2.PdParameter.Cycle = 1000;
            t2.PdParameter.Marshall = false;
            t2.PdParameter.OffsetAddress = 10000;
            t2.PdParameter.Redundant = 10;
            t2.PdParameter.Timeout = 10000;
            t2.PdParameter.ValidityBehaviour = false;

            // LBus2Config Diagnostics list
            Diagnostics diag = new Diagnostics();
            tdb.Device.LBus2Config.DiagnosticsList.DiagnosticsColl.Add(diag);
            diag.DataSetId = 1000;

            // LBus2Config I/O mappings
            IoMapping ioMapping = new IoMapping();
            tdb.Device.LBus2Config.IoMappings.IoMappings.Add(ioMapping);
            ioMapping.ComId = 100;

            // LBus2Config File protection
            tdb.Device.LBus2Config.FileProtection.Sil0CheckSum = 0x12345678;

            // LBus2Config ElementMapping
            ElementMapping ioElementMapping = new ElementMapping();
            ioMapping.ElementMappings.Add(ioElementMapping);
            ioElementMapping.DataSetElementIdx = 0;
            ioElementMapping.IoOffset = 0;
            ioElementMapping.IoSlot = 1;

            // TDB file version
            DateTime dt = DateTime.Now;
            // The version fields come from DateTime.Now, so the written file differs from run to
            // run. The byte casts keep their values because day, month, hour and minute stay below
            // 256.
            tdb.Device.LBus2Config.TdbVersion.Day = (byte)dt.Day;
            tdb.Device.LBus2Config.TdbVersion.Month = (byte)dt.Month;
            tdb.Device.LBus2Config.TdbVersion.Year = (ushort)dt.Year;
            tdb.Device.LBus2Config.TdbVersion.Hour = (byte)dt.Hour;
            tdb.Device.LBus2Config.TdbVersion.Minute = (byte)dt.Minute;
            tdb.Device.LBus2Config.TdbVersion.MajorVersion = (byte)1;
            tdb.Device.LBus2Config.TdbVersion.MinorVersion = (byte)2;

            // cortex devices
            tdb.Cortex.LBus2Devices.LBus2Devices.Devices[0] = 1001;
            tdb.Cortex.LBus2Devices.LBus2Devices.Devices[1] = 2435;

            // Parameter is indexed without being assigned here, so this relies on
            // LBus2DeviceParameter already holding an array; ldp1 fills four bytes and ldp2 three.
            LBus2DeviceParameter ldp1 = new LBus2DeviceParameter() { Slot = 0 };
            ldp1.Parameter[0] = 0x12;
            ldp1.Parameter[1] = 0xFD;
            ldp1.Parameter[2] = 0xFF;
            ldp1.Parameter[3] = 0x04;
            tdb.Cortex.LBus2Devices.LBus2DeviceParameters.Add(ldp1);
            LBus2DeviceParameter ldp2 = new LBus2DeviceParameter() { Slot = 1 };
            ldp2.Parameter[0] = 0x12;
            ldp2.Parameter[1] = 0x13;
            ldp2.Parameter[2] = 0x14;
            tdb.Cortex.LBus2Devices.LBus2DeviceParameters.Add(ldp2);

            // Cortex safe dataset
            SafeDataSet sds = new SafeDataSet();
            tdb.Cortex.SafeDataSets.Add(sds);
            sds.Id = 200;
            sds.Elements.Add(new Element() { ArraySize = 1, ElementType = 1, RelevantBitLength = 4 });

            // Cortex safe io mappings
            SafeIoMapping simD1 = new SafeIoMapping();
            // With IoSlot 0 and IoOffset 1, the packing the mapping tests expect gives 0 × 2048 +
            // 1 = 1.
            simD1.ComId = 1;
            tdb.Cortex.SafeIoMappings.SafeIoMappings.Add(simD1);
            SafeElementMapping simED1 = new SafeElementMapping();
            simED1.DataSetElementIdx = 1;
            simED1.IoOffset = 1;
            simED1.IoSlot = 0;
            simD1.SafeElementMappings.Add(simED1);

            // Cortex safe telegram
            SafeTelegram st = new SafeTelegram();
            tdb.Cortex.SafeTelegrams.Add(st);
            st.ComId = 1;
            // DataSetId 200 is the Id given to the safe data set above.
            st.DataSetId = 200;
            st.DestinationSdtParameters.Add(
                new DestinationSdtParameter {
                    CmThr = 100000,
                    NGuard = 30,
                    NRxSafe = 10,
                    RxPeriod = 1000,
                    Smi1 = 10,
                    Smi2 = 20,
                    TxPeriod = 1,
                    Udv = 15
                });
            st.SourceSdtParameters.Add(
                new SourceSdtParameter
                {
                    CmThr = 200000,
                    NGuard = 30,
                    NRxSafe = 20,
                    RxPeriod = 2000,
                    Smi1 = 20,
                    Smi2 = 30,
                    TxPeriod = 2,
                    Udv = 16
                });


            // The path Test1.tdb is relative to the current working directory; TdbTestMin writes
            // the same name, so whichever test runs last leaves its file there.
            new Milatix.LionFramework.DataProviders.Tdb.TdbDataProvider().Write(tdb, "Test1.tdb");
        }

        /// <summary>
        /// Write a minimum TDB file with test data.
        /// </summary>
        [TestMethod(), TestCategory("TDB")]
        public void TdbTestMin()
        {
            // Keeps the host name, one bus interface with one telegram, an I/O mapping, file
            // protection, the version, two devices, a safe data set and a safe telegram; the other
            // optional sections are set to null, so Write runs with them absent.
            TdbContent tdb = new TdbContent();
            tdb.Device.HostName.Value = "TestHostname1";
            tdb.Device.LeaderName = null;
            tdb.Device.Type = null;
            tdb.Device.DeviceConfiguration.MemorySize = null;
            tdb.Device.ComParameterList = null;

            // BusInterface1
            BusInterface bi1 = new BusInterface("E1");
            tdb.Device.BusInterfaceList.Add(bi1);
            // The bus interface keeps only its name and telegram; IP addresses, process settings
            // and both communication parameter blocks are nulled.
            bi1.HostIp = null;
            bi1.LeaderIp = null;
            bi1.Name.Value = "BusInterfaceTest";
            bi1.TrdpProcess = null;
            bi1.MdComParameter = null;
            bi1.PdComParameter = null;

            Telegram t1 = new Telegram();
            bi1.Telegrams.Add(t1);
            t1.ComId = 100;
            t1.ComParameterId = 50;
            t1.DataSetId = 10;
            Destination dst = new Destination();
            dst.Id = 1000;
            dst.Uri1.Value = "http://192.168.50.10/Test";
            t1.Destinations.Add(dst);
            t1.IsSafetyEnabled = false;
            // The telegram's Md and Pd parameter records are nulled too, leaving ComId, the two
            // ids, one destination and the safety flag.
            t1.MdParameter = null;
            t1.PdParameter = null;

            // LBus2Config Diagnostics list
            tdb.Device.LBus2Config.DiagnosticsList = null;

            // LBus2Config I/O mappings
            IoMapping ioMapping = new IoMapping();
            tdb.Device.LBus2Config.IoMappings.IoMappings.Add(ioMapping);
            ioMapping.ComId = 100;

            // LBus2Config File protection
            tdb.Device.LBus2Config.FileProtection.Sil0CheckSum = 0x12345678;

            // LBus2Config ElementMapping
            ElementMapping ioElementMapping = new ElementMapping();
            ioMapping.ElementMappings.Add(ioElementMapping);
            ioElementMapping.DataSetElementIdx = 0;
            ioElementMapping.IoOffset = 0;
            ioElementMapping.IoSlot = 1;

            // TDB file version
            DateTime dt = DateTime.Now;
            tdb.Device.LBus2Config.TdbVersion.Day = (byte)dt.Day;
            tdb.Device.LBus2Config.TdbVersion.Month = (byte)dt.Month;
            tdb.Device.LBus2Config.TdbVersion.Year = (ushort)dt.Year;
            tdb.Device.LBus2Config.TdbVersion.Hour = (byte)dt.Hour;
            tdb.Device.LBus2Config.TdbVersion.Minute = (byte)dt.Minute;
            tdb.Device.LBus2Config.TdbVersion.MajorVersion = (byte)1;
            tdb.Device.LBus2Config.TdbVersion.MinorVersion = (byte)2;

            // cortex devices
            tdb.Cortex.LBus2Devices.LBus2Devices.Devices[0] = 1001;
            tdb.Cortex.LBus2Devices.LBus2Devices.Devices[1] = 2435;

            // Cortex safe dataset
            SafeDataSet sds = new SafeDataSet();
            tdb.Cortex.SafeDataSets.Add(sds);
            sds.Id = 200;
            sds.Elements.Add(new Element() { ArraySize = 1, ElementType = 1, RelevantBitLength = 4 });

            // Cortex safe io mappings
            tdb.Cortex.SafeIoMappings.SafeIoMappings = null;

            // Cortex safe telegram
            SafeTelegram st = new SafeTelegram();
            tdb.Cortex.SafeTelegrams.Add(st);
            st.ComId = 1;
            st.DataSetId = 200;
            st.DestinationSdtParameters.Add(
                new DestinationSdtParameter
                {
                    CmThr = 100000,
                    NGuard = 30,
                    NRxSafe = 10,
                    RxPeriod = 1000,
                    Smi1 = 10,
                    Smi2 = 20,
                    TxPeriod = 1,
                    Udv = 15
                });
            st.SourceSdtParameters.Add(
                new SourceSdtParameter
                {
                    CmThr = 200000,
                    NGuard = 30,
                    NRxSafe = 20,
                    RxPeriod = 2000,
                    Smi1 = 20,
                    Smi2 = 30,
                    TxPeriod = 2,
                    Udv = 16
                });


            // Same output path as TdbTestTotal.
            new Milatix.LionFramework.DataProviders.Tdb.TdbDataProvider().Write(tdb, "Test1.tdb");
        }

        [TestMethod(), TestCategory("TDB")]
        public void TdbTestDeviceConfiguration()
        {
            // The nested object initializer assigns Value on the MemorySize object that
            // DeviceConfiguration already holds instead of replacing it, so this relies on
            // MemorySize being non-null after construction.
            DeviceConfiguration dc = new DeviceConfiguration { MemorySize = { Value = 12345 } };

            byte[] data = dc.GetBytes();

            // Generate byte array to compare elements
            byte[] compare = new byte[8];

            // Header
            string t = "DM";
            // Layout checked: 'DM', Length 4, then MemorySize.Value at offset 4, 8 bytes in all.
            int l = 4;

            Encoding.ASCII.GetBytes(t).CopyTo(compare, 0);
            BitConverter.GetBytes((UInt16)l).CopyTo(compare, 2);
            // BitConverter writes in host byte order, so the expected bytes follow the machine's
            // order. CopyTo would throw if this value converted to more than 4 bytes.
            BitConverter.GetBytes(dc.MemorySize.Value).CopyTo(compare, 4);

            CompareByteData(compare, data);
        }

        [TestMethod(), TestCategory("TDB")]
        public void TdbTestTrdpProcess()
        {
            // Test element --> Quite ease.
            TrdpProcess te = new TrdpProcess();
            // 0x04D2 is 1234, so on a little-endian host offsets 4 to 7 read D2 04 00 00.
            te.CycleTime = 0x04D2;
            te.Blocking = true;
            te.TrafficShaping = true;
            te.Priority = 100;

            byte[] data = te.GetBytes();

            // Generate byte array to compare elements
            byte[] compare = new byte[12];

            // Header
            string t = "PR";
            // Expected 12 bytes: 'PR', Length 8, CycleTime at 4, then Blocking, TrafficShaping and
            // Priority as single bytes at 8 to 10, and a zero pad byte at 11.
            int l = 8;

            Encoding.ASCII.GetBytes(t).CopyTo(compare, 0);
            BitConverter.GetBytes((UInt16)l).CopyTo(compare, 2);
            BitConverter.GetBytes(te.CycleTime).CopyTo(compare, 4);
            // Booleans are encoded as a single byte, 1 or 0.
            compare[8] = te.Blocking ? (byte)1 : (byte)0;
            compare[9] = te.TrafficShaping ? (byte)1 : (byte)0;
            compare[10] = te.Priority;
            compare[11] = 0x00;

            CompareByteData(compare, data);
        }

        [TestMethod(), TestCategory("TDB")]
        public void TdbTestPdComParameter()
        {
            // Test element --> Quite ease.
            PdComParameter te = new PdComParameter();
            te.TimeoutValue = 0x04D2;
            te.ValidityBehaviour = true;
            te.TimeToLive = 100;
            te.QualityOfService = 200;
            te.Marshall = false;
            te.Callback = true;
            // 0x3039 is 12345; Port occupies the last two bytes, 14 and 15.
            te.Port = 0x3039;
            byte[] data = te.GetBytes();

            // Generate byte array to compare elements
            byte[] compare = new byte[16];

            // Header
            string t = "PP";
            // Expected 16 bytes, in an order unlike the one the properties are set in:
            // TimeoutValue at 4, TimeToLive then QualityOfService at 8 and 9, the three flags at
            // 10 to 12, a pad byte at 13 and Port at 14.
            int l = 12;

            Encoding.ASCII.GetBytes(t).CopyTo(compare, 0);
            BitConverter.GetBytes((UInt16)l).CopyTo(compare, 2);
            BitConverter.GetBytes(te.TimeoutValue).CopyTo(compare, 4);
            // TimeToLive and QualityOfService go straight into byte slots, so both must already be
            // byte-typed.
            compare[8] = te.TimeToLive;
            compare[9] = te.QualityOfService;
            compare[10] = te.Marshall ? (byte)1 : (byte)0;
            compare[11] = te.Callback ? (byte)1 : (byte)0;
            compare[12] = te.ValidityBehaviour ? (byte)1 : (byte)0;
            compare[13] = 0x00;
            BitConverter.GetBytes(te.Port).CopyTo(compare, 14);

            CompareByteData(compare, data);
        }

        [TestMethod(), TestCategory("TDB")]
        public void TdbTestMdComParameter()
        {
            // Test element --> Quite ease.
            MdComParameter te = new MdComParameter();
            te.ConfirmTimeout = 1234000;
            te.ReplyTimeout = 5234000;
            // 61234000 exceeds 65535, so this value survives only in a field of at least 32 bits.
            te.ConnectTimeout = 61234000;
            te.TimeToLive = 100;
            te.QualityOfService = 4;
            te.Protocol = Protocols.HTTP;
            te.Marshall = false;
            te.Callback = true;
            te.UdpPort = 0x4349;
            te.TcpPort = 0x4349;
            te.NumSessions = 0x44C;
            te.Retries = 3;
            byte[] data = te.GetBytes();

            // Generate byte array to compare elements
            byte[] compare = new byte[32];

            // Header
            string t = "MP";
            // Expected 32 bytes: three timeouts, TimeToLive and QualityOfService at 16 and 17,
            // flags at 18 and 19, Protocol at 20, a pad byte at 21, UdpPort and TcpPort at 22 and
            // 24, Retries at 26, a pad byte at 27, and NumSessions last at 28, although it is set
            // before Retries.
            int l = 28;

            Encoding.ASCII.GetBytes(t).CopyTo(compare, 0);
            BitConverter.GetBytes((UInt16)l).CopyTo(compare, 2);
            BitConverter.GetBytes(te.ConfirmTimeout).CopyTo(compare, 4);
            BitConverter.GetBytes(te.ReplyTimeout).CopyTo(compare, 8);
            BitConverter.GetBytes(te.ConnectTimeout).CopyTo(compare, 12);
            compare[16] = te.TimeToLive;
            compare[17] = te.QualityOfService;
            compare[18] = te.Marshall ? (byte)1 : (byte)0;
            compare[19] = te.Callback ? (byte)1 : (byte)0;
            // The enum is cast to a byte, so only its low 8 bits reach the record.
            compare[20] = (byte)te.Protocol;
            compare[21] = 0;
            BitConverter.GetBytes(te.UdpPort).CopyTo(compare, 22);
            BitConverter.GetBytes(te.TcpPort).CopyTo(compare, 24);
            compare[26] = te.Retries;
            compare[27] = 0x00;
            // 0x44C is 1100, written from offset 28 to the end of the array.
            BitConverter.GetBytes(te.NumSessions).CopyTo(compare, 28);

            CompareByteData(compare, data);
        }

        [TestMethod(), TestCategory("TDB")]
        public void TdbTestComParameterList()
        {
            // Test element --> Quite ease.
            ComParameterList te = new ComParameterList();
            te.ComParameters.Add(new ComParameter { Id = 1, QualityOfService = 4, Retries = 10, TimeToLive = 100 });
            te.ComParameters.Add(new ComParameter { Id = 2, QualityOfService = 8, Retries = 2, TimeToLive = 200 });
            byte[] data = te.GetBytes();

            // Generate byte array to compare elements
            byte[] compare = new byte[20];

            // Header
            string t = "CP";
            // Each ComParameter entry takes 8 bytes, so two entries give Length 16 and a 20-byte
            // record.
            int l = 16;

            Encoding.ASCII.GetBytes(t).CopyTo(compare, 0);
            BitConverter.GetBytes((UInt16)l).CopyTo(compare, 2);
            // Per entry: Id from offset 4, then QualityOfService before TimeToLive, the reverse of
            // the PdComParameter record, then Retries.
            BitConverter.GetBytes(te.ComParameters[0].Id).CopyTo(compare, 4);
            compare[8] = te.ComParameters[0].QualityOfService;
            compare[9] = te.ComParameters[0].TimeToLive;
            // The cast to short makes Retries take exactly two bytes, 10 and 11, whatever its own
            // type.
            BitConverter.GetBytes((short)te.ComParameters[0].Retries).CopyTo(compare, 10);

            // The second entry repeats the same pattern from offset 12.
            BitConverter.GetBytes(te.ComParameters[1].Id).CopyTo(compare, 12);
            compare[16] = te.ComParameters[1].QualityOfService;
            compare[17] = te.ComParameters[1].TimeToLive;
            BitConverter.GetBytes((short)te.ComParameters[1].Retries).CopyTo(compare, 18);

            CompareByteData(compare, data);
        }

        [TestMethod(), TestCategory("TDB")]
        public void TdbTestMdParameter()
        {
            MdParameter md = new MdParameter();
            TestMdParameter tmd = new TestMdParameter();

            // Each chained assignment sets the property on md and gives tmd the assigned value
            // itself, not a value read back from md.
            tmd.ConfirmTimeout = md.ConfirmTimeout = 1234000;
            tmd.ReplyTimeout = md.ReplyTimeout = 5234000;
            tmd.Marshall = md.Marshall = false;
            tmd.Callback = md.Callback = true;
            // Protocol is set separately because the struct stores it as a byte and needs an
            // explicit cast from the enum.
            md.Protocol = Protocols.HTTP;
            tmd.Protocol = (byte)Protocols.HTTP;

            // Get data to test
            byte[] data = md.GetBytes();

            // Tag bytes 0x54 and 0x4D are 'T' and 'M'. Retries is never set, so its byte at offset
            // 15 is zero on the expected side.
            tmd.T1 = 0x54;
            tmd.T2 = 0x4D;
            tmd.Length = 12;
            byte[] compare = StructureToByteArray(tmd);

            CompareByteData(compare, data);
        }

        [TestMethod(), TestCategory("TDB")]
        public void TdbTestPdParameter()
        {
            PdParameter pd = new PdParameter();
            TestPdParameter tpd = new TestPdParameter();

            tpd.Timeout = pd.Timeout = 1234000;
            tpd.Cycle = pd.Cycle = 5234000;
            // 0x03E8 is 1000.
            tpd.Redundant = pd.Redundant = 0x03E8;
            tpd.Marshall = pd.Marshall = false;
            tpd.Callback = pd.Callback = true;
            tpd.ValidityBehaviour = pd.ValidityBehaviour = true;
            // 52000 fits in a UInt16, whose maximum is 65535, so the cast keeps the value; larger
            // values would wrap modulo 65536 in the default unchecked context.
            int offsetAddress = 52000;
            UInt16 offset = (UInt16)offsetAddress;
            tpd.OffsetAddress = pd.OffsetAddress = offset;

            // Get data to test
            byte[] data = pd.GetBytes();

            tpd.T1 = 0x54; //T
            tpd.T2 = 0x50; //P
            // Length 20 counts from offset 4 to the end of the 24-byte struct, trailing padding
            // included.
            tpd.Length = 20;
            byte[] compare = StructureToByteArray(tpd);

            CompareByteData(compare, data);
        }

        [TestMethod(), TestCategory("TDB")]
        public void TdbTestSource()
        {
            // Test element --> Quite ease.
            Source ds = new Source();
            TestSource tds = new TestSource();
            // new TestUri() gives default fields. The lines below then set fields of the nested
            // structs in place, which works because tds is a local variable and not a property.
            tds.U1 = new TestUri();
            tds.U2 = new TestUri();
            tds.Id = ds.Id = 123;
            ds.Uri1.Value = "Test1";
            // The expected URI bytes are the string padded with NULs to exactly the 8-byte inline
            // size: 'Test1' plus three NULs here, 'Test12' plus two below.
            tds.U1.Uri = Encoding.UTF8.GetBytes("Test1\0\0\0");
            ds.Uri2.Value = "Test12";
            tds.U2.Uri = Encoding.UTF8.GetBytes("Test12\0\0");

            // Get data to test
            byte[] data = ds.GetBytes();

            // The tags are 'T','S' for the source and 'U','1' and 'U','2' for its two URIs.
            tds.T1 = 0x54;
            tds.T2 = 0x53;
            tds.U1.T1 = 0x55;
            tds.U1.T2 = 0x31;
            tds.U2.T1 = 0x55;
            tds.U2.T2 = 0x32;
            // The three Length fields are copied from the objects, not given as literals, so this
            // test checks tags, Id and URI bytes but takes whatever lengths the classes report.
            tds.Length = (ushort)ds.Length;
            tds.U1.Length = (ushort)ds.Uri1.Length;
            tds.U2.Length = (ushort)ds.Uri2.Length;
            byte[] compare = StructureToByteArray(tds);

            CompareByteData(compare, data);
        }

        [TestMethod(), TestCategory("TDB")]
        public void TdbTestDestination()
        {
            // Test element --> Quite ease.
            Destination ds = new Destination();
            TestDestination tds = new TestDestination();
            tds.U1 = new TestUri();
            tds.Id = ds.Id = 123;
            ds.Uri1.Value = "Test1";
            tds.U1.Uri = Encoding.UTF8.GetBytes("Test1\0\0\0");

            // Get data to test
            byte[] data = ds.GetBytes();

            // The tags are 'T','D' for the destination and 'U','1' for its only URI; the Length
            // values again come from the objects.
            tds.T1 = 0x54;
            tds.T2 = 0x44;
            tds.U1.T1 = 0x55;
            tds.U1.T2 = 0x31;
            tds.Length = (ushort)ds.Length;
            tds.U1.Length = (ushort)ds.Uri1.Length;
            byte[] compare = StructureToByteArray(tds);

            CompareByteData(compare, data);
        }

        [TestMethod(), TestCategory("TDB")]
        public void TdbTestTdbVersion()
        {
            TdbVersion tv = new TdbVersion();
            TestTdbVersion ttdbv = new TestTdbVersion();
            // Each field is set on both sides by chained assignment, and every value fits its byte
            // or UInt16 field.
            tv.Day = ttdbv.Day = 0x04;
            tv.Hour = ttdbv.Hour = 0x0A;
            tv.MajorVersion = ttdbv.Major = 0x01;
            tv.MinorVersion = ttdbv.Minor = 0x09;
            tv.Minute = ttdbv.Minute = 0x28;
            tv.Month = ttdbv.Month = 0x03;
            tv.Year = ttdbv.Year = 0x07E0;
            byte[] data = tv.GetBytes();

            ttdbv.T1 = 0x56; //V
            ttdbv.T2 = 0x45; //E
            // Length 8 covers Major, Minor, the two-byte Year and the four one-byte time fields.
            ttdbv.Length = 8;
            byte[] compare = StructureToByteArray(ttdbv);

            CompareByteData(compare, data);
        }

        [TestMethod(), TestCategory("TDB")]
        public void TdbTestDiagnostics()
        {
            Diagnostics d = new Diagnostics();

            TestDiagnostics td = new TestDiagnostics();
            // Only DataSetId is set; the value assigned to d also lands in the uint field
            // DataSetID.
            td.DataSetID = d.DataSetId = 0x04;
            byte[] data = d.GetBytes();
            // The tag characters are cast to bytes, giving the same bytes as the hex tags in the
            // other tests.
            td.T1 = (byte)'D';
            td.T2 = (byte)'I';
            td.Length = 4;

            byte[] compare = StructureToByteArray(td);

            CompareByteData(compare, data);
        }

        [TestMethod(), TestCategory("TDB")]
        public void TdbTestFileProtection()
        {
            FileProtection fp = new FileProtection();
            TestFileProtection tfp = new TestFileProtection();
            // The object's Sil0CheckSum is the value expected in the struct's NetXCheckSum field
            // at offsets 4 to 7.
            tfp.NetXCheckSum = fp.Sil0CheckSum = 0x12345678;
            byte[] data = fp.GetBytes();

            tfp.T1 = 0x43; //C
            tfp.T2 = 0x53; //S
            tfp.Length = 4;

            byte[] compare = StructureToByteArray(tfp);

            CompareByteData(compare, data);
        }

        [TestMethod(), TestCategory("TDB")]
        public void TdbTestLBus2Devices()
        {
            LBus2Devices ld = new LBus2Devices();
            TestLBus2Device tld = new TestLBus2Device();
            // The marshalled array is allocated with all 32 entries; only the first three get
            // values, so the other 29 are zero in the expected bytes.
            tld.Devices = new UInt16[32];
            tld.Devices[0] = ld.Devices[0] = 1000;
            tld.Devices[1] = ld.Devices[1] = 2000;
            tld.Devices[2] = ld.Devices[2] = 3000;
            byte[] data = ld.GetBytes();

            tld.T1 = 0x4C; //L
            tld.T2 = 0x44; //D
            // 68 is the 64 device bytes plus the 4-byte Crc32.
            tld.Length = 4 + 32 * 2 ;
            tld.Crc32 = 0x00;
            byte[] compare = StructureToByteArray(tld);
            // The Crc32 field was zeroed before marshalling, and the array is passed by reference
            // to UpdateCrc32 before the comparison, as in every test here whose struct ends in a
            // Crc32.
            UpdateCrc32(ref compare);

            CompareByteData(compare, data);
        }

        [TestMethod(), TestCategory("TDB")]
        public void TdbTestLBus2DeviceParameter()
        {
            LBus2DeviceParameter ldp = new LBus2DeviceParameter();
            TestLBus2DeviceParameter tldp = new TestLBus2DeviceParameter();
            // Allocated at the marshalled size of 16; five bytes are set and the other eleven stay
            // zero on the expected side.
            tldp.Parameter = new byte[16];
            // Slot 1 lands at offset 4, and the three padding bytes after it stay zero.
            tldp.Slot = ldp.Slot = 0x01;
            tldp.Parameter[0] = ldp.Parameter[0] = 0x01;
            tldp.Parameter[1] = ldp.Parameter[1] = 0x02;
            tldp.Parameter[2] = ldp.Parameter[2] = 0x03;
            tldp.Parameter[3] = ldp.Parameter[3] = 0x04;
            tldp.Parameter[4] = ldp.Parameter[4] = 0x05;
            byte[] data = ldp.GetBytes();

            tldp.T1 = 0x4C; //L
            tldp.T2 = 0x50; //P
            tldp.Length = 4 + 16 + 4; // slot + parameters + crc32 
            tldp.Crc32 = 0x00;
            byte[] compare = StructureToByteArray(tldp);
            UpdateCrc32(ref compare);

            CompareByteData(compare, data);
        }

        [TestMethod(), TestCategory("TDB")]
        public void TdbTestSourceSdtParamter()
        {
            SourceSdtParameter ssp = new SourceSdtParameter();
            TestSdtParmaeter tssp = new TestSdtParmaeter();
            tssp.Smi1 = ssp.Smi1 = 1;
            tssp.Smi2 = ssp.Smi2 = 2;
            tssp.Udv = ssp.Udv = 300;
            tssp.RxPeriod = ssp.RxPeriod = 400;
            tssp.TxPeriod = ssp.TxPeriod = 500;
            byte valByte = 6;
            tssp.NrxSafe = ssp.NRxSafe = valByte;
            UInt16 valUInt16 = 30;
            tssp.NGuard = ssp.NGuard = valUInt16;

            tssp.CmThr = ssp.CmThr = 1234;
            byte[] data = ssp.GetBytes();

            tssp.T1 = (byte)'S'; 
            tssp.T2 = (byte)'S';
            // Length 28 counts offsets 4 to 31, including the trailing Crc32.
            tssp.Length = 28;
            tssp.Crc32 = 0x00;
            byte[] compare = StructureToByteArray(tssp);
            UpdateCrc32(ref compare);

            CompareByteData(compare, data);
        }

        [TestMethod(), TestCategory("TDB")]
        public void TdbTestDestSdtParamter()
        {
            DestinationSdtParameter dsp = new DestinationSdtParameter();
            TestSdtParmaeter tdsp = new TestSdtParmaeter();
            tdsp.Smi1 = dsp.Smi1 = 1;
            tdsp.Smi2 = dsp.Smi2 = 2;
            tdsp.Udv = dsp.Udv = 300;
            tdsp.RxPeriod = dsp.RxPeriod = 400;
            tdsp.TxPeriod = dsp.TxPeriod = 500;
            byte valByte = 6;
            tdsp.NrxSafe = dsp.NRxSafe = valByte;
            UInt16 valUInt16 = 30;
            tdsp.NGuard = dsp.NGuard = valUInt16;

            tdsp.CmThr = dsp.CmThr = 1234;
            byte[] data = dsp.GetBytes();

            // The values and layout are the same as in the source test; only the second tag byte
            // differs, 'D' instead of 'S'.
            tdsp.T1 = (byte)'S';
            tdsp.T2 = (byte)'D';
            tdsp.Length = 28;
            tdsp.Crc32 = 0x00;
            byte[] compare = StructureToByteArray(tdsp);
            UpdateCrc32(ref compare);

            CompareByteData(compare, data);
        }

        [TestMethod(), TestCategory("TDB")]
        public void TdbTestSafeIoMapping()
        {
            // Test element --> Quite ease.
            SafeIoMapping im = new SafeIoMapping();
            TestSafeIoMapping tim = new TestSafeIoMapping();
            // Worked packing: the first mapping has slot 0 and offset 10, giving 10; the second
            // has slot 1 and offset 15, giving 15 + 1 × 2048 = 2063, which is 0x080F.
            tim.ComId = im.ComId = 1000;
            im.SafeElementMappings.Add(new SafeElementMapping { DataSetElementIdx = 100, IoSlot = 0, IoOffset = 10 });
            im.SafeElementMappings.Add(new SafeElementMapping { DataSetElementIdx = 200, IoSlot = 1, IoOffset = 15 });
            tim.ElementMappings0.DataSetElementIdx = im.SafeElementMappings[0].DataSetElementIdx;
            // The offset keeps only its low 11 bits through the mask 0x07FF, so offsets above 2047
            // lose their high bits, and the slot is shifted above them by multiplying by 2048; the
            // cast to UInt16 drops anything past 16 bits, so slots up to 31 fit.
            tim.ElementMappings0.IoSlotOffset = (UInt16)(((im.SafeElementMappings[0].IoOffset & 0x07FF)) + (((UInt16)im.SafeElementMappings[0].IoSlot) * 2048));
            tim.ElementMappings1.DataSetElementIdx = im.SafeElementMappings[1].DataSetElementIdx;
            // The same packing for the second mapping; the different bracketing does not change
            // the result, because multiplication binds before addition.
            tim.ElementMappings1.IoSlotOffset = (UInt16)(((im.SafeElementMappings[1].IoOffset & 0x07FF)) + ((UInt16)im.SafeElementMappings[1].IoSlot) * 2048);
            byte[] data = im.GetBytes();

            tim.T1 = 0x53; //S
            tim.T2 = 0x4D; //M
            // Length 16 covers ComId, the two 4-byte mappings and the Crc32.
            tim.Length = 16;
            tim.Crc32 = 0x00;
            byte[] compare = StructureToByteArray(tim);
            UpdateCrc32(ref compare);

            CompareByteData(compare, data);
        }

        [TestMethod(), TestCategory("TDB")]
        public void TdbTestIoMapping()
        {
            // Test element --> Quite ease.
            IoMapping im = new IoMapping();
            TestIoMapping tim = new TestIoMapping();
            tim.ComId = im.ComId = 1000;
            // These are the same two mappings as in the safe test, so IoSlotOffset is again 10 and
            // 2063.
            im.ElementMappings.Add(new ElementMapping { DataSetElementIdx = 100, IoSlot = 0, IoOffset = 10 });
            im.ElementMappings.Add(new ElementMapping { DataSetElementIdx = 200, IoSlot = 1, IoOffset = 15 });
            tim.ElementMappings0.DataSetElementIdx = im.ElementMappings[0].DataSetElementIdx;
            tim.ElementMappings0.IoSlotOffset = (UInt16)(((im.ElementMappings[0].IoOffset & 0x07FF)) + (((UInt16)im.ElementMappings[0].IoSlot) * 2048));
            tim.ElementMappings1.DataSetElementIdx = im.ElementMappings[1].DataSetElementIdx;
            tim.ElementMappings1.IoSlotOffset = (UInt16)(((im.ElementMappings[1].IoOffset & 0x07FF)) + ((UInt16)im.ElementMappings[1].IoSlot) * 2048);
            byte[] data = im.GetBytes();

            tim.T1 = 0x4D; //M
            tim.T2 = 0x41; //A
            // Length 12: ComId plus two 4-byte mappings, with no Crc32, so there is no UpdateCrc32
            // call.
            tim.Length = 12;
            byte[] compare = StructureToByteArray(tim);

            CompareByteData(compare, data);
        }

        [TestMethod(), TestCategory("TDB")]
        public void TdbTestDataSet()
        {
            // Test element --> Quite ease.
            DataSet ds = new DataSet();
            TestDataSet tds = new TestDataSet();
            tds.ID = ds.Id = 1000;
            // The two elements fill both fixed TestElement slots. ElementType goes into the
            // struct's 32-bit Type field, and the second element has 0 relevant bits.
            ds.Elements.Add(new Element { ArraySize = 1, ElementType = 1, RelevantBitLength = 2 });
            ds.Elements.Add(new Element { ArraySize = 1, ElementType = 2, RelevantBitLength = 0 });
            tds.Element0.ArraySize = ds.Elements[0].ArraySize;
            tds.Element0.Type = ds.Elements[0].ElementType;
            tds.Element0.RelevantBitLength = ds.Elements[0].RelevantBitLength;
            tds.Element1.ArraySize = ds.Elements[1].ArraySize;
            tds.Element1.Type = ds.Elements[1].ElementType;
            tds.Element1.RelevantBitLength = ds.Elements[1].RelevantBitLength;
            byte[] data = ds.GetBytes();

            tds.T1 = 0x44; //D
            tds.T2 = 0x53; //S
            // Length 20: ID plus two 8-byte elements.
            tds.Length = 20;
            byte[] compare = StructureToByteArray(tds);

            CompareByteData(compare, data);
        }

        [TestMethod(), TestCategory("TDB")]
        public void TdbTestSafeDataSet()
        {
            // Test element --> Quite ease.
            SafeDataSet ds = new SafeDataSet();
            TestSafeDataSet tds = new TestSafeDataSet();
            tds.ID = ds.Id = 1000;
            // The elements are the same as in TdbTestDataSet; the safe record differs only by its
            // trailing Crc32.
            ds.Elements.Add(new Element { ArraySize = 1, ElementType = 1, RelevantBitLength = 2 });
            ds.Elements.Add(new Element { ArraySize = 1, ElementType = 2, RelevantBitLength = 0 });
            tds.Element0.ArraySize = ds.Elements[0].ArraySize;
            tds.Element0.Type = ds.Elements[0].ElementType;
            tds.Element0.RelevantBitLength = ds.Elements[0].RelevantBitLength;
            tds.Element1.ArraySize = ds.Elements[1].ArraySize;
            tds.Element1.Type = ds.Elements[1].ElementType;
            tds.Element1.RelevantBitLength = ds.Elements[1].RelevantBitLength;
            byte[] data = ds.GetBytes();

            tds.T1 = 0x44; //D
            tds.T2 = 0x53; //S
            // The tag is the same 'DS' as for the plain data set, and Length grows from 20 to 24
            // for the Crc32.
            tds.Length = 24;
            tds.Crc32 = 0x00;
            byte[] compare = StructureToByteArray(tds);
            UpdateCrc32(ref compare);

            CompareByteData(compare, data);
        }
    }
}
