/*
 * Tests that a TDB file survives a write and read through TdbDataProvider. One content object
 * fills each major section: device, data sets, bus interface with a telegram, LBus2 configuration,
 * and the safe telegram, data set and I/O mapping parts. The test writes this content to a
 * temporary file, reads it back, checks two values, and then passes the file's bytes and the
 * re-serialized content to CompareByteData.
 */
namespace Milatix.LionFramework.Data.Tdb.Tests
{
    using System.IO;
    using Microsoft.VisualStudio.TestTools.UnitTesting;
    using Milatix.LionFramework.DataProviders.Tdb;

    [TestClass()]
    public class TdbReadTests : BaseTdbTest
    {
        /// <summary>
        /// A TDB file read back by TdbDataProvider gives the content that was written: writing it
        /// again gives the same bytes.
        /// </summary>
        [TestMethod(), TestCategory("TDB")]
        public void TdbWriteReadRoundTrip()
        {
            // The content links its parts through shared keys: data set Id 1001 is the DataSetId
            // of both telegrams and the Id of the safe data set, and ComId 7 is shared by the
            // telegram, both I/O mappings and the safe telegram.
            TdbContent tdb = new TdbContent { TargetDeviceKey = 1 };
            tdb.Device.HostName.Value = "Host";
            // These null assignments, together with LeaderIp and MdParameter below, make the round
            // trip run with those members unset.
            tdb.Device.Type = null;
            tdb.Device.TargetDeviceType.Type = 2;
            tdb.Device.ComParameterList.ComParameters.Add(new ComParameter { Id = 1, QualityOfService = 3, TimeToLive = 64, Retries = 2 });
            DataSet ds = new DataSet { Id = 1001 };
            // In TdbFundamentalDataTypes, code 6 is Int32. The safe element further down uses code
            // 1 with relevant bit length 8, which is the BITSET8 case.
            ds.Elements.Add(new Element { ArraySize = 4, ElementType = 6 });
            tdb.Device.DataSetList.Add(ds);
            BusInterface bi = new BusInterface("E2");
            bi.HostIp.Value = 0x0100A8C0;
            bi.LeaderIp = null;
            bi.MdComParameter.Protocol = Protocols.UdpTcp;
            Telegram t = new Telegram { ComId = 7, DataSetId = 1001, IsSafetyEnabled = true, Create = true };
            t.MdParameter = null;
            t.PdParameter.Cycle = 100000;
            Source src = new Source { Id = 1 };
            src.Uri1.Value = "a";
            t.Sources.Add(src);
            Destination dst = new Destination { Id = 2 };
            dst.Uri1.Value = "grp.dest";
            t.Destinations.Add(dst);
            bi.Telegrams.Add(t);
            tdb.Device.BusInterfaceList.Add(bi);
            tdb.Device.LBus2Config.DiagnosticsList.DiagnosticsColl.Add(new Diagnostics { DataSetId = 1002 });
            tdb.Device.LBus2Config.ModuleInformationColl.ModuleInformationColl.Add(new ModuleInformation { ArticleNumber = "A-1", ModuleId = 3, Description = "Input" });
            IoMapping mapping = new IoMapping { ComId = 7 };
            mapping.ElementMappings.Add(new ElementMapping { DataSetElementIdx = 1, IoSlot = 2, IoOffset = 3 });
            tdb.Device.LBus2Config.IoMappings.IoMappings.Add(mapping);
            // Devices is indexed directly, so a new TdbContent must already have a slot at index
            // 0.
            tdb.Cortex.LBus2Devices.LBus2Devices.Devices[0] = 1001;
            tdb.Cortex.LBus2Devices.LBus2DeviceParameters.Add(new LBus2DeviceParameter { Parameter = new byte[] { 1, 2 } });
            SafeTelegram st = new SafeTelegram { ComId = 7, DataSetId = 1001, isPDTelegramm = true };
            st.SourceSdtParameters.Add(new SourceSdtParameter { Smi1 = 5, NRxSafe = 3, CmThr = 10 });
            st.DestinationSdtParameters.Add(new DestinationSdtParameter { Smi2 = 6, NGuard = 30 });
            tdb.Cortex.SafeTelegrams.Add(st);
            SafeDataSet sds = new SafeDataSet { Id = 1001 };
            sds.Elements.Add(new Element { ElementType = 1, RelevantBitLength = 8 });
            tdb.Cortex.SafeDataSets.Add(sds);
            SafeIoMapping sm = new SafeIoMapping { ComId = 7 };
            sm.SafeElementMappings.Add(new SafeElementMapping { DataSetElementIdx = 0, IoSlot = 1, IoOffset = 2047 });
            tdb.Cortex.SafeIoMappings.SafeIoMappings.Add(sm);

            // The file name is fixed, so each run overwrites the file left by the previous run.
            string path = Path.Combine(Path.GetTempPath(), "TdbWriteReadRoundTrip.tdb");
            TdbDataProvider provider = new TdbDataProvider();
            provider.Write(tdb, path);
            TdbContent read = provider.Read(path);

            // This checks a top-level value and the most deeply nested string: the destination URI
            // under bus interface, telegram and destination.
            Assert.AreEqual(1, read.TargetDeviceKey);
            Assert.AreEqual("grp.dest", read.Device.BusInterfaceList[0].Telegrams[0].Destinations[0].Uri1.Value);
            // The bytes on disk and the bytes produced again from the read content are compared,
            // so any field that the reader drops or changes shows up here.
            CompareByteData(File.ReadAllBytes(path), read.GetBytes());
        }
    }
}
