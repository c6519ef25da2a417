using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Practices.Prism.Events;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Data.TrdpToTdb;
using Milatix.LionFramework.DataProviders.Tdb;
using Milatix.LionFramework.DataProviders.Trdp;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container;
using Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Content;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Tests
{
    /// <summary>
    /// The jobs of the TRDP SIL2 slave configurator that run without WPF: the device file through
    /// DeviceContainer, the MULTIPROG type and node-properties files and the configuration limits.
    /// </summary>
    [TestClass]
    public class TrdpSil2Tests
    {
        private static readonly string SamplePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Samples", "sil2device.xml");

        private string _tempDir;

        [TestInitialize]
        public void Init()
        {
            _tempDir = Path.Combine(Path.GetTempPath(), "TrdpSil2Tests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_tempDir);
            // The "file created" message box needs WPF.
            TrdpDataIdTypeTextGenerator.FileCreatedMessage = filename => { };
        }

        [TestCleanup]
        public void Cleanup()
        {
            Directory.Delete(_tempDir, true);
        }

        private static Device ReadSample()
        {
            return new DeviceDataProvider().Read(SamplePath);
        }

        [TestMethod]
        public void SaveDevice_ChangedDevice_ReadsBackWithChangesAndUnchangedParts()
        {
            Device original = ReadSample();
            Device unchanged = ReadSample();
            var container = new DeviceContainer(original);
            container.HostName = "changed-host";
            container.AddDataSet(new DataSetContainer(new DataSet { Id = 1004, Name = "Added" }));
            string path = Path.Combine(_tempDir, "saved.xml");

            // A save that can't write the file leaves the device dirty.
            container.SaveDevice(Path.Combine(_tempDir, "missing", "saved.xml"));
            Assert.IsTrue(container.IsDirty);

            container.SaveDevice(path);
            Device readBack = new DeviceDataProvider().Read(path);

            Assert.AreEqual("changed-host", readBack.HostName);
            CollectionAssert.AreEqual(new uint[] { 1001, 1002, 1003, 1004 }, readBack.DataSets.Select(ds => ds.Id).ToArray());
            for (int i = 0; i < unchanged.DataSets.Length; i++)
                Assert.AreEqual(unchanged.DataSets[i], readBack.DataSets[i], "data set " + unchanged.DataSets[i].Id);
            CollectionAssert.AreEqual(unchanged.BusInterfaces[0].Telegrams, readBack.BusInterfaces[0].Telegrams);
            CollectionAssert.AreEqual(unchanged.ComParameters, readBack.ComParameters);
            CollectionAssert.AreEqual(unchanged.LBus2Config.Diagnostics, readBack.LBus2Config.Diagnostics);
            Assert.AreEqual(unchanged.LBus2Config.FileProtection, readBack.LBus2Config.FileProtection);
            Assert.AreEqual((ushort)DateTime.Now.Year, readBack.LBus2Config.TdbVersion.Year);
            Assert.AreEqual("Sample", readBack.LBus2Config.TdbVersion.ConfigurationName);

            // Loaded again, the telegram directions and the diagnostic data set come back.
            var reloaded = new DeviceContainer(readBack);
            CollectionAssert.AreEqual(new[] { Directions.Source, Directions.Sink }, reloaded.BusInterfaces[0].Telegrams.Select(t => t.Direction).ToArray());
            Assert.IsTrue(reloaded.BusInterfaces[0].Telegrams[1].IsSafeTelegram);
            CollectionAssert.AreEqual(new uint[] { 1002 }, reloaded.DiagnosticDatasets.Select(ds => ds.Id).ToArray());
        }

        [TestMethod]
        public void OpenFailed_FileViewModelLeavesTheTdbExportToTheOtherFiles()
        {
            var events = new EventAggregator();
            ServiceLocator.Instance.RegisterInstanceAsSingleton<IEventAggregator>(events);
            // As the file view handler does: the new tab is selected, then the file is loaded.
            var viewModel = new TdbSil2FileViewModel { IsSelected = true };

            viewModel.Filename = Path.Combine(_tempDir, "missing.xml");

            Assert.IsNull(viewModel.Filename);
            Assert.AreEqual(ResultCondition.Error, viewModel.OpenResults.Condition);
            // Another file's header exports: the tab that never opened has no device to export.
            events.GetEvent<ExportTdbEvent>().Publish(new ExportTdbEvent());
        }

        [TestMethod]
        public void SavedDevice_TargetDeviceOrMemorySizeEdit_MarksDeviceDirty()
        {
            var container = new DeviceContainer(ReadSample());
            string path = Path.Combine(_tempDir, "saved.xml");
            container.SaveDevice(path);
            Assert.IsFalse(container.IsDirty);

            // The header edits these without touching the (already reset) safety checksum.
            container.TargetDevice.MajorVersion++;
            Assert.IsTrue(container.IsDirty);

            container.SaveDevice(path);
            container.DeviceConfiguration.MemorySize++;
            Assert.IsTrue(container.IsDirty);
        }

        [TestMethod]
        public void RemoveAllDataSets_SavedWithoutDiagnosticDataSet_OpensAgain()
        {
            var container = new DeviceContainer(ReadSample());
            string path = Path.Combine(_tempDir, "saved.xml");

            // As the header's "Remove all datasets" and the file's save do.
            foreach (BusInterfaceContainer bus in container.BusInterfaces)
                bus.RemoveAllTelegrams();
            foreach (Diagnostics diag in container.LBus2Config.Entity.Diagnostics)
                diag.DatasetId = 0;
            container.RemoveAllDataSets();
            container.ApplyDiagnosticDatasets();
            container.SaveDevice(path);

            var reloaded = new DeviceContainer(new DeviceDataProvider().Read(path));
            Assert.AreEqual(0, reloaded.DataSets.Count);
            Assert.AreEqual(0, reloaded.DiagnosticDatasets.Count);
        }

        [TestMethod]
        public void ContainerEdit_MarksDirtyUntilReset_ReadDoesNot()
        {
            var container = new ComParameterContainer(new ComParameter { Id = 3, TimeToLive = 64 });
            Assert.IsFalse(container.IsDirty);

            container.TimeToLive = 32;
            Assert.IsTrue(container.IsDirty);

            container.Reset();
            Assert.IsFalse(container.IsDirty);
            Assert.AreEqual(64u, container.TimeToLive);
        }

        [TestMethod]
        public void Open_DiagnosticsNamingMissingDataSet_LoadsWithoutThatDiagnosticDataSet()
        {
            Device device = ReadSample();
            device.LBus2Config.Diagnostics = new[] { new Diagnostics { DatasetId = 1002 }, new Diagnostics { DatasetId = 4711 } };

            var container = new DeviceContainer(device);

            CollectionAssert.AreEqual(new uint[] { 1002 }, container.DiagnosticDatasets.Select(ds => ds.Id).ToArray());
        }

        [TestMethod]
        public void IsChildOf_CycleWithoutSearchedDataSet_ReturnsFalse()
        {
            var a = new DataSetContainer(new DataSet { Id = 1001, Name = "A", Elements = new[] { new Element { Name = "b", Type = "1002" } } });
            var b = new DataSetContainer(new DataSet { Id = 1002, Name = "B", Elements = new[] { new Element { Name = "a", Type = "1001" } } });
            var c = new DataSetContainer(new DataSet { Id = 1003, Name = "C", Elements = new[] { new Element { Name = "x", Type = "UINT8" } } });
            var datasets = new System.Collections.Generic.List<DataSetContainer> { a, b, c };

            Assert.IsFalse(DatasetsHelper.IsChildOf(datasets, 1001, 1003));
            Assert.IsTrue(DatasetsHelper.IsChildOf(datasets, 1001, 1002));
        }

        [TestMethod]
        public void DatasetsUpdate_NestedDataSet_KeepsItsId()
        {
            var container = new DeviceContainer(ReadSample());
            // 1003 nests 1002.
            var datasets = new DatasetsViewModel { DeviceContainer = container, SelectedDataSet = container.DataSets.Single(ds => ds.Id == 1002), Id = 1005 };
            // The id box validates as the screen's binding does.
            Assert.AreEqual(string.Empty, ((System.ComponentModel.IDataErrorInfo)datasets)["Id"]);

            datasets.UpdateCommand.Execute(null);

            Assert.IsTrue(container.DataSets.Any(ds => ds.Id == 1002));
        }

        [TestMethod]
        public void TelegramReset_AsClearDoes_KeepsOneDestination()
        {
            TelegramContainer telegram = new DeviceContainer(ReadSample()).BusInterfaces[0].Telegrams[0];

            // The telegram parameter screen's Clear resets the telegram to its last applied state.
            telegram.Reset();
            telegram.ApplyChanges();

            Assert.AreEqual(1, telegram.Destinations.Count);
            Assert.AreEqual(1, telegram.Entity.Destinations.Length);
        }

        [TestMethod]
        public void GreateTYBFileStructure_NestedArrayAnd64BitElements_WritesTypeFile()
        {
            var container = new DeviceContainer(ReadSample());
            string path = Path.Combine(_tempDir, "TRDPDataIdType.TYB");

            TrdpDataIdTypeTextGenerator.GreateTYBFileStructure(path, container);
            // Compared line by line with the padding collapsed.
            string text = string.Join("\n", File.ReadAllLines(path).Select(l => Regex.Replace(l.Trim(), " +", " ")));

            // Constant types, each one a data set uses.
            StringAssert.Contains(text, "TYPE (* ProConOS type for INT64 *)\nINT64 :\nSTRUCT\nLowDINT : DINT;\nHighDINT : DINT;\nEND_STRUCT;\nEND_TYPE\n");
            StringAssert.Contains(text, "DATETIME48 :\nSTRUCT\nUNIXTime : UDINT;\nTick : UINT;\nEND_STRUCT;\nEND_TYPE\n");
            // The array sub type comes before the data set type that uses it.
            StringAssert.Contains(text, "TYPE\nDataId1001_SubType00 : ARRAY [ 0..3 ] of UINT;\nEND_TYPE\nTYPE\nDataId1001_Type : (* Speed *)\nSTRUCT\n"
                + "Flag : BYTE;\nBig : INT64;\nValues : DataId1001_SubType00;\nSPARE00 : USINT;\nEND_STRUCT;\nEND_TYPE");
            StringAssert.Contains(text, "DataId1002_Type : (* Clock *)\nSTRUCT\nTime : DATETIME48;\nEND_STRUCT;");
            // A nested data set is referenced by its type; a space in a name becomes '_'.
            StringAssert.Contains(text, "DataId1003_Type : (* Outer *)\nSTRUCT\nDoor_state : DataId1002_Type;\nEND_STRUCT;");
        }

        [TestMethod]
        public void GreateTYBFileStructure_TwoConstantTypesAndNestedArray_DefinesEachTypeAndNamesTheNestedType()
        {
            var container = new DeviceContainer(ReadSample());
            container.AddDataSet(new DataSetContainer(new DataSet { Id = 1004, Name = "Both", Elements = new[] {
                new Element { Name = "Real", Type = "REAL64" }, new Element { Name = "Stamp", Type = "TIMEDATE64", Offset = 64 },
                new Element { Name = "Clocks", Type = "1002", ArraySize = 2, Offset = 128 } } }));
            string path = Path.Combine(_tempDir, "TRDPDataIdType.TYB");

            TrdpDataIdTypeTextGenerator.GreateTYBFileStructure(path, container);
            string text = string.Join("\n", File.ReadAllLines(path).Select(l => Regex.Replace(l.Trim(), " +", " ")));

            foreach (string type in new[] { "INT64", "REAL64", "DATETIME48", "DATETIME64" })
                Assert.AreEqual(1, Regex.Matches(text, "^" + type + " :$", RegexOptions.Multiline).Count, type);
            StringAssert.Contains(text, "DataId1004_SubType00 : ARRAY [ 0..1 ] of DataId1002_Type;");
            StringAssert.Contains(text, "STRUCT\nReal : REAL64;\nStamp : DATETIME64;\nClocks : DataId1004_SubType00;\nEND_STRUCT;");
        }

        [TestMethod]
        public void GreateTYBFileStructure_TwoSpareArrays_EachHasItsOwnSubType()
        {
            var container = new DeviceContainer(ReadSample());
            container.AddDataSet(new DataSetContainer(new DataSet { Id = 1004, Name = "Spares", Elements = new[] {
                new Element { Name = "spare", Type = "UINT8", ArraySize = 2 }, new Element { Name = "spare", Type = "UINT16", ArraySize = 4, Offset = 16 } } }));
            string path = Path.Combine(_tempDir, "TRDPDataIdType.TYB");

            TrdpDataIdTypeTextGenerator.GreateTYBFileStructure(path, container);
            string text = string.Join("\n", File.ReadAllLines(path).Select(l => Regex.Replace(l.Trim(), " +", " ")));

            StringAssert.Contains(text, "DataId1004_SubType00 : ARRAY [ 0..1 ] of USINT;");
            StringAssert.Contains(text, "DataId1004_SubType01 : ARRAY [ 0..3 ] of UINT;");
            StringAssert.Contains(text, "STRUCT\nspare00 : DataId1004_SubType00;\nspare01 : DataId1004_SubType01;\nEND_STRUCT;");
        }

        [TestMethod]
        public void GreateTYBFileStructure_FolderMissing_SaysNothingCreated()
        {
            string created = null;
            TrdpDataIdTypeTextGenerator.FileCreatedMessage = filename => created = filename;

            TrdpDataIdTypeTextGenerator.GreateTYBFileStructure(Path.Combine(_tempDir, "missing", "TRDPDataIdType.TYB"), new DeviceContainer(ReadSample()));

            Assert.IsNull(created);
        }

        [TestMethod]
        public void GreateNodePropsFileStructure_WritesGuidAndTimestamps()
        {
            Guid guid = Guid.NewGuid();
            string path = Path.Combine(_tempDir, "NodeProperties.xml");

            TrdpDataIdTypeTextGenerator.GreateNodePropsFileStructure(path, guid);
            NodeProperties props;
            using (var reader = new StreamReader(path))
                props = new TrdpDataProvider().Read(reader);

            Assert.AreEqual(1, props.Nodes.Count);
            Assert.AreEqual(guid, props.Nodes[0].GUID);
            Assert.AreEqual(DateTime.Now.Date, props.Nodes[0].Timestamp.Created.Date);
            Assert.AreEqual(DateTime.Now.Date, props.Nodes[0].Timestamp.LastChange.Date);
        }

        [TestMethod]
        public void ExportTdb_WritesTdbThatConvertsBackToTheDevice()
        {
            var container = new DeviceContainer(ReadSample());
            string path = Path.Combine(_tempDir, "sample.tdb");

            TdbSil2FileViewModel.ExportTdb(container, path);
            Device device = TrdpTdbConverter.Convert(new TdbDataProvider().Read(path));

            CollectionAssert.AreEqual(new uint[] { 1001, 1002, 1003 }, device.DataSets.Select(ds => ds.Id).ToArray());
            CollectionAssert.AreEqual(new uint[] { 1001, 1003 }, device.BusInterfaces[0].Telegrams.Select(t => t.ComId).ToArray());
            Assert.AreEqual(1000u, device.BusInterfaces[0].Telegrams[1].Sources[0].SdtParameter.Smi1);
        }

        [TestMethod]
        public void CheckConfigurationSettings_ElementLimit()
        {
            var container = new DeviceContainer(ReadSample());
            Assert.AreEqual("", DatasetsHelper.checkConfigurationSettings(container));

            DataSetContainer speed = container.DataSets[0];
            while (speed.Elements.Count < 65)
                speed.AddElement(new ElementContainer(new Element { Name = "E" + speed.Elements.Count, Type = "UINT8" }));

            StringAssert.Contains(DatasetsHelper.checkConfigurationSettings(container), "dataset [1001] : Speed. (configured: 65 , limit: 64)");
        }
    }
}
