/*
 * Runs four MSTest cases. Each one builds a Trdp Device object graph in memory and passes it,
 * together with a relative result path, to WriteAndReadUsingFileAndValidate. It then asserts only
 * that the call returned a non-null value. One builder fills every part with the values used as
 * the reference. The other three keep that layout but change values, leave FileProtection
 * unassigned, or leave single properties unset. Each test wraps its work in BeginLogging and
 * EndLogging, which write through a static TestContext reference that the framework must set
 * before the first log call, and TestInitialize resets TestInMemory to false before every case.
 */
using System;
using System.Reflection;
using System.Linq;
using Milatix.LionFramework.Data.Trdp;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml.Xsl;

namespace UnitTest.Milatix.LionFramework.Data.Trdp.Tests
{
    /// <summary>
    /// Summary description for UnitTest.Milatix.LionFramework.Data.Trdp
    /// </summary>
    [TestClass]
    public class ReadValidateInvalidAndValidFiles : BaseUnitTest
    {
        private static string _strLog;
        private static string _strAssert;
        private static bool _testResult;

        /// <summary>
        /// Holds the framework-supplied context in a static field. Every instance of this class and
        /// every logging helper therefore share whichever context was assigned last. All log output
        /// in this class goes through this reference. If it is still null when a log call runs,
        /// that call throws NullReferenceException instead of writing anything.
        /// </summary>
        private static TestContext _testContextInstance;

        /// <summary>
        ///Gets or sets the test context which provides
        ///information about and functionality for the current test run.
        ///</summary>
        public TestContext TestContext
        {
            get
            {
                return _testContextInstance;
            }
            set
            {
                // MSTest assigns this property on the test class instance before it runs a test
                // method. That assignment is what makes the static field usable by BeginLogging
                // and EndLogging. Because the setter writes to a static, the value outlives the
                // instance that received it, and the next instance's context replaces it.
                _testContextInstance = value;
            }
        }

        private static void AddLogging(string logMessage)
        {            
            _testContextInstance.WriteLine(logMessage);
        }

        /// <summary>
        /// Writes a start banner for the given test method. It then echoes the TestCategory and
        /// Description attributes declared on that method, so the test output shows what ran and
        /// what it is meant to prove. The passed MethodBase is used only through its Name: the
        /// attributes are looked up again by that name on this class, rather than read from the
        /// MethodBase itself.
        /// </summary>
        private void BeginLogging(MethodBase method)
        {
            // Local time, turned into text by DateTime.ToString() with the current culture. The
            // banner's date format therefore follows the regional settings of the machine that
            // runs the tests. Nothing in this class parses the text back.
            DateTime dt = DateTime.Now;
            // The trailing \n combined with WriteLine leaves an empty line after the banner. For
            // TestValidDevice the output reads "------- Beginn: <local time> | TestName:
            // TestValidDevice -------".
            string log =string.Format("------- Beginn: {0} | TestName: {1} -------\n", dt.ToString(), method.Name);

            _testContextInstance.WriteLine(log);
            // Type.GetMethod(string) searches public methods only. It throws
            // AmbiguousMatchException when several public overloads share the name, and returns
            // null for a name it cannot find, in which case the chained GetCustomAttributes call
            // throws NullReferenceException. The four test methods are public and have no
            // overloads, so the lookup resolves for them. Passing false returns only attributes
            // declared directly on the method.
            object[] attrs = typeof(ReadValidateInvalidAndValidFiles).GetMethod(method.Name.ToString()).GetCustomAttributes(false);

            // Both locals only hold the result of the per-item cast inside the loops below. Their
            // values after the loops carry no meaning.
            TestCategoryAttribute _testCategory = null;
            DescriptionAttribute _description = null;

            // First pass: print every category of every TestCategory attribute. A method may carry
            // several such attributes, and each may list several categories, so both levels are
            // iterated. For [TestCategory("UnitTest")] this produces the single line
            // "TestCategory: UnitTest".
            foreach (object attr in attrs)
            {
                // The as cast yields null for attributes of any other type, such as TestMethod or
                // Description. The null check below skips those.
                _testCategory = attr as TestCategoryAttribute;

                if (_testCategory != null)
                {
                    // TestCategories is a collection, so one attribute with several category names
                    // prints one line per name.
                    foreach (string s in _testCategory.TestCategories)
                    {
                        _testContextInstance.WriteLine("TestCategory: " + s);
                    }
                }
            }

            // Second pass over the same attribute array. Descriptions are written only after all
            // categories, whatever order reflection returns the attributes in. Merging both checks
            // into one loop would make the order of the two kinds of line depend on that order.
            foreach (object attr in attrs)
            {
                // Description resolves to the MSTest attribute from
                // Microsoft.VisualStudio.TestTools.UnitTesting, because that is the only imported
                // namespace that declares a type of that name.
                _description = attr as DescriptionAttribute;

                if (_description != null)
                {
                    // The description strings on the tests are built from concatenated literals
                    // without line breaks, so each one is written as a single "TestDescription: "
                    // line.
                    _testContextInstance.WriteLine("TestDescription: " + _description.Description);
                }
            }
        }

        /// <summary>
        /// Writes the closing banner that matches BeginLogging's start banner for the same method.
        /// Each test calls it as its last statement, so it runs only when the assertion before it
        /// passed. A failing assertion throws, and the log then holds a start banner with no end
        /// banner.
        /// </summary>
        private void EndLogging(MethodBase method)
        {
            DateTime dt = DateTime.Now;
            // The leading \n puts an empty line between the test's own output and the closing
            // banner. The time uses the same culture-dependent format as the start banner, so
            // subtracting the two times shows how long the test took.
            string log = string.Format("\n------- Ende: {0} | TestName: {1} -------", dt.ToString(), method.Name);

            _testContextInstance.WriteLine(log);
        }

        // Use TestInitialize to run code before running each test 
        [TestInitialize]
        public void TestInitialize()
        {
            // Runs before every test method. TestInMemory is inherited from BaseUnitTest. Setting
            // it to false here gives each test the same starting value, even if an earlier test in
            // the same run changed it.
            TestInMemory = false;
        }

        // Use TestCleanup to run code after each test has run
        [TestCleanup]
        public void TestCleanup()
        {
        }

        /// <summary>
        /// A test with a valid Device object is created and an XML file based on this object is properly created.
        /// After created an XML based on the Device object, a function for reading and validate the file is called.
        /// The file is properly read and validated against the XSD.
        /// </summary>
        [TestMethod]
        [TestCategory("UnitTest")]
        [Description("Test Beschreibung: An object from class Device is properly created and filled with valid values. " +
                     "Then a function which created the correspondent XML file, reads it again and validates it against the XSD is called. " +
                     "A valid xml must be created and validated with the XSD schema. No XSD schema validation errors are displayed.")]
        public void TestValidDevice()
        {
            // GetCurrentMethod is evaluated inside the test method, so it returns this test's
            // MethodBase. BeginLogging needs that object's Name both for the banner and for its
            // attribute lookup. The call is repeated at the end instead of being kept in a
            // variable, and both calls return the same method.
            BeginLogging(System.Reflection.MethodBase.GetCurrentMethod());

            // Relative path with a Windows backslash separator. Used as a file path, it resolves
            // against the process's current working directory at run time, not against the source
            // folder.
            var resultPath = @"Results\CreateValidFile.xml";
            // Builds the reference Device and hands it, together with the path, to
            // WriteAndReadUsingFileAndValidate. The assertion checks only that the returned value
            // is not null; its message is shown when the value is null. An exception thrown by the
            // builder or by the helper also fails the test, and in that case EndLogging is not
            // reached.
            Assert.IsNotNull(WriteAndReadUsingFileAndValidate(CreateValidFile(), resultPath), "The XML file was not properly created");

            EndLogging(System.Reflection.MethodBase.GetCurrentMethod());
        }

        /// <summary>
        /// A test with a Device object created from earlier specifications and which contains invalid values is created 
        /// An XML file based on this object is properly created.
        /// After created an XML based on the Device object, a function for reading and validate the file is called.
        /// XSD schema validation errors relating to the invalid values are displayed.
        /// </summary>
        [TestMethod]
        [TestCategory("UnitTest")]
        [Description("Test Beschreibung: An object from class Device is properly created and filled with valid values " +
                     "for some elements and invalid values for otheres. " +
                     "Then a function which creates the correspondent XML file, reads it again and validates it against the XSD, is called. " +
                     "XSD schema validation errors relating to the invalid values must be displayed in the result.")]
        public void TestDeviceWithInvalidValues()
        {
            // Same logging bracket as the other tests, so the banner names
            // TestDeviceWithInvalidValues and lists its category and description.
            BeginLogging(System.Reflection.MethodBase.GetCurrentMethod());

            // Each of the four tests uses a different file name under Results, so no two tests
            // pass the same path to the helper.
            string resultPath = @"Results\CreateFileWithInvalidValues.xml";
            // Same call pattern as TestValidDevice, but with the altered Device from
            // CreateFileWithInvalidValues. This assertion has no message. It checks only for a
            // non-null return and does not look at any validation messages the helper may produce.
            Assert.IsNotNull(WriteAndReadUsingFileAndValidate(CreateFileWithInvalidValues(), resultPath));

            EndLogging(System.Reflection.MethodBase.GetCurrentMethod());
        }

        /// <summary>
        /// A test with a Device object created from earlier specifications and containing valid values, except for some required elements, is created 
        /// An XML file based on this object is properly created.
        /// After created an XML based on the Device object, a function for reading and validate the file is called.
        /// XSD schema validation errors relating to the missing required elements are displayed.
        /// </summary>
        [TestMethod]
        [TestCategory("UnitTest")]
        [Description("Test Beschreibung: An object from class Device is properly created and filled with valid values, " +
                     "except for some required elements. " +
                     "Then a function which creates the correspondent XML file, reads it again and validates it against the XSD, is called. " +
                     "Since some required elemnts are not set, XSD schema validation errors related to missing required elements must be displayed in the result.")]
        public void TestDeviceWithElementsWithoutRequiredElements()
        {
            BeginLogging(System.Reflection.MethodBase.GetCurrentMethod());

            // File name for the case built by CreateFileWithoutRequiredElements. That object
            // differs from the reference object only in having no FileProtection.
            string resultPath = @"Results\TestFileWithoutRequiredElements.xml";

            // The result is checked the same way as in the other tests: non-null passes, and the
            // content of the result is not examined here.
            Assert.IsNotNull(WriteAndReadUsingFileAndValidate(CreateFileWithoutRequiredElements(), resultPath));

            EndLogging(System.Reflection.MethodBase.GetCurrentMethod());
        }

        /// <summary>
        /// A test with a Device object created from earlier specifications and containing valid values, except for some required elements' attributes, is created 
        /// An XML file based on this object is properly created.
        /// After created an XML based on the Device object, a function for reading and validate the file is called.
        /// XSD schema validation errors relating to the missing required elements' attributes are displayed.
        /// </summary>
        [TestMethod]
        [TestCategory("UnitTest")]
        [Description("Test Beschreibung: An object from class Device is properly created and filled with valid values, " +
                     "except for some required elements' attributes. " +
                     "Then a function which creates the correspondent XML file, reads it again and validates it against the XSD, is called. " +
                     "Since some required elemnts are not set, XSD schema validation errors related to missing required elements' attributes must be displayed in the result.")]
        public void TestDeviceWithElementsWithoutRequiredAttributes()
        {
            BeginLogging(System.Reflection.MethodBase.GetCurrentMethod());

            // File name for the case whose Device leaves single properties unset throughout the
            // graph.
            string resultPath = @"Results\FileWithElementsWithoutRequiredAttributes.xml";
            // Passes the object from CreateFileWithElementsWithoutRequiredAttributes. As in the
            // other tests, a non-null return is the only condition checked.
            Assert.IsNotNull(WriteAndReadUsingFileAndValidate(CreateFileWithElementsWithoutRequiredAttributes(), resultPath));

            EndLogging(System.Reflection.MethodBase.GetCurrentMethod());
        }

        /// <summary>
        /// Creates a valid Device object in order to test the Serialization process
        /// </summary>
        private global::Milatix.LionFramework.Data.Trdp.Device CreateValidFile()
        {
            // Builds the reference graph that the other three builders are compared against. Every
            // child object is created explicitly before its properties are set, because a nested
            // assignment would throw NullReferenceException if the parent property were still
            // null. The same property order is used in all four builders, so differences can be
            // found by comparing them section by section.
            var deviceToWrite = new global::Milatix.LionFramework.Data.Trdp.Device();

            // HostName, LeaderName and Type are the values at the Device level. The builder for
            // missing attributes sets only LeaderName of these three, so these lines are the
            // reference for that case.
            deviceToWrite.HostName = "Host_Name";
            deviceToWrite.LeaderName = "Leader_Name";
            deviceToWrite.Type = "Type";

            #region DeviceConfiguration
            deviceToWrite.DeviceConfiguration = new global::Milatix.LionFramework.Data.Trdp.DeviceConfiguration();

            // Two memory blocks. In each block, the name of the Size member carries the same
            // number as its Preallocate value: Item1024 goes with 1024, and Item512 goes with 512.
            deviceToWrite.DeviceConfiguration.MemBlockList = new global::Milatix.LionFramework.Data.Trdp.MemBlock[2];

            deviceToWrite.DeviceConfiguration.MemBlockList[0] = new global::Milatix.LionFramework.Data.Trdp.MemBlock();
            deviceToWrite.DeviceConfiguration.MemBlockList[0].Preallocate = 1024;
            deviceToWrite.DeviceConfiguration.MemBlockList[0].Size = MemBlockSize.Item1024;

            deviceToWrite.DeviceConfiguration.MemBlockList[1] = new global::Milatix.LionFramework.Data.Trdp.MemBlock();
            deviceToWrite.DeviceConfiguration.MemBlockList[1].Preallocate = 512;
            deviceToWrite.DeviceConfiguration.MemBlockList[1].Size = MemBlockSize.Item512;

            // MemorySize equals the sum of the two Preallocate values: 1024 + 512 = 1536. All four
            // builders use these same DeviceConfiguration numbers, so none of the tested
            // differences lie in this section.
            deviceToWrite.DeviceConfiguration.MemorySize = 1536;
            #endregion

            #region BusInterfaces
            deviceToWrite.BusInterfaces = new global::Milatix.LionFramework.Data.Trdp.BusInterface[4];

            // The first bus interface holds every nested setting the tests use: the process
            // settings, the PD and MD communication parameters, and one telegram with a source and
            // a destination.
            deviceToWrite.BusInterfaces[0] = new global::Milatix.LionFramework.Data.Trdp.BusInterface();
            deviceToWrite.BusInterfaces[0].NetworkId = 10;
            deviceToWrite.BusInterfaces[0].Name = "BusInterface1";
            // HostIP and LeaderIP are four-part dotted IPv4 strings. The invalid builder removes
            // the last part of HostIP, and the builder for missing attributes leaves HostIP unset.
            deviceToWrite.BusInterfaces[0].HostIP = "192.168.21.23";
            deviceToWrite.BusInterfaces[0].LeaderIP = "192.168.45.234";

            #region TrdpProcess
            // Process settings for the interface. Priority 123 is the reference value; the invalid
            // builder replaces it with 652, and that is the only TrdpProcess value it changes.
            deviceToWrite.BusInterfaces[0].TrdpProcess = new global::Milatix.LionFramework.Data.Trdp.TrdpProcess();
            deviceToWrite.BusInterfaces[0].TrdpProcess.CycleTime = 12;
            deviceToWrite.BusInterfaces[0].TrdpProcess.Blocking = TrdpProcessBlocking.Item1;
            deviceToWrite.BusInterfaces[0].TrdpProcess.TrafficShaping = Switch.Item1;
            deviceToWrite.BusInterfaces[0].TrdpProcess.Priority = 123;
            #endregion

            #region PDComParameter
            // TimeoutValue and TimeToLive are both 1000, and QualityOfService is 4000. The builder
            // for missing attributes omits only TimeoutValue and keeps the rest of this block.
            deviceToWrite.BusInterfaces[0].PDComParameter = new global::Milatix.LionFramework.Data.Trdp.PDComParameter();
            deviceToWrite.BusInterfaces[0].PDComParameter.TimeoutValue = 1000;
            deviceToWrite.BusInterfaces[0].PDComParameter.TimeToLive = 1000;
            deviceToWrite.BusInterfaces[0].PDComParameter.QualityOfService = 4000;
            deviceToWrite.BusInterfaces[0].PDComParameter.Marshall = Switch.Item1;
            // Callback here takes a SwitchTriState, while MDComParameter.Callback further down
            // takes a Switch. The two properties use different enum types and cannot be given the
            // same value.
            deviceToWrite.BusInterfaces[0].PDComParameter.Callback = SwitchTriState.Item1;
            deviceToWrite.BusInterfaces[0].PDComParameter.ValidityBehavior = ValidityBehavior.Item1;
            deviceToWrite.BusInterfaces[0].PDComParameter.Port = 4771;
            #endregion
            #region MDComParameter
            // The timeouts rise from confirm (35000) to reply (50000) to connect (60000). The
            // builder for missing attributes leaves ReplyTimeout unset. UdpPort 12000 and TcpPort
            // 30000 are separate port values.
            deviceToWrite.BusInterfaces[0].MDComParameter = new global::Milatix.LionFramework.Data.Trdp.MDComParameter();
            deviceToWrite.BusInterfaces[0].MDComParameter.ConfirmTimeout = 35000;
            deviceToWrite.BusInterfaces[0].MDComParameter.ReplyTimeout = 50000;
            deviceToWrite.BusInterfaces[0].MDComParameter.ConnectTimeout = 60000;
            deviceToWrite.BusInterfaces[0].MDComParameter.TimeToLive = 23000;
            deviceToWrite.BusInterfaces[0].MDComParameter.QualityOfService = 23;
            deviceToWrite.BusInterfaces[0].MDComParameter.Protocol = Protocol.Item0;
            deviceToWrite.BusInterfaces[0].MDComParameter.Marshall = Switch.Item1;
            deviceToWrite.BusInterfaces[0].MDComParameter.Callback = Switch.Item1;
            deviceToWrite.BusInterfaces[0].MDComParameter.UdpPort = 12000;
            deviceToWrite.BusInterfaces[0].MDComParameter.TcpPort = 30000;
            deviceToWrite.BusInterfaces[0].MDComParameter.NumberOfSessions = 10000;
            #endregion

            #region Telegrams
            // The telegram's own fields (ComId 567, DataSetId 9876, ComParameterId 67854, and its
            // MD and PD parameter blocks) are identical in all four builders. The one exception is
            // the builder for missing attributes, which leaves Name unset.
            deviceToWrite.BusInterfaces[0].Telegrams = new global::Milatix.LionFramework.Data.Trdp.Telegram[2];

            deviceToWrite.BusInterfaces[0].Telegrams[0] = new global::Milatix.LionFramework.Data.Trdp.Telegram();
            deviceToWrite.BusInterfaces[0].Telegrams[0].Name = "Telegram_1";
            deviceToWrite.BusInterfaces[0].Telegrams[0].ComId = 567;
            deviceToWrite.BusInterfaces[0].Telegrams[0].DataSetId = 9876;
            deviceToWrite.BusInterfaces[0].Telegrams[0].ComParameterId = 67854;
            deviceToWrite.BusInterfaces[0].Telegrams[0].MDParameter = new global::Milatix.LionFramework.Data.Trdp.MDParameter();
            deviceToWrite.BusInterfaces[0].Telegrams[0].MDParameter.ConfirmTimeout = 78;
            deviceToWrite.BusInterfaces[0].Telegrams[0].MDParameter.ReplyTimeout = 3456;
            // MDParameter.Marshall is Item0, while every other Marshall in this object is Item1.
            // Both enum values therefore appear in the file written for this graph.
            deviceToWrite.BusInterfaces[0].Telegrams[0].MDParameter.Marshall = Switch.Item0;
            deviceToWrite.BusInterfaces[0].Telegrams[0].MDParameter.Callback = Switch.Item1;
            deviceToWrite.BusInterfaces[0].Telegrams[0].MDParameter.Protocol = Protocol.Item0;
            deviceToWrite.BusInterfaces[0].Telegrams[0].PDParameter = new global::Milatix.LionFramework.Data.Trdp.PDParameter();
            deviceToWrite.BusInterfaces[0].Telegrams[0].PDParameter.Timeout = 456;
            deviceToWrite.BusInterfaces[0].Telegrams[0].PDParameter.Cycle = 987;
            deviceToWrite.BusInterfaces[0].Telegrams[0].PDParameter.Redundant = 2344;
            deviceToWrite.BusInterfaces[0].Telegrams[0].PDParameter.Marshall = Switch.Item1;
            // PDParameter.Callback uses SwitchTriState like PDComParameter.Callback, whereas
            // MDParameter.Callback two blocks up uses Switch.
            deviceToWrite.BusInterfaces[0].Telegrams[0].PDParameter.Callback = SwitchTriState.Item1;
            deviceToWrite.BusInterfaces[0].Telegrams[0].PDParameter.ValidityBehavior = ValidityBehavior.Item1;
            deviceToWrite.BusInterfaces[0].Telegrams[0].PDParameter.OffsetAddress = 345;

            #region sources
            // The source has two URIs, Uri1 and Uri2, while the destination below has a single
            // Uri. The invalid builder puts a space into Uri1, and the builder for missing
            // attributes drops both URIs.
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources = new Source[2];

            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0] = new Source();
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].Id = 1;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].Uri1 = "S_U1";
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].Uri2 = "S_U2";
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].Name = "Source_1";
            // The SdtParameter values are independent integers; nothing in this code checks one
            // against another. The destination's block below uses the same property set with
            // different numbers.
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].SdtParameter = new SdtParameter();
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].SdtParameter.Smi1 = 9876;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].SdtParameter.Smi2 = 39865;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].SdtParameter.Udv = 87;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].SdtParameter.RxPeriod = 98;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].SdtParameter.TxPeriod = 34;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].SdtParameter.NRxsafe = 8;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].SdtParameter.NGuard = 890;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].SdtParameter.CmThr = 876654;
            #endregion
            #region destinations
            // The destination's name uses an underscore; the invalid builder replaces it with a
            // space. The builder for missing attributes leaves Name unset and also skips
            // SdtParameter.NRxsafe.
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations = new Destination[3];

            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0] = new Destination();
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0].Id = 987;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0].Uri = "D_U";
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0].Name = "Destination_1";
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0].SdtParameter = new SdtParameter();
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0].SdtParameter.Smi1 = 987;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0].SdtParameter.Smi2 = 364;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0].SdtParameter.Udv = 34;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0].SdtParameter.RxPeriod = 12;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0].SdtParameter.TxPeriod = 54;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0].SdtParameter.NRxsafe = 14;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0].SdtParameter.NGuard = 49;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0].SdtParameter.CmThr = 98765;
            #endregion
            #endregion
            #endregion

            #region ComParameters
            // Three entries with Ids 1, 2 and 3. QualityOfService equals the Id in each entry, and
            // Retries counts down 5, 4, 3. The invalid builder keeps the Ids and changes the other
            // three values. The builder for missing attributes removes Id and TimeToLive from the
            // first and third entries and leaves the second entry complete.
            deviceToWrite.ComParameters = new ComParameter[3];

            deviceToWrite.ComParameters[0] = new ComParameter();
            deviceToWrite.ComParameters[0].Id = 1;
            deviceToWrite.ComParameters[0].QualityOfService = 1;
            deviceToWrite.ComParameters[0].TimeToLive = 111;
            deviceToWrite.ComParameters[0].Retries = 5;
            deviceToWrite.ComParameters[1] = new ComParameter();
            deviceToWrite.ComParameters[1].Id = 2;
            deviceToWrite.ComParameters[1].QualityOfService = 2;
            deviceToWrite.ComParameters[1].TimeToLive = 222;
            deviceToWrite.ComParameters[1].Retries = 4;
            deviceToWrite.ComParameters[2] = new ComParameter();
            deviceToWrite.ComParameters[2].Id = 3;
            deviceToWrite.ComParameters[2].QualityOfService = 3;
            deviceToWrite.ComParameters[2].TimeToLive = 254;
            deviceToWrite.ComParameters[2].Retries = 3;
            #endregion

            #region DataSets
            // Two data sets with Ids 1001 and 1002. The second repeats the first one's Name and
            // element values, so only the Id tells them apart in the output.
            deviceToWrite.DataSets = new DataSet[2];

            deviceToWrite.DataSets[0] = new DataSet();
            deviceToWrite.DataSets[0].Name = "Dataset_0";
            deviceToWrite.DataSets[0].Id = 1001;
            deviceToWrite.DataSets[0].Elements = new Element[2];

            // Each element sets a name, a type, an array size, a unit, Scale as the float literal
            // 10.0f, and an integer Offset. These element values are the same in all four
            // builders.
            deviceToWrite.DataSets[0].Elements[0] = new Element();
            deviceToWrite.DataSets[0].Elements[0].Name = "Dataset 0 Element 0";
            deviceToWrite.DataSets[0].Elements[0].Type = "Dataset01";
            deviceToWrite.DataSets[0].Elements[0].ArraySize = 1234;
            deviceToWrite.DataSets[0].Elements[0].Unit = "Element 0 Unit";
            deviceToWrite.DataSets[0].Elements[0].Scale = 10.0f;
            deviceToWrite.DataSets[0].Elements[0].Offset = 9876;

            deviceToWrite.DataSets[0].Elements[1] = new Element();
            deviceToWrite.DataSets[0].Elements[1].Name = "Dataset 0 Element 1";
            deviceToWrite.DataSets[0].Elements[1].Type = "Dataset02";
            deviceToWrite.DataSets[0].Elements[1].ArraySize = 5896;
            deviceToWrite.DataSets[0].Elements[1].Unit = "Element 1 Unit";
            deviceToWrite.DataSets[0].Elements[1].Scale = 10.0f;
            deviceToWrite.DataSets[0].Elements[1].Offset = 7894;

            deviceToWrite.DataSets[1] = new DataSet();
            deviceToWrite.DataSets[1].Name = "Dataset_0";
            deviceToWrite.DataSets[1].Id = 1002;
            deviceToWrite.DataSets[1].Elements = new Element[2];

            deviceToWrite.DataSets[1].Elements[0] = new Element();
            deviceToWrite.DataSets[1].Elements[0].Name = "Dataset 0 Element 0";
            deviceToWrite.DataSets[1].Elements[0].Type = "Dataset01";
            deviceToWrite.DataSets[1].Elements[0].ArraySize = 1234;
            deviceToWrite.DataSets[1].Elements[0].Unit = "Element 0 Unit";
            deviceToWrite.DataSets[1].Elements[0].Scale = 10.0f;
            deviceToWrite.DataSets[1].Elements[0].Offset = 9876;

            deviceToWrite.DataSets[1].Elements[1] = new Element();
            deviceToWrite.DataSets[1].Elements[1].Name = "Dataset 0 Element 1";
            deviceToWrite.DataSets[1].Elements[1].Type = "Dataset02";
            deviceToWrite.DataSets[1].Elements[1].ArraySize = 5896;
            deviceToWrite.DataSets[1].Elements[1].Unit = "Element 1 Unit";
            deviceToWrite.DataSets[1].Elements[1].Scale = 10.0f;
            deviceToWrite.DataSets[1].Elements[1].Offset = 7894;
            #endregion

            #region Debug
            // Info "acdf" and Level "d" are the reference strings. The invalid builder appends
            // "12" to both, and the other builders keep them unchanged.
            deviceToWrite.Debug = new global::Milatix.LionFramework.Data.Trdp.Debug();
            deviceToWrite.Debug.FileName = "DebugFileName";
            deviceToWrite.Debug.FileSize = 6789;
            deviceToWrite.Debug.Info = "acdf";
            deviceToWrite.Debug.Level = "d";
            #endregion

            #region LBus2Config
            // Container for the TDB version, diagnostics, I/O mappings, file protection and bus
            // devices. It is created first so that the nested assignments below have an object to
            // write into.
            deviceToWrite.LBus2Config = new global::Milatix.LionFramework.Data.Trdp.LBus2Config();

            #region TdbVersion
            // Version 12.3 with a description. The builder for missing attributes keeps both
            // numbers and leaves Description unset.
            deviceToWrite.LBus2Config.TdbVersion = new global::Milatix.LionFramework.Data.Trdp.TdbVersion();
            deviceToWrite.LBus2Config.TdbVersion.MajorVersion = 12;
            deviceToWrite.LBus2Config.TdbVersion.MinorVersion = 3;
            deviceToWrite.LBus2Config.TdbVersion.Description = "This is a description";
            #endregion

            #region Diagnostics
            // One diagnostics entry that refers to DatasetId 2. The builder for missing attributes
            // creates the one-slot array but leaves the slot empty.
            deviceToWrite.LBus2Config.Diagnostics = new global::Milatix.LionFramework.Data.Trdp.Diagnostics[1];
            deviceToWrite.LBus2Config.Diagnostics[0] = new global::Milatix.LionFramework.Data.Trdp.Diagnostics();
            deviceToWrite.LBus2Config.Diagnostics[0].DatasetId = 2;
            #endregion

            #region IoMapping
            deviceToWrite.LBus2Config.IoMappings = new global::Milatix.LionFramework.Data.Trdp.IoMapping[2];

            deviceToWrite.LBus2Config.IoMappings[0] = new global::Milatix.LionFramework.Data.Trdp.IoMapping();
            deviceToWrite.LBus2Config.IoMappings[0].ComID = 12;
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings = new global::Milatix.LionFramework.Data.Trdp.ElementMapping[3];

            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[0] = new global::Milatix.LionFramework.Data.Trdp.ElementMapping();
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[0].DatasetElementIdx = 34;
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[0].IoSlot = 1;
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[0].IoOffset = 1001;
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[1] = new global::Milatix.LionFramework.Data.Trdp.ElementMapping();
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[1].DatasetElementIdx = 56;
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[1].IoSlot = 2;
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[1].IoOffset = 1002;
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[2] = new global::Milatix.LionFramework.Data.Trdp.ElementMapping();
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[2].DatasetElementIdx = 89;
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[2].IoSlot = 3;
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[2].IoOffset = 1003;

            deviceToWrite.LBus2Config.IoMappings[0] = new global::Milatix.LionFramework.Data.Trdp.IoMapping();
            deviceToWrite.LBus2Config.IoMappings[0].ComID = 13;
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings = new global::Milatix.LionFramework.Data.Trdp.ElementMapping[2];

            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[0] = new global::Milatix.LionFramework.Data.Trdp.ElementMapping();
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[0].DatasetElementIdx = 78;
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[0].IoSlot = 4;
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[0].IoOffset = 1004;
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[1] = new global::Milatix.LionFramework.Data.Trdp.ElementMapping();
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[1].DatasetElementIdx = 36;
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[1].IoSlot = 5;
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[1].IoOffset = 1005;
            #endregion

            #region Fileprotection
            // FileChecksum 123 is a fixed value; this code does not compute it from any file
            // contents. CreateFileWithoutRequiredElements matches this builder value for value,
            // except that it never assigns FileProtection.
            deviceToWrite.LBus2Config.FileProtection = new global::Milatix.LionFramework.Data.Trdp.FileProtection();
            deviceToWrite.LBus2Config.FileProtection.FileChecksum = 123;
            #endregion

            #region LBus2Device
            // Two devices, in slots 16 and 17, with DeviceIDs 13 and 65. Parameter is a
            // 0x-prefixed string stored as text, not as a number.
            deviceToWrite.LBus2Config.LBus2Devices = new global::Milatix.LionFramework.Data.Trdp.LBus2Device[2];

            deviceToWrite.LBus2Config.LBus2Devices[0] = new global::Milatix.LionFramework.Data.Trdp.LBus2Device();
            deviceToWrite.LBus2Config.LBus2Devices[0].Slot = 16;
            deviceToWrite.LBus2Config.LBus2Devices[0].DeviceID = 13;
            // Both devices use this same Parameter string. The invalid builder changes the last
            // character in one device's string and shortens the other device's string.
            deviceToWrite.LBus2Config.LBus2Devices[0].Parameter = "0xAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA";

            deviceToWrite.LBus2Config.LBus2Devices[1] = new global::Milatix.LionFramework.Data.Trdp.LBus2Device();
            deviceToWrite.LBus2Config.LBus2Devices[1].Slot = 17;
            deviceToWrite.LBus2Config.LBus2Devices[1].DeviceID = 65;
            deviceToWrite.LBus2Config.LBus2Devices[1].Parameter = "0xAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA";
            #endregion

            #region SafeIoMapping
            // Three safe mappings holding 4, 2 and 1 element mappings. Their IoSlot values carry
            // on after the ordinary I/O mappings' slots 4 and 5: slots 6 to 9 in the first entry,
            // 10 and 11 in the second, and 12 in the third.
            deviceToWrite.LBus2Config.SafeIoMappings = new SafeIoMapping[3];
            deviceToWrite.LBus2Config.SafeIoMappings[0] = new SafeIoMapping();
            deviceToWrite.LBus2Config.SafeIoMappings[0].ComID = 21;
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings = new global::Milatix.LionFramework.Data.Trdp.SafeElementMapping[4];

            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[0] = new SafeElementMapping();
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[0].DatasetElementIdx = 134;
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[0].IoSlot = 6;
            // IoOffset 1006 follows the 1001 to 1005 range used above. From the next element
            // onward the offsets continue in the 2000 range, 2007 to 2012, and the last digits
            // stay aligned with the slot numbers.
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[0].IoOffset = 1006;


            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[1] = new SafeElementMapping();
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[1].DatasetElementIdx = 200;
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[1].IoSlot = 7;
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[1].IoOffset = 2007;

            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[2] = new SafeElementMapping();
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[2].DatasetElementIdx = 211;
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[2].IoSlot = 8;
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[2].IoOffset = 2008;

            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[3] = new SafeElementMapping();
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[3].DatasetElementIdx = 54;
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[3].IoSlot = 9;
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[3].IoOffset = 2009;
            #endregion

            #region SafeIoMapping
            // The second safe mapping uses ComID 22 and its own pair of dataset element indexes,
            // 653 and 250.
            deviceToWrite.LBus2Config.SafeIoMappings[1] = new SafeIoMapping();
            deviceToWrite.LBus2Config.SafeIoMappings[1].ComID = 22;
            deviceToWrite.LBus2Config.SafeIoMappings[1].SafeElementMappings = new global::Milatix.LionFramework.Data.Trdp.SafeElementMapping[2];

            deviceToWrite.LBus2Config.SafeIoMappings[1].SafeElementMappings[0] = new SafeElementMapping();
            deviceToWrite.LBus2Config.SafeIoMappings[1].SafeElementMappings[0].DatasetElementIdx = 653;
            deviceToWrite.LBus2Config.SafeIoMappings[1].SafeElementMappings[0].IoSlot = 10;
            deviceToWrite.LBus2Config.SafeIoMappings[1].SafeElementMappings[0].IoOffset = 2010;


            deviceToWrite.LBus2Config.SafeIoMappings[1].SafeElementMappings[1] = new SafeElementMapping();
            deviceToWrite.LBus2Config.SafeIoMappings[1].SafeElementMappings[1].DatasetElementIdx = 250;
            deviceToWrite.LBus2Config.SafeIoMappings[1].SafeElementMappings[1].IoSlot = 11;
            deviceToWrite.LBus2Config.SafeIoMappings[1].SafeElementMappings[1].IoOffset = 2011;
            #endregion

            #region SafeIoMapping
            deviceToWrite.LBus2Config.SafeIoMappings[2] = new SafeIoMapping();
            deviceToWrite.LBus2Config.SafeIoMappings[2].ComID = 21;
            deviceToWrite.LBus2Config.SafeIoMappings[2].SafeElementMappings = new global::Milatix.LionFramework.Data.Trdp.SafeElementMapping[1];

            deviceToWrite.LBus2Config.SafeIoMappings[2].SafeElementMappings[0] = new SafeElementMapping();
            deviceToWrite.LBus2Config.SafeIoMappings[2].SafeElementMappings[0].DatasetElementIdx = 134;
            deviceToWrite.LBus2Config.SafeIoMappings[2].SafeElementMappings[0].IoSlot = 12;
            deviceToWrite.LBus2Config.SafeIoMappings[2].SafeElementMappings[0].IoOffset = 2012;
            #endregion
            #endregion

            // Returns the complete graph. The builder keeps no reference to it, so each call
            // produces a new, independent Device.
            return deviceToWrite;
        }

        /// <summary>
        /// Creates a Device object with invalid values in order to test the XML reading and validation processes.
        /// </summary>
        private global::Milatix.LionFramework.Data.Trdp.Device CreateFileWithInvalidValues()
        {
            // Follows CreateValidFile section by section, so any validation message can be traced
            // to one of the changed values, which are noted where they occur. DeviceConfiguration,
            // the PD and MD communication parameters, the telegram's own fields, TdbVersion,
            // Diagnostics and FileProtection keep the reference values.
            var deviceToWrite = new global::Milatix.LionFramework.Data.Trdp.Device();

            deviceToWrite.HostName = "Host_Name";
            deviceToWrite.LeaderName = "Leader_Name";
            deviceToWrite.Type = "Type";

            #region DeviceConfiguration
            deviceToWrite.DeviceConfiguration = new global::Milatix.LionFramework.Data.Trdp.DeviceConfiguration();

            deviceToWrite.DeviceConfiguration.MemBlockList = new global::Milatix.LionFramework.Data.Trdp.MemBlock[2];

            deviceToWrite.DeviceConfiguration.MemBlockList[0] = new global::Milatix.LionFramework.Data.Trdp.MemBlock();
            deviceToWrite.DeviceConfiguration.MemBlockList[0].Preallocate = 1024;
            deviceToWrite.DeviceConfiguration.MemBlockList[0].Size = MemBlockSize.Item1024; 

            deviceToWrite.DeviceConfiguration.MemBlockList[1] = new global::Milatix.LionFramework.Data.Trdp.MemBlock();
            deviceToWrite.DeviceConfiguration.MemBlockList[1].Preallocate = 512; 
            deviceToWrite.DeviceConfiguration.MemBlockList[1].Size = MemBlockSize.Item512; 

            deviceToWrite.DeviceConfiguration.MemorySize = 1536; 
            #endregion

            #region BusInterfaces
            deviceToWrite.BusInterfaces = new global::Milatix.LionFramework.Data.Trdp.BusInterface[4];

            deviceToWrite.BusInterfaces[0] = new global::Milatix.LionFramework.Data.Trdp.BusInterface(); 
            deviceToWrite.BusInterfaces[0].NetworkId = 10; 
            deviceToWrite.BusInterfaces[0].Name = "BusInterface1"; 
            deviceToWrite.BusInterfaces[0].HostIP = "192.168.21"; 
            deviceToWrite.BusInterfaces[0].LeaderIP = "192.168.45.234"; 

            #region TrdpProcess
            deviceToWrite.BusInterfaces[0].TrdpProcess = new global::Milatix.LionFramework.Data.Trdp.TrdpProcess(); 
            deviceToWrite.BusInterfaces[0].TrdpProcess.CycleTime = 12; 
            deviceToWrite.BusInterfaces[0].TrdpProcess.Blocking = TrdpProcessBlocking.Item1; 
            deviceToWrite.BusInterfaces[0].TrdpProcess.TrafficShaping = Switch.Item1; 
            // Priority 652 replaces the reference value 123; CycleTime, Blocking and
            // TrafficShaping stay as they are.
            deviceToWrite.BusInterfaces[0].TrdpProcess.Priority = 652; 
            #endregion

            #region PDComParameter
            deviceToWrite.BusInterfaces[0].PDComParameter = new global::Milatix.LionFramework.Data.Trdp.PDComParameter(); 
            // The PD communication block is copied unchanged, so any difference in the output
            // comes from the other sections.
            deviceToWrite.BusInterfaces[0].PDComParameter.TimeoutValue = 1000; 
            deviceToWrite.BusInterfaces[0].PDComParameter.TimeToLive = 1000; 
            deviceToWrite.BusInterfaces[0].PDComParameter.QualityOfService = 4000; 
            deviceToWrite.BusInterfaces[0].PDComParameter.Marshall = Switch.Item1; 
            deviceToWrite.BusInterfaces[0].PDComParameter.Callback = SwitchTriState.Item1; 
            deviceToWrite.BusInterfaces[0].PDComParameter.ValidityBehavior = ValidityBehavior.Item1; 
            deviceToWrite.BusInterfaces[0].PDComParameter.Port = 4771; 
            #endregion
            #region MDComParameter
            deviceToWrite.BusInterfaces[0].MDComParameter = new global::Milatix.LionFramework.Data.Trdp.MDComParameter(); 
            // The MD communication block is also unchanged, with timeouts 35000, 50000 and 60000,
            // ports 12000 and 30000, and 10000 sessions.
            deviceToWrite.BusInterfaces[0].MDComParameter.ConfirmTimeout = 35000; 
            deviceToWrite.BusInterfaces[0].MDComParameter.ReplyTimeout = 50000; 
            deviceToWrite.BusInterfaces[0].MDComParameter.ConnectTimeout = 60000; 
            deviceToWrite.BusInterfaces[0].MDComParameter.TimeToLive = 23000; 
            deviceToWrite.BusInterfaces[0].MDComParameter.QualityOfService = 23; 
            deviceToWrite.BusInterfaces[0].MDComParameter.Protocol = Protocol.Item0; 
            deviceToWrite.BusInterfaces[0].MDComParameter.Marshall = Switch.Item1; 
            deviceToWrite.BusInterfaces[0].MDComParameter.Callback = Switch.Item1; 
            deviceToWrite.BusInterfaces[0].MDComParameter.UdpPort = 12000; 
            deviceToWrite.BusInterfaces[0].MDComParameter.TcpPort = 30000; 
            deviceToWrite.BusInterfaces[0].MDComParameter.NumberOfSessions = 10000; 
            #endregion

            #region Telegrams
            deviceToWrite.BusInterfaces[0].Telegrams = new global::Milatix.LionFramework.Data.Trdp.Telegram[2]; 

            deviceToWrite.BusInterfaces[0].Telegrams[0] = new global::Milatix.LionFramework.Data.Trdp.Telegram(); 
            // The telegram's own fields and its MD and PD parameter blocks match the reference
            // object. The changes in this telegram are limited to its source and destination
            // below.
            deviceToWrite.BusInterfaces[0].Telegrams[0].Name = "Telegram_1"; 
            deviceToWrite.BusInterfaces[0].Telegrams[0].ComId = 567; 
            deviceToWrite.BusInterfaces[0].Telegrams[0].DataSetId = 9876; 
            deviceToWrite.BusInterfaces[0].Telegrams[0].ComParameterId = 67854; 
            deviceToWrite.BusInterfaces[0].Telegrams[0].MDParameter = new global::Milatix.LionFramework.Data.Trdp.MDParameter(); 
            deviceToWrite.BusInterfaces[0].Telegrams[0].MDParameter.ConfirmTimeout = 78; 
            deviceToWrite.BusInterfaces[0].Telegrams[0].MDParameter.ReplyTimeout = 3456; 
            deviceToWrite.BusInterfaces[0].Telegrams[0].MDParameter.Marshall = Switch.Item0; 
            deviceToWrite.BusInterfaces[0].Telegrams[0].MDParameter.Callback = Switch.Item1; 
            deviceToWrite.BusInterfaces[0].Telegrams[0].MDParameter.Protocol = Protocol.Item0; 
            deviceToWrite.BusInterfaces[0].Telegrams[0].PDParameter = new global::Milatix.LionFramework.Data.Trdp.PDParameter(); 
            deviceToWrite.BusInterfaces[0].Telegrams[0].PDParameter.Timeout = 456; 
            deviceToWrite.BusInterfaces[0].Telegrams[0].PDParameter.Cycle = 987; 
            deviceToWrite.BusInterfaces[0].Telegrams[0].PDParameter.Redundant = 2344; 
            deviceToWrite.BusInterfaces[0].Telegrams[0].PDParameter.Marshall = Switch.Item1; 
            deviceToWrite.BusInterfaces[0].Telegrams[0].PDParameter.Callback = SwitchTriState.Item1; 
            deviceToWrite.BusInterfaces[0].Telegrams[0].PDParameter.ValidityBehavior = ValidityBehavior.Item1; 
            deviceToWrite.BusInterfaces[0].Telegrams[0].PDParameter.OffsetAddress = 345;
            #region sources
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources = new Source[2];

            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0] = new Source();
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].Id = 1;
            // Uri1 contains a space where the reference object has an underscore ("S_U1"). Uri2
            // stays "S_U2".
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].Uri1 = "S U1";
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].Uri2 = "S_U2";
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].Name = "Source_1";
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].SdtParameter = new SdtParameter();
            // The source's SdtParameter numbers are the reference values (9876, 39865, 87 and so
            // on), so this source differs only in Uri1.
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].SdtParameter.Smi1 = 9876;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].SdtParameter.Smi2 = 39865;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].SdtParameter.Udv = 87;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].SdtParameter.RxPeriod = 98;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].SdtParameter.TxPeriod = 34;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].SdtParameter.NRxsafe = 8;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].SdtParameter.NGuard = 890;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].SdtParameter.CmThr = 876654;
            #endregion
            #region destinations
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations = new Destination[3];

            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0] = new Destination();
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0].Id = 987;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0].Uri = "D_U";
            // Name contains a space instead of the reference object's underscore. The Id, Uri and
            // SdtParameter values are unchanged.
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0].Name = "Destination 1";
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0].SdtParameter = new SdtParameter();
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0].SdtParameter.Smi1 = 987;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0].SdtParameter.Smi2 = 364;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0].SdtParameter.Udv = 34;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0].SdtParameter.RxPeriod = 12;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0].SdtParameter.TxPeriod = 54;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0].SdtParameter.NRxsafe = 14;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0].SdtParameter.NGuard = 49;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0].SdtParameter.CmThr = 98765;
            #endregion
            #endregion
            #endregion

            #region ComParameter
            // All three entries keep Ids 1, 2 and 3 but change the other values: QualityOfService
            // 55, 8, 8 instead of 1, 2, 3; TimeToLive 500, 300, 290 instead of 111, 222, 254; and
            // Retries 6, 9, 6 instead of 5, 4, 3.
            deviceToWrite.ComParameters = new ComParameter[3];

            deviceToWrite.ComParameters[0] = new ComParameter();
            deviceToWrite.ComParameters[0].Id = 1;
            deviceToWrite.ComParameters[0].QualityOfService = 55;
            deviceToWrite.ComParameters[0].TimeToLive = 500;
            deviceToWrite.ComParameters[0].Retries = 6;
            deviceToWrite.ComParameters[1] = new ComParameter();
            deviceToWrite.ComParameters[1].Id = 2;
            deviceToWrite.ComParameters[1].QualityOfService = 8;
            deviceToWrite.ComParameters[1].TimeToLive = 300;
            deviceToWrite.ComParameters[1].Retries = 9;
            deviceToWrite.ComParameters[2] = new ComParameter();
            deviceToWrite.ComParameters[2].Id = 3;
            deviceToWrite.ComParameters[2].QualityOfService = 8;
            deviceToWrite.ComParameters[2].TimeToLive = 290;
             deviceToWrite.ComParameters[2].Retries = 6;
            #endregion

            #region DataSets
            deviceToWrite.DataSets = new DataSet[2]; 

            deviceToWrite.DataSets[0] = new DataSet(); 
            deviceToWrite.DataSets[0].Name = "Dataset_0"; 
            // Id 900 replaces the reference value 1001. DataSets[1] keeps 1002, and every element
            // value is unchanged.
            deviceToWrite.DataSets[0].Id = 900; 
            deviceToWrite.DataSets[0].Elements = new Element[2];

            deviceToWrite.DataSets[0].Elements[0] = new Element(); 
            deviceToWrite.DataSets[0].Elements[0].Name = "Dataset 0 Element 0"; 
            deviceToWrite.DataSets[0].Elements[0].Type = "Dataset01"; 
            deviceToWrite.DataSets[0].Elements[0].ArraySize = 1234; 
            deviceToWrite.DataSets[0].Elements[0].Unit = "Element 0 Unit"; 
            deviceToWrite.DataSets[0].Elements[0].Scale = 10.0f; 
            deviceToWrite.DataSets[0].Elements[0].Offset = 9876; 

            deviceToWrite.DataSets[0].Elements[1] = new Element(); 
            deviceToWrite.DataSets[0].Elements[1].Name = "Dataset 0 Element 1"; 
            deviceToWrite.DataSets[0].Elements[1].Type = "Dataset02"; 
            deviceToWrite.DataSets[0].Elements[1].ArraySize = 5896; 
            deviceToWrite.DataSets[0].Elements[1].Unit = "Element 1 Unit"; 
            deviceToWrite.DataSets[0].Elements[1].Scale = 10.0f; 
            deviceToWrite.DataSets[0].Elements[1].Offset = 7894; 


            deviceToWrite.DataSets[1] = new DataSet(); 
            deviceToWrite.DataSets[1].Name = "Dataset_0"; 
            // The second data set matches the reference object exactly, so of the two data sets
            // only the first one differs.
            deviceToWrite.DataSets[1].Id = 1002; 
            deviceToWrite.DataSets[1].Elements = new Element[2];

            deviceToWrite.DataSets[1].Elements[0] = new Element(); 
            deviceToWrite.DataSets[1].Elements[0].Name = "Dataset 0 Element 0"; 
            deviceToWrite.DataSets[1].Elements[0].Type = "Dataset01"; 
            deviceToWrite.DataSets[1].Elements[0].ArraySize = 1234; 
            deviceToWrite.DataSets[1].Elements[0].Unit = "Element 0 Unit"; 
            deviceToWrite.DataSets[1].Elements[0].Scale = 10.0f; 
            deviceToWrite.DataSets[1].Elements[0].Offset = 9876; 

            deviceToWrite.DataSets[1].Elements[1] = new Element(); 
            deviceToWrite.DataSets[1].Elements[1].Name = "Dataset 0 Element 1"; 
            deviceToWrite.DataSets[1].Elements[1].Type = "Dataset02"; 
            deviceToWrite.DataSets[1].Elements[1].ArraySize = 5896; 
            deviceToWrite.DataSets[1].Elements[1].Unit = "Element 1 Unit"; 
            deviceToWrite.DataSets[1].Elements[1].Scale = 10.0f; 
            deviceToWrite.DataSets[1].Elements[1].Offset = 7894; 
            #endregion

            #region Debug
            deviceToWrite.Debug = new global::Milatix.LionFramework.Data.Trdp.Debug(); 
            deviceToWrite.Debug.FileName = "DebugFileName"; 
            deviceToWrite.Debug.FileSize = 6789; 
            // "acdf12" and "d12" append "12" to the reference values "acdf" and "d". FileName and
            // FileSize are unchanged.
            deviceToWrite.Debug.Info = "acdf12"; 
            deviceToWrite.Debug.Level = "d12"; 
            #endregion

            #region LBus2Config
            deviceToWrite.LBus2Config = new global::Milatix.LionFramework.Data.Trdp.LBus2Config(); 

            #region TdbVersion
            deviceToWrite.LBus2Config.TdbVersion = new global::Milatix.LionFramework.Data.Trdp.TdbVersion(); 
            // TdbVersion, Diagnostics and FileProtection keep the reference values in this
            // builder.
            deviceToWrite.LBus2Config.TdbVersion.MajorVersion = 12; 
            deviceToWrite.LBus2Config.TdbVersion.MinorVersion = 3; 
            deviceToWrite.LBus2Config.TdbVersion.Description = "This is a description"; 
            #endregion
            #region Diagnostics
            deviceToWrite.LBus2Config.Diagnostics = new global::Milatix.LionFramework.Data.Trdp.Diagnostics[1]; 
            deviceToWrite.LBus2Config.Diagnostics[0] = new global::Milatix.LionFramework.Data.Trdp.Diagnostics(); 
            deviceToWrite.LBus2Config.Diagnostics[0].DatasetId = 2; 
            #endregion
            #region IoMapping
            // Two mappings: ComID 12 with three element mappings, and ComID 13 with two. The
            // DatasetElementIdx values match the reference object, while the IoSlot and IoOffset
            // numbers change.
            deviceToWrite.LBus2Config.IoMappings = new global::Milatix.LionFramework.Data.Trdp.IoMapping[2];

            deviceToWrite.LBus2Config.IoMappings[0] = new global::Milatix.LionFramework.Data.Trdp.IoMapping(); 
            deviceToWrite.LBus2Config.IoMappings[0].ComID = 12; 
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings = new global::Milatix.LionFramework.Data.Trdp.ElementMapping[3]; 

            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[0] = new global::Milatix.LionFramework.Data.Trdp.ElementMapping(); 
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[0].DatasetElementIdx = 34; 
            // IoSlot values 37, 45, 78, 62 and 14 replace the reference values, which lie between
            // 1 and 5. Offsets 3456, 8541, 6254, 812 and 9125 replace values between 1001 and
            // 1005.
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[0].IoSlot = 37; 
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[0].IoOffset = 3456; 
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[1] = new global::Milatix.LionFramework.Data.Trdp.ElementMapping(); 
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[1].DatasetElementIdx = 56; 
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[1].IoSlot = 45; 
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[1].IoOffset = 8541; 
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[2] = new global::Milatix.LionFramework.Data.Trdp.ElementMapping(); 
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[2].DatasetElementIdx = 89; 
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[2].IoSlot = 78; 
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[2].IoOffset = 6254; 

            deviceToWrite.LBus2Config.IoMappings[1] = new global::Milatix.LionFramework.Data.Trdp.IoMapping(); 
            deviceToWrite.LBus2Config.IoMappings[1].ComID = 13; 
            deviceToWrite.LBus2Config.IoMappings[1].ElementMappings = new global::Milatix.LionFramework.Data.Trdp.ElementMapping[2]; 

            deviceToWrite.LBus2Config.IoMappings[1].ElementMappings[0] = new global::Milatix.LionFramework.Data.Trdp.ElementMapping(); 
            deviceToWrite.LBus2Config.IoMappings[1].ElementMappings[0].DatasetElementIdx = 78; 
            deviceToWrite.LBus2Config.IoMappings[1].ElementMappings[0].IoSlot = 62; 
            deviceToWrite.LBus2Config.IoMappings[1].ElementMappings[0].IoOffset = 812; 
            deviceToWrite.LBus2Config.IoMappings[1].ElementMappings[1] = new global::Milatix.LionFramework.Data.Trdp.ElementMapping(); 
            deviceToWrite.LBus2Config.IoMappings[1].ElementMappings[1].DatasetElementIdx = 36; 
            deviceToWrite.LBus2Config.IoMappings[1].ElementMappings[1].IoSlot = 14; 
            deviceToWrite.LBus2Config.IoMappings[1].ElementMappings[1].IoOffset = 9125; 
            #endregion
            #region Fileprotection
            deviceToWrite.LBus2Config.FileProtection = new global::Milatix.LionFramework.Data.Trdp.FileProtection(); 
            deviceToWrite.LBus2Config.FileProtection.FileChecksum = 123; 
            #endregion
            #region LBus2Device
            deviceToWrite.LBus2Config.LBus2Devices = new global::Milatix.LionFramework.Data.Trdp.LBus2Device[2]; 

            deviceToWrite.LBus2Config.LBus2Devices[0] = new global::Milatix.LionFramework.Data.Trdp.LBus2Device(); 
            // Slots 56 and 78 replace 16 and 17. DeviceIDs 13 and 65 are unchanged.
            deviceToWrite.LBus2Config.LBus2Devices[0].Slot = 56; 
            deviceToWrite.LBus2Config.LBus2Devices[0].DeviceID = 13; 
            // Ends in P where the reference string ends in A; P is not a hexadecimal digit.
            deviceToWrite.LBus2Config.LBus2Devices[0].Parameter = "0xAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAP"; 

            deviceToWrite.LBus2Config.LBus2Devices[1] = new global::Milatix.LionFramework.Data.Trdp.LBus2Device(); 
            deviceToWrite.LBus2Config.LBus2Devices[1].Slot = 78; 
            deviceToWrite.LBus2Config.LBus2Devices[1].DeviceID = 65; 
            // Shorter than the reference Parameter string, and made only of A characters after the
            // 0x prefix.
            deviceToWrite.LBus2Config.LBus2Devices[1].Parameter = "0xAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA"; 
            #endregion

            #region SafeIoMapping
            deviceToWrite.LBus2Config.SafeIoMappings = new SafeIoMapping[3];
            deviceToWrite.LBus2Config.SafeIoMappings[0] = new SafeIoMapping(); 
            deviceToWrite.LBus2Config.SafeIoMappings[0].ComID = 21; 
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings = new global::Milatix.LionFramework.Data.Trdp.SafeElementMapping[4]; 

            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[0] = new SafeElementMapping(); 
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[0].DatasetElementIdx = 134; 
            // Safe slots 137, 100, 89 and 25 replace 6 to 9, and the offsets 6541, 3865, 9645 and
            // 6845 replace 1006 and 2007 to 2009. ComID 21 and the DatasetElementIdx values keep
            // the reference values.
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[0].IoSlot = 137; 
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[0].IoOffset = 6541; 

            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[1] = new SafeElementMapping(); 
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[1].DatasetElementIdx = 200; 
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[1].IoSlot = 100; 
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[1].IoOffset = 3865; 

            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[2] = new SafeElementMapping(); 
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[2].DatasetElementIdx = 211; 
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[2].IoSlot = 89; 
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[2].IoOffset = 9645; 

            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[3] = new SafeElementMapping(); 
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[3].DatasetElementIdx = 54; 
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[3].IoSlot = 25; 
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[3].IoOffset = 6845; 
            #endregion
            #region SafeIoMapping
            deviceToWrite.LBus2Config.SafeIoMappings[1] = new SafeIoMapping(); 
            deviceToWrite.LBus2Config.SafeIoMappings[1].ComID = 22; 
            deviceToWrite.LBus2Config.SafeIoMappings[1].SafeElementMappings = new global::Milatix.LionFramework.Data.Trdp.SafeElementMapping[2]; 

            deviceToWrite.LBus2Config.SafeIoMappings[1].SafeElementMappings[0] = new SafeElementMapping(); 
            deviceToWrite.LBus2Config.SafeIoMappings[1].SafeElementMappings[0].DatasetElementIdx = 653; 
            // Slots 125 and 251 replace 10 and 11. Offsets 123 and 6358 replace 2010 and 2011.
            // ComID 22 and indexes 653 and 250 are unchanged.
            deviceToWrite.LBus2Config.SafeIoMappings[1].SafeElementMappings[0].IoSlot = 125; 
            deviceToWrite.LBus2Config.SafeIoMappings[1].SafeElementMappings[0].IoOffset = 123; 

            deviceToWrite.LBus2Config.SafeIoMappings[1].SafeElementMappings[1] = new SafeElementMapping(); 
            deviceToWrite.LBus2Config.SafeIoMappings[1].SafeElementMappings[1].DatasetElementIdx = 250; 
            deviceToWrite.LBus2Config.SafeIoMappings[1].SafeElementMappings[1].IoSlot = 251; 
            deviceToWrite.LBus2Config.SafeIoMappings[1].SafeElementMappings[1].IoOffset = 6358; 
            #endregion
            #region SafeIoMapping
            deviceToWrite.LBus2Config.SafeIoMappings[2] = new SafeIoMapping(); 
            deviceToWrite.LBus2Config.SafeIoMappings[2].ComID = 21; 
            deviceToWrite.LBus2Config.SafeIoMappings[2].SafeElementMappings = new global::Milatix.LionFramework.Data.Trdp.SafeElementMapping[1]; 

            deviceToWrite.LBus2Config.SafeIoMappings[2].SafeElementMappings[0] = new SafeElementMapping(); 
            deviceToWrite.LBus2Config.SafeIoMappings[2].SafeElementMappings[0].DatasetElementIdx = 134; 
            // The third entry reuses slot 137 and offset 6541 from the first safe element of
            // SafeIoMappings[0]; the reference object uses slot 12 and offset 2012 here.
            deviceToWrite.LBus2Config.SafeIoMappings[2].SafeElementMappings[0].IoSlot = 137; 
            deviceToWrite.LBus2Config.SafeIoMappings[2].SafeElementMappings[0].IoOffset = 6541; 
            #endregion 
            #endregion

            // Returns the altered graph to TestDeviceWithInvalidValues. Nothing is kept here, so
            // every call builds a new object.
            return deviceToWrite;
        }

        /// <summary>
        /// Creates a Device object with a missing required element in order to test the XML reading and validation processes.
        /// </summary>
        private global::Milatix.LionFramework.Data.Trdp.Device CreateFileWithoutRequiredElements()
        {
            // Matches CreateValidFile value for value, except that LBus2Config.FileProtection is
            // never assigned. Comparing the output with the reference file therefore isolates a
            // single missing child of LBus2Config.
            var deviceToWrite = new global::Milatix.LionFramework.Data.Trdp.Device();

            deviceToWrite.HostName = "Host_Name";
            deviceToWrite.LeaderName = "Leader_Name";
            deviceToWrite.Type = "Type";

            #region DeviceConfiguration
            deviceToWrite.DeviceConfiguration = new global::Milatix.LionFramework.Data.Trdp.DeviceConfiguration();

            deviceToWrite.DeviceConfiguration.MemBlockList = new global::Milatix.LionFramework.Data.Trdp.MemBlock[2];

            deviceToWrite.DeviceConfiguration.MemBlockList[0] = new global::Milatix.LionFramework.Data.Trdp.MemBlock();
            deviceToWrite.DeviceConfiguration.MemBlockList[0].Preallocate = 1024;
            deviceToWrite.DeviceConfiguration.MemBlockList[0].Size = MemBlockSize.Item1024;

            deviceToWrite.DeviceConfiguration.MemBlockList[1] = new global::Milatix.LionFramework.Data.Trdp.MemBlock();
            deviceToWrite.DeviceConfiguration.MemBlockList[1].Preallocate = 512;
            deviceToWrite.DeviceConfiguration.MemBlockList[1].Size = MemBlockSize.Item512;

            deviceToWrite.DeviceConfiguration.MemorySize = 1536;
            #endregion

            #region BusInterfaces
            deviceToWrite.BusInterfaces = new global::Milatix.LionFramework.Data.Trdp.BusInterface[4];

            deviceToWrite.BusInterfaces[0] = new global::Milatix.LionFramework.Data.Trdp.BusInterface();
            deviceToWrite.BusInterfaces[0].NetworkId = 10;
            deviceToWrite.BusInterfaces[0].Name = "BusInterface1";
            // HostIP keeps all four dotted parts here. The interface-level values are the
            // reference ones, so this case changes nothing in BusInterfaces.
            deviceToWrite.BusInterfaces[0].HostIP = "192.168.21.23";
            deviceToWrite.BusInterfaces[0].LeaderIP = "192.168.45.234";

            #region TrdpProcess
            deviceToWrite.BusInterfaces[0].TrdpProcess = new global::Milatix.LionFramework.Data.Trdp.TrdpProcess();
            deviceToWrite.BusInterfaces[0].TrdpProcess.CycleTime = 12;
            deviceToWrite.BusInterfaces[0].TrdpProcess.Blocking = TrdpProcessBlocking.Item1;
            deviceToWrite.BusInterfaces[0].TrdpProcess.TrafficShaping = Switch.Item1;
            deviceToWrite.BusInterfaces[0].TrdpProcess.Priority = 123;
            #endregion

            #region PDComParameter
            deviceToWrite.BusInterfaces[0].PDComParameter = new global::Milatix.LionFramework.Data.Trdp.PDComParameter();
            deviceToWrite.BusInterfaces[0].PDComParameter.TimeoutValue = 1000;
            deviceToWrite.BusInterfaces[0].PDComParameter.TimeToLive = 1000;
            deviceToWrite.BusInterfaces[0].PDComParameter.QualityOfService = 4000;
            deviceToWrite.BusInterfaces[0].PDComParameter.Marshall = Switch.Item1;
            deviceToWrite.BusInterfaces[0].PDComParameter.Callback = SwitchTriState.Item1;
            deviceToWrite.BusInterfaces[0].PDComParameter.ValidityBehavior = ValidityBehavior.Item1;
            deviceToWrite.BusInterfaces[0].PDComParameter.Port = 4771;
            #endregion
            #region MDComParameter
            deviceToWrite.BusInterfaces[0].MDComParameter = new global::Milatix.LionFramework.Data.Trdp.MDComParameter();
            deviceToWrite.BusInterfaces[0].MDComParameter.ConfirmTimeout = 35000;
            deviceToWrite.BusInterfaces[0].MDComParameter.ReplyTimeout = 50000;
            deviceToWrite.BusInterfaces[0].MDComParameter.ConnectTimeout = 60000;
            deviceToWrite.BusInterfaces[0].MDComParameter.TimeToLive = 23000;
            deviceToWrite.BusInterfaces[0].MDComParameter.QualityOfService = 23;
            deviceToWrite.BusInterfaces[0].MDComParameter.Protocol = Protocol.Item0;
            deviceToWrite.BusInterfaces[0].MDComParameter.Marshall = Switch.Item1;
            deviceToWrite.BusInterfaces[0].MDComParameter.Callback = Switch.Item1;
            deviceToWrite.BusInterfaces[0].MDComParameter.UdpPort = 12000;
            deviceToWrite.BusInterfaces[0].MDComParameter.TcpPort = 30000;
            deviceToWrite.BusInterfaces[0].MDComParameter.NumberOfSessions = 10000;
            #endregion

            #region Telegrams
            deviceToWrite.BusInterfaces[0].Telegrams = new global::Milatix.LionFramework.Data.Trdp.Telegram[2];

            deviceToWrite.BusInterfaces[0].Telegrams[0] = new global::Milatix.LionFramework.Data.Trdp.Telegram();
            deviceToWrite.BusInterfaces[0].Telegrams[0].Name = "Telegram_1";
            deviceToWrite.BusInterfaces[0].Telegrams[0].ComId = 567;
            deviceToWrite.BusInterfaces[0].Telegrams[0].DataSetId = 9876;
            deviceToWrite.BusInterfaces[0].Telegrams[0].ComParameterId = 67854;
            deviceToWrite.BusInterfaces[0].Telegrams[0].MDParameter = new global::Milatix.LionFramework.Data.Trdp.MDParameter();
            deviceToWrite.BusInterfaces[0].Telegrams[0].MDParameter.ConfirmTimeout = 78;
            deviceToWrite.BusInterfaces[0].Telegrams[0].MDParameter.ReplyTimeout = 3456;
            deviceToWrite.BusInterfaces[0].Telegrams[0].MDParameter.Marshall = Switch.Item0;
            deviceToWrite.BusInterfaces[0].Telegrams[0].MDParameter.Callback = Switch.Item1;
            deviceToWrite.BusInterfaces[0].Telegrams[0].MDParameter.Protocol = Protocol.Item0;
            deviceToWrite.BusInterfaces[0].Telegrams[0].PDParameter = new global::Milatix.LionFramework.Data.Trdp.PDParameter();
            deviceToWrite.BusInterfaces[0].Telegrams[0].PDParameter.Timeout = 456;
            deviceToWrite.BusInterfaces[0].Telegrams[0].PDParameter.Cycle = 987;
            deviceToWrite.BusInterfaces[0].Telegrams[0].PDParameter.Redundant = 2344;
            deviceToWrite.BusInterfaces[0].Telegrams[0].PDParameter.Marshall = Switch.Item1;
            deviceToWrite.BusInterfaces[0].Telegrams[0].PDParameter.Callback = SwitchTriState.Item1;
            deviceToWrite.BusInterfaces[0].Telegrams[0].PDParameter.ValidityBehavior = ValidityBehavior.Item1;
            deviceToWrite.BusInterfaces[0].Telegrams[0].PDParameter.OffsetAddress = 345;
            #region sources
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources = new Source[2];

            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0] = new Source();
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].Id = 1;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].Uri1 = "S_U1";
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].Uri2 = "S_U2";
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].Name = "Source_1";
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].SdtParameter = new SdtParameter();
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].SdtParameter.Smi1 = 9876;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].SdtParameter.Smi2 = 39865;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].SdtParameter.Udv = 87;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].SdtParameter.RxPeriod = 98;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].SdtParameter.TxPeriod = 34;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].SdtParameter.NRxsafe = 8;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].SdtParameter.NGuard = 890;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].SdtParameter.CmThr = 876654;
            #endregion
            #region destinations
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations = new Destination[3];

            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0] = new Destination();
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0].Id = 987;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0].Uri = "D_U";
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0].Name = "Destination_1";
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0].SdtParameter = new SdtParameter();
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0].SdtParameter.Smi1 = 987;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0].SdtParameter.Smi2 = 364;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0].SdtParameter.Udv = 34;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0].SdtParameter.RxPeriod = 12;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0].SdtParameter.TxPeriod = 54;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0].SdtParameter.NRxsafe = 14;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0].SdtParameter.NGuard = 49;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0].SdtParameter.CmThr = 98765;
            #endregion
            #endregion
            #endregion

            #region ComParameter
            // The communication parameters repeat the reference entries with Ids 1 to 3, so none
            // of the differences come from this section.
            deviceToWrite.ComParameters = new ComParameter[3];

            deviceToWrite.ComParameters[0] = new ComParameter();
            deviceToWrite.ComParameters[0].Id = 1;
            deviceToWrite.ComParameters[0].QualityOfService = 1;
            deviceToWrite.ComParameters[0].TimeToLive = 111;
            deviceToWrite.ComParameters[0].Retries = 5;
            deviceToWrite.ComParameters[1] = new ComParameter();
            deviceToWrite.ComParameters[1].Id = 2;
            deviceToWrite.ComParameters[1].QualityOfService = 2;
            deviceToWrite.ComParameters[1].TimeToLive = 222;
            deviceToWrite.ComParameters[1].Retries = 4;
            deviceToWrite.ComParameters[2] = new ComParameter();
            deviceToWrite.ComParameters[2].Id = 3;
            deviceToWrite.ComParameters[2].QualityOfService = 3;
            deviceToWrite.ComParameters[2].TimeToLive = 254;
            deviceToWrite.ComParameters[2].Retries = 3;
            #endregion

            #region DataSets
            deviceToWrite.DataSets = new DataSet[2];

            deviceToWrite.DataSets[0] = new DataSet();
            deviceToWrite.DataSets[0].Name = "Dataset_0";
            deviceToWrite.DataSets[0].Id = 1001;
            deviceToWrite.DataSets[0].Elements = new Element[2];

            deviceToWrite.DataSets[0].Elements[0] = new Element();
            deviceToWrite.DataSets[0].Elements[0].Name = "Dataset 0 Element 0";
            deviceToWrite.DataSets[0].Elements[0].Type = "Dataset01";
            deviceToWrite.DataSets[0].Elements[0].ArraySize = 1234;
            deviceToWrite.DataSets[0].Elements[0].Unit = "Element 0 Unit";
            deviceToWrite.DataSets[0].Elements[0].Scale = 10.0f;
            deviceToWrite.DataSets[0].Elements[0].Offset = 9876;

            deviceToWrite.DataSets[0].Elements[1] = new Element();
            deviceToWrite.DataSets[0].Elements[1].Name = "Dataset 0 Element 1";
            deviceToWrite.DataSets[0].Elements[1].Type = "Dataset02";
            deviceToWrite.DataSets[0].Elements[1].ArraySize = 5896;
            deviceToWrite.DataSets[0].Elements[1].Unit = "Element 1 Unit";
            deviceToWrite.DataSets[0].Elements[1].Scale = 10.0f;
            deviceToWrite.DataSets[0].Elements[1].Offset = 7894;

            deviceToWrite.DataSets[1] = new DataSet();
            deviceToWrite.DataSets[1].Name = "Dataset_0";
            deviceToWrite.DataSets[1].Id = 1002;
            deviceToWrite.DataSets[1].Elements = new Element[2];

            deviceToWrite.DataSets[1].Elements[0] = new Element();
            deviceToWrite.DataSets[1].Elements[0].Name = "Dataset 0 Element 0";
            deviceToWrite.DataSets[1].Elements[0].Type = "Dataset01";
            deviceToWrite.DataSets[1].Elements[0].ArraySize = 1234;
            deviceToWrite.DataSets[1].Elements[0].Unit = "Element 0 Unit";
            deviceToWrite.DataSets[1].Elements[0].Scale = 10.0f;
            deviceToWrite.DataSets[1].Elements[0].Offset = 9876;

            deviceToWrite.DataSets[1].Elements[1] = new Element();
            deviceToWrite.DataSets[1].Elements[1].Name = "Dataset 0 Element 1";
            deviceToWrite.DataSets[1].Elements[1].Type = "Dataset02";
            deviceToWrite.DataSets[1].Elements[1].ArraySize = 5896;
            deviceToWrite.DataSets[1].Elements[1].Unit = "Element 1 Unit";
            deviceToWrite.DataSets[1].Elements[1].Scale = 10.0f;
            deviceToWrite.DataSets[1].Elements[1].Offset = 7894;
            #endregion

            #region Debug
            deviceToWrite.Debug = new global::Milatix.LionFramework.Data.Trdp.Debug();
            deviceToWrite.Debug.FileName = "DebugFileName";
            deviceToWrite.Debug.FileSize = 6789;
            deviceToWrite.Debug.Info = "acdf";
            deviceToWrite.Debug.Level = "d";
            #endregion

            #region LBus2Config
            // LBus2Config itself is created, so the parent element is present and only its
            // FileProtection child is absent. The remaining children are set exactly as in the
            // reference object.
            deviceToWrite.LBus2Config = new global::Milatix.LionFramework.Data.Trdp.LBus2Config();

            #region TdbVersion
            deviceToWrite.LBus2Config.TdbVersion = new global::Milatix.LionFramework.Data.Trdp.TdbVersion();
            deviceToWrite.LBus2Config.TdbVersion.MajorVersion = 12;
            deviceToWrite.LBus2Config.TdbVersion.MinorVersion = 3;
            deviceToWrite.LBus2Config.TdbVersion.Description = "This is a description";
            #endregion

            #region Diagnostics
            deviceToWrite.LBus2Config.Diagnostics = new global::Milatix.LionFramework.Data.Trdp.Diagnostics[1];
            deviceToWrite.LBus2Config.Diagnostics[0] = new global::Milatix.LionFramework.Data.Trdp.Diagnostics();
            deviceToWrite.LBus2Config.Diagnostics[0].DatasetId = 2;
            #endregion

            #region IoMapping
            deviceToWrite.LBus2Config.IoMappings = new global::Milatix.LionFramework.Data.Trdp.IoMapping[2];

            deviceToWrite.LBus2Config.IoMappings[0] = new global::Milatix.LionFramework.Data.Trdp.IoMapping();
            deviceToWrite.LBus2Config.IoMappings[0].ComID = 12;
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings = new global::Milatix.LionFramework.Data.Trdp.ElementMapping[3];

            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[0] = new global::Milatix.LionFramework.Data.Trdp.ElementMapping();
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[0].DatasetElementIdx = 34;
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[0].IoSlot = 1;
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[0].IoOffset = 1001;
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[1] = new global::Milatix.LionFramework.Data.Trdp.ElementMapping();
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[1].DatasetElementIdx = 56;
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[1].IoSlot = 2;
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[1].IoOffset = 1002;
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[2] = new global::Milatix.LionFramework.Data.Trdp.ElementMapping();
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[2].DatasetElementIdx = 89;
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[2].IoSlot = 3;
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[2].IoOffset = 1003;

            deviceToWrite.LBus2Config.IoMappings[0] = new global::Milatix.LionFramework.Data.Trdp.IoMapping();
            deviceToWrite.LBus2Config.IoMappings[0].ComID = 13;
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings = new global::Milatix.LionFramework.Data.Trdp.ElementMapping[2];

            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[0] = new global::Milatix.LionFramework.Data.Trdp.ElementMapping();
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[0].DatasetElementIdx = 78;
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[0].IoSlot = 4;
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[0].IoOffset = 1004;
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[1] = new global::Milatix.LionFramework.Data.Trdp.ElementMapping();
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[1].DatasetElementIdx = 36;
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[1].IoSlot = 5;
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[1].IoOffset = 1005;
            #endregion

            #region LBus2Device
            // FileProtection is skipped between the I/O mappings and the bus devices. In
            // CreateValidFile it is assigned at this point, with FileChecksum 123.
            deviceToWrite.LBus2Config.LBus2Devices = new global::Milatix.LionFramework.Data.Trdp.LBus2Device[2];

            deviceToWrite.LBus2Config.LBus2Devices[0] = new global::Milatix.LionFramework.Data.Trdp.LBus2Device();
            deviceToWrite.LBus2Config.LBus2Devices[0].Slot = 16;
            deviceToWrite.LBus2Config.LBus2Devices[0].DeviceID = 13;
            deviceToWrite.LBus2Config.LBus2Devices[0].Parameter = "0xAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA";

            deviceToWrite.LBus2Config.LBus2Devices[1] = new global::Milatix.LionFramework.Data.Trdp.LBus2Device();
            deviceToWrite.LBus2Config.LBus2Devices[1].Slot = 17;
            deviceToWrite.LBus2Config.LBus2Devices[1].DeviceID = 65;
            deviceToWrite.LBus2Config.LBus2Devices[1].Parameter = "0xAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA";
            #endregion

            #region SafeIoMapping
            // The safe mappings repeat the reference values, which leaves FileProtection as the
            // only part of the object graph that differs from the reference object.
            deviceToWrite.LBus2Config.SafeIoMappings = new SafeIoMapping[3];            
            deviceToWrite.LBus2Config.SafeIoMappings[0] = new SafeIoMapping();
            deviceToWrite.LBus2Config.SafeIoMappings[0].ComID = 21;
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings = new global::Milatix.LionFramework.Data.Trdp.SafeElementMapping[4];

            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[0] = new SafeElementMapping();
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[0].DatasetElementIdx = 134;
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[0].IoSlot = 6;
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[0].IoOffset = 1006;


            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[1] = new SafeElementMapping();
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[1].DatasetElementIdx = 200;
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[1].IoSlot = 7;
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[1].IoOffset = 2007;

            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[2] = new SafeElementMapping();
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[2].DatasetElementIdx = 211;
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[2].IoSlot = 8;
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[2].IoOffset = 2008;

            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[3] = new SafeElementMapping();
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[3].DatasetElementIdx = 54;
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[3].IoSlot = 9;
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[3].IoOffset = 2009;
            #endregion
            #region SafeIoMapping
            deviceToWrite.LBus2Config.SafeIoMappings[1] = new SafeIoMapping();
            deviceToWrite.LBus2Config.SafeIoMappings[1].ComID = 22;
            deviceToWrite.LBus2Config.SafeIoMappings[1].SafeElementMappings = new global::Milatix.LionFramework.Data.Trdp.SafeElementMapping[2];

            deviceToWrite.LBus2Config.SafeIoMappings[1].SafeElementMappings[0] = new SafeElementMapping();
            deviceToWrite.LBus2Config.SafeIoMappings[1].SafeElementMappings[0].DatasetElementIdx = 653;
            deviceToWrite.LBus2Config.SafeIoMappings[1].SafeElementMappings[0].IoSlot = 10;
            deviceToWrite.LBus2Config.SafeIoMappings[1].SafeElementMappings[0].IoOffset = 2010;


            deviceToWrite.LBus2Config.SafeIoMappings[1].SafeElementMappings[1] = new SafeElementMapping();
            deviceToWrite.LBus2Config.SafeIoMappings[1].SafeElementMappings[1].DatasetElementIdx = 250;
            deviceToWrite.LBus2Config.SafeIoMappings[1].SafeElementMappings[1].IoSlot = 11;
            deviceToWrite.LBus2Config.SafeIoMappings[1].SafeElementMappings[1].IoOffset = 2011;
            #endregion
            #region SafeIoMapping
            deviceToWrite.LBus2Config.SafeIoMappings[2] = new SafeIoMapping();
            deviceToWrite.LBus2Config.SafeIoMappings[2].ComID = 21;
            deviceToWrite.LBus2Config.SafeIoMappings[2].SafeElementMappings = new global::Milatix.LionFramework.Data.Trdp.SafeElementMapping[1];

            deviceToWrite.LBus2Config.SafeIoMappings[2].SafeElementMappings[0] = new SafeElementMapping();
            deviceToWrite.LBus2Config.SafeIoMappings[2].SafeElementMappings[0].DatasetElementIdx = 134;
            deviceToWrite.LBus2Config.SafeIoMappings[2].SafeElementMappings[0].IoSlot = 12;
            deviceToWrite.LBus2Config.SafeIoMappings[2].SafeElementMappings[0].IoOffset = 2012;
            #endregion
            #endregion

            // Returns the graph for TestDeviceWithElementsWithoutRequiredElements; each call
            // creates a new Device.
            return deviceToWrite;
        }


        /// <summary>
        /// Creates a Device object whose elements lack required attributes in order to test the XML reading and validation processes.
        /// </summary>
        private global::Milatix.LionFramework.Data.Trdp.Device CreateFileWithElementsWithoutRequiredAttributes()
        {
            // Keeps the reference layout and creates every containing object, but leaves selected
            // properties unset throughout. Each gap therefore sits on an object that is present in
            // the graph. At the Device level, HostName and Type are the first such gaps: only
            // LeaderName is set.
            var deviceToWrite = new global::Milatix.LionFramework.Data.Trdp.Device();

            deviceToWrite.LeaderName = "Leader_Name";

            #region DeviceConfiguration
            deviceToWrite.DeviceConfiguration = new global::Milatix.LionFramework.Data.Trdp.DeviceConfiguration();

            deviceToWrite.DeviceConfiguration.MemBlockList = new global::Milatix.LionFramework.Data.Trdp.MemBlock[2];

            deviceToWrite.DeviceConfiguration.MemBlockList[0] = new global::Milatix.LionFramework.Data.Trdp.MemBlock();
            deviceToWrite.DeviceConfiguration.MemBlockList[0].Preallocate = 1024;
            deviceToWrite.DeviceConfiguration.MemBlockList[0].Size = MemBlockSize.Item1024;            

            deviceToWrite.DeviceConfiguration.MemBlockList[1] = new global::Milatix.LionFramework.Data.Trdp.MemBlock();
            deviceToWrite.DeviceConfiguration.MemBlockList[1].Preallocate = 512;
            deviceToWrite.DeviceConfiguration.MemBlockList[1].Size = MemBlockSize.Item512;

            deviceToWrite.DeviceConfiguration.MemorySize = 1536;
            #endregion

            #region BusInterfaces
            deviceToWrite.BusInterfaces = new global::Milatix.LionFramework.Data.Trdp.BusInterface[4];

            // NetworkId and HostIP are left unset on the bus interface; Name and LeaderIP keep the
            // reference values.
            deviceToWrite.BusInterfaces[0] = new global::Milatix.LionFramework.Data.Trdp.BusInterface();
            deviceToWrite.BusInterfaces[0].Name = "BusInterface1";
            deviceToWrite.BusInterfaces[0].LeaderIP = "192.168.45.234";

            #region TrdpProcess
            // The process settings are complete and match the reference object.
            deviceToWrite.BusInterfaces[0].TrdpProcess = new global::Milatix.LionFramework.Data.Trdp.TrdpProcess();
            deviceToWrite.BusInterfaces[0].TrdpProcess.CycleTime = 12;
            deviceToWrite.BusInterfaces[0].TrdpProcess.Blocking = TrdpProcessBlocking.Item1;
            deviceToWrite.BusInterfaces[0].TrdpProcess.TrafficShaping = Switch.Item1;
            deviceToWrite.BusInterfaces[0].TrdpProcess.Priority = 123;
            #endregion

            #region PDComParameter
            // TimeoutValue is left unset; the other PD communication values match the reference
            // object.
            deviceToWrite.BusInterfaces[0].PDComParameter = new global::Milatix.LionFramework.Data.Trdp.PDComParameter();
            deviceToWrite.BusInterfaces[0].PDComParameter.TimeToLive = 1000;
            deviceToWrite.BusInterfaces[0].PDComParameter.QualityOfService = 4000;
            deviceToWrite.BusInterfaces[0].PDComParameter.Marshall = Switch.Item1;
            deviceToWrite.BusInterfaces[0].PDComParameter.Callback = SwitchTriState.Item1;
            deviceToWrite.BusInterfaces[0].PDComParameter.ValidityBehavior = ValidityBehavior.Item1;
            deviceToWrite.BusInterfaces[0].PDComParameter.Port = 4771;
            #endregion
            #region MDComParameter
            // ReplyTimeout is left unset between ConfirmTimeout and ConnectTimeout; the remaining
            // MD communication values are the reference ones.
            deviceToWrite.BusInterfaces[0].MDComParameter = new global::Milatix.LionFramework.Data.Trdp.MDComParameter();
            deviceToWrite.BusInterfaces[0].MDComParameter.ConfirmTimeout = 35000;
            deviceToWrite.BusInterfaces[0].MDComParameter.ConnectTimeout = 60000;
            deviceToWrite.BusInterfaces[0].MDComParameter.TimeToLive = 23000;
            deviceToWrite.BusInterfaces[0].MDComParameter.QualityOfService = 23;
            deviceToWrite.BusInterfaces[0].MDComParameter.Protocol = Protocol.Item0;
            deviceToWrite.BusInterfaces[0].MDComParameter.Marshall = Switch.Item1;
            deviceToWrite.BusInterfaces[0].MDComParameter.Callback = Switch.Item1;
            deviceToWrite.BusInterfaces[0].MDComParameter.UdpPort = 12000;
            deviceToWrite.BusInterfaces[0].MDComParameter.TcpPort = 30000;
            deviceToWrite.BusInterfaces[0].MDComParameter.NumberOfSessions = 10000;
            #endregion

            #region Telegrams
            deviceToWrite.BusInterfaces[0].Telegrams = new global::Milatix.LionFramework.Data.Trdp.Telegram[2];

            // The telegram's Name is left unset. Its IDs and both parameter blocks keep the
            // reference values.
            deviceToWrite.BusInterfaces[0].Telegrams[0] = new global::Milatix.LionFramework.Data.Trdp.Telegram();
            deviceToWrite.BusInterfaces[0].Telegrams[0].ComId = 567;
            deviceToWrite.BusInterfaces[0].Telegrams[0].DataSetId = 9876;
            deviceToWrite.BusInterfaces[0].Telegrams[0].ComParameterId = 67854;
            deviceToWrite.BusInterfaces[0].Telegrams[0].MDParameter = new global::Milatix.LionFramework.Data.Trdp.MDParameter();
            deviceToWrite.BusInterfaces[0].Telegrams[0].MDParameter.ConfirmTimeout = 78;
            deviceToWrite.BusInterfaces[0].Telegrams[0].MDParameter.ReplyTimeout = 3456;
            deviceToWrite.BusInterfaces[0].Telegrams[0].MDParameter.Marshall = Switch.Item0;
            deviceToWrite.BusInterfaces[0].Telegrams[0].MDParameter.Callback = Switch.Item1;
            deviceToWrite.BusInterfaces[0].Telegrams[0].MDParameter.Protocol = Protocol.Item0;
            deviceToWrite.BusInterfaces[0].Telegrams[0].PDParameter = new global::Milatix.LionFramework.Data.Trdp.PDParameter();
            deviceToWrite.BusInterfaces[0].Telegrams[0].PDParameter.Timeout = 456;
            deviceToWrite.BusInterfaces[0].Telegrams[0].PDParameter.Cycle = 987;
            deviceToWrite.BusInterfaces[0].Telegrams[0].PDParameter.Redundant = 2344;
            deviceToWrite.BusInterfaces[0].Telegrams[0].PDParameter.Marshall = Switch.Item1;
            deviceToWrite.BusInterfaces[0].Telegrams[0].PDParameter.Callback = SwitchTriState.Item1;
            deviceToWrite.BusInterfaces[0].Telegrams[0].PDParameter.ValidityBehavior = ValidityBehavior.Item1;
            deviceToWrite.BusInterfaces[0].Telegrams[0].PDParameter.OffsetAddress = 345;

            #region sources
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources = new Source[2];

            // Uri1 and Uri2 are both left unset on this source, while Id, Name and all
            // SdtParameter values remain.
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0] = new Source();
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].Id = 1;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].Name = "Source_1";
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].SdtParameter = new SdtParameter();
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].SdtParameter.Smi1 = 9876;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].SdtParameter.Smi2 = 39865;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].SdtParameter.Udv = 87;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].SdtParameter.RxPeriod = 98;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].SdtParameter.TxPeriod = 34;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].SdtParameter.NRxsafe = 8;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].SdtParameter.NGuard = 890;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Sources[0].SdtParameter.CmThr = 876654;
            #endregion
            #region destinations
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations = new Destination[3];

            // Name is left unset, and SdtParameter skips NRxsafe between TxPeriod and NGuard.
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0] = new Destination();
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0].Id = 987;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0].Uri = "D_U";
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0].SdtParameter = new SdtParameter();
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0].SdtParameter.Smi1 = 987;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0].SdtParameter.Smi2 = 364;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0].SdtParameter.Udv = 34;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0].SdtParameter.RxPeriod = 12;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0].SdtParameter.TxPeriod = 54;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0].SdtParameter.NGuard = 49;
            deviceToWrite.BusInterfaces[0].Telegrams[0].Destinations[0].SdtParameter.CmThr = 98765;
            #endregion
            #endregion
            #endregion

            #region ComParameter
            deviceToWrite.ComParameters = new ComParameter[3];

            // The first and third entries lack Id and TimeToLive. The second entry sets all four
            // values as in the reference object, so the output shows a complete entry next to
            // incomplete ones.
            deviceToWrite.ComParameters[0] = new ComParameter();
            deviceToWrite.ComParameters[0].QualityOfService = 1;
            deviceToWrite.ComParameters[0].Retries = 5;
            deviceToWrite.ComParameters[1] = new ComParameter();
            deviceToWrite.ComParameters[1].Id = 2;
            deviceToWrite.ComParameters[1].QualityOfService = 2;
            deviceToWrite.ComParameters[1].TimeToLive = 222;
            deviceToWrite.ComParameters[1].Retries = 4;
            deviceToWrite.ComParameters[2] = new ComParameter();
            deviceToWrite.ComParameters[2].QualityOfService = 3;
            deviceToWrite.ComParameters[2].Retries = 3;
            #endregion

            #region DataSets
            deviceToWrite.DataSets = new DataSet[2];

            // DataSets[0] has no Name, while DataSets[1] keeps "Dataset_0". The elements in both
            // data sets are unchanged.
            deviceToWrite.DataSets[0] = new DataSet();
            deviceToWrite.DataSets[0].Id = 1001;
            deviceToWrite.DataSets[0].Elements = new Element[2];

            deviceToWrite.DataSets[0].Elements[0] = new Element();
            deviceToWrite.DataSets[0].Elements[0].Name = "Dataset 0 Element 0";
            deviceToWrite.DataSets[0].Elements[0].Type = "Dataset01";
            deviceToWrite.DataSets[0].Elements[0].ArraySize = 1234;
            deviceToWrite.DataSets[0].Elements[0].Unit = "Element 0 Unit";
            deviceToWrite.DataSets[0].Elements[0].Scale = 10.0f;
            deviceToWrite.DataSets[0].Elements[0].Offset = 9876;

            deviceToWrite.DataSets[0].Elements[1] = new Element();
            deviceToWrite.DataSets[0].Elements[1].Name = "Dataset 0 Element 1";
            deviceToWrite.DataSets[0].Elements[1].Type = "Dataset02";
            deviceToWrite.DataSets[0].Elements[1].ArraySize = 5896;
            deviceToWrite.DataSets[0].Elements[1].Unit = "Element 1 Unit";
            deviceToWrite.DataSets[0].Elements[1].Scale = 10.0f;
            deviceToWrite.DataSets[0].Elements[1].Offset = 7894;

            deviceToWrite.DataSets[1] = new DataSet();
            deviceToWrite.DataSets[1].Name = "Dataset_0";
            deviceToWrite.DataSets[1].Id = 1002;
            deviceToWrite.DataSets[1].Elements = new Element[2];

            deviceToWrite.DataSets[1].Elements[0] = new Element();
            deviceToWrite.DataSets[1].Elements[0].Name = "Dataset 0 Element 0";
            deviceToWrite.DataSets[1].Elements[0].Type = "Dataset01";
            deviceToWrite.DataSets[1].Elements[0].ArraySize = 1234;
            deviceToWrite.DataSets[1].Elements[0].Unit = "Element 0 Unit";
            deviceToWrite.DataSets[1].Elements[0].Scale = 10.0f;
            deviceToWrite.DataSets[1].Elements[0].Offset = 9876;

            deviceToWrite.DataSets[1].Elements[1] = new Element();
            deviceToWrite.DataSets[1].Elements[1].Name = "Dataset 0 Element 1";
            deviceToWrite.DataSets[1].Elements[1].Type = "Dataset02";
            deviceToWrite.DataSets[1].Elements[1].ArraySize = 5896;
            deviceToWrite.DataSets[1].Elements[1].Unit = "Element 1 Unit";
            deviceToWrite.DataSets[1].Elements[1].Scale = 10.0f;
            deviceToWrite.DataSets[1].Elements[1].Offset = 7894;
            #endregion

            #region Debug
            // Debug keeps all four reference values in this builder.
            deviceToWrite.Debug = new global::Milatix.LionFramework.Data.Trdp.Debug();
            deviceToWrite.Debug.FileName = "DebugFileName";
            deviceToWrite.Debug.FileSize = 6789;
            deviceToWrite.Debug.Info = "acdf";
            deviceToWrite.Debug.Level = "d";
            #endregion

            #region LBus2Config
            deviceToWrite.LBus2Config = new global::Milatix.LionFramework.Data.Trdp.LBus2Config();

            #region TdbVersion
            // Description is left unset; MajorVersion 12 and MinorVersion 3 remain.
            deviceToWrite.LBus2Config.TdbVersion = new global::Milatix.LionFramework.Data.Trdp.TdbVersion();
            deviceToWrite.LBus2Config.TdbVersion.MajorVersion = 12;
            deviceToWrite.LBus2Config.TdbVersion.MinorVersion = 3;
            #endregion
            #region Diagnostics
            // no entries due to minOccurs="0", so we don't care on the attributes, all elements are optional here
            deviceToWrite.LBus2Config.Diagnostics = new global::Milatix.LionFramework.Data.Trdp.Diagnostics[1];
            #endregion

            #region IoMapping
            deviceToWrite.LBus2Config.IoMappings = new global::Milatix.LionFramework.Data.Trdp.IoMapping[2];

            deviceToWrite.LBus2Config.IoMappings[0] = new global::Milatix.LionFramework.Data.Trdp.IoMapping();
            deviceToWrite.LBus2Config.IoMappings[0].ComID = 12;
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings = new global::Milatix.LionFramework.Data.Trdp.ElementMapping[3];

            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[0] = new global::Milatix.LionFramework.Data.Trdp.ElementMapping();
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[0].DatasetElementIdx = 34;
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[0].IoSlot = 1;
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[0].IoOffset = 1001;
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[1] = new global::Milatix.LionFramework.Data.Trdp.ElementMapping();
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[1].DatasetElementIdx = 56;
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[1].IoSlot = 2;
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[1].IoOffset = 1002;
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[2] = new global::Milatix.LionFramework.Data.Trdp.ElementMapping();
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[2].DatasetElementIdx = 89;
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[2].IoSlot = 3;
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[2].IoOffset = 1003;

            deviceToWrite.LBus2Config.IoMappings[0] = new global::Milatix.LionFramework.Data.Trdp.IoMapping();
            deviceToWrite.LBus2Config.IoMappings[0].ComID = 13;
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings = new global::Milatix.LionFramework.Data.Trdp.ElementMapping[2];

            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[0] = new global::Milatix.LionFramework.Data.Trdp.ElementMapping();
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[0].DatasetElementIdx = 78;
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[0].IoSlot = 4;
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[0].IoOffset = 1004;
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[1] = new global::Milatix.LionFramework.Data.Trdp.ElementMapping();
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[1].DatasetElementIdx = 36;
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[1].IoSlot = 5;
            deviceToWrite.LBus2Config.IoMappings[0].ElementMappings[1].IoOffset = 1005;
            #endregion
            #region Fileprotection
            // FileProtection is present here, unlike in CreateFileWithoutRequiredElements. This
            // builder therefore differs from the reference object only in unset properties and the
            // empty Diagnostics slot.
            deviceToWrite.LBus2Config.FileProtection = new global::Milatix.LionFramework.Data.Trdp.FileProtection();
            deviceToWrite.LBus2Config.FileProtection.FileChecksum = 123;
            #endregion

            #region LBus2Device
            deviceToWrite.LBus2Config.LBus2Devices = new global::Milatix.LionFramework.Data.Trdp.LBus2Device[2];

            // Device 0 has no Parameter and device 1 has no Slot. The DeviceIDs 13 and 65 are set
            // on both.
            deviceToWrite.LBus2Config.LBus2Devices[0] = new global::Milatix.LionFramework.Data.Trdp.LBus2Device();
            deviceToWrite.LBus2Config.LBus2Devices[0].Slot = 16;
            deviceToWrite.LBus2Config.LBus2Devices[0].DeviceID = 13;
            

            deviceToWrite.LBus2Config.LBus2Devices[1] = new global::Milatix.LionFramework.Data.Trdp.LBus2Device();
            
            deviceToWrite.LBus2Config.LBus2Devices[1].DeviceID = 65;
            deviceToWrite.LBus2Config.LBus2Devices[1].Parameter = "0xAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA";
            #endregion

            #region SafeIoMapping
            // The safe mappings repeat the reference values unchanged, with slots 6 to 12 and
            // offsets 1006 and 2007 to 2012.
            deviceToWrite.LBus2Config.SafeIoMappings = new SafeIoMapping[3];
            
            deviceToWrite.LBus2Config.SafeIoMappings[0] = new SafeIoMapping();
            deviceToWrite.LBus2Config.SafeIoMappings[0].ComID = 21;
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings = new global::Milatix.LionFramework.Data.Trdp.SafeElementMapping[4];

            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[0] = new SafeElementMapping();
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[0].DatasetElementIdx = 134;
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[0].IoSlot = 6;
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[0].IoOffset = 1006;


            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[1] = new SafeElementMapping();
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[1].DatasetElementIdx = 200;
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[1].IoSlot = 7;
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[1].IoOffset = 2007;

            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[2] = new SafeElementMapping();
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[2].DatasetElementIdx = 211;
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[2].IoSlot = 8;
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[2].IoOffset = 2008;

            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[3] = new SafeElementMapping();
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[3].DatasetElementIdx = 54;
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[3].IoSlot = 9;
            deviceToWrite.LBus2Config.SafeIoMappings[0].SafeElementMappings[3].IoOffset = 2009;
            #endregion
            #region SafeIoMapping
            deviceToWrite.LBus2Config.SafeIoMappings[1] = new SafeIoMapping();
            deviceToWrite.LBus2Config.SafeIoMappings[1].ComID = 22;
            deviceToWrite.LBus2Config.SafeIoMappings[1].SafeElementMappings = new global::Milatix.LionFramework.Data.Trdp.SafeElementMapping[2];

            deviceToWrite.LBus2Config.SafeIoMappings[1].SafeElementMappings[0] = new SafeElementMapping();
            deviceToWrite.LBus2Config.SafeIoMappings[1].SafeElementMappings[0].DatasetElementIdx = 653;
            deviceToWrite.LBus2Config.SafeIoMappings[1].SafeElementMappings[0].IoSlot = 10;
            deviceToWrite.LBus2Config.SafeIoMappings[1].SafeElementMappings[0].IoOffset = 2010;


            deviceToWrite.LBus2Config.SafeIoMappings[1].SafeElementMappings[1] = new SafeElementMapping();
            deviceToWrite.LBus2Config.SafeIoMappings[1].SafeElementMappings[1].DatasetElementIdx = 250;
            deviceToWrite.LBus2Config.SafeIoMappings[1].SafeElementMappings[1].IoSlot = 11;
            deviceToWrite.LBus2Config.SafeIoMappings[1].SafeElementMappings[1].IoOffset = 2011;
            #endregion
            #region SafeIoMapping
            deviceToWrite.LBus2Config.SafeIoMappings[2] = new SafeIoMapping();
            deviceToWrite.LBus2Config.SafeIoMappings[2].ComID = 21;
            deviceToWrite.LBus2Config.SafeIoMappings[2].SafeElementMappings = new global::Milatix.LionFramework.Data.Trdp.SafeElementMapping[1];

            deviceToWrite.LBus2Config.SafeIoMappings[2].SafeElementMappings[0] = new SafeElementMapping();
            deviceToWrite.LBus2Config.SafeIoMappings[2].SafeElementMappings[0].DatasetElementIdx = 134;
            deviceToWrite.LBus2Config.SafeIoMappings[2].SafeElementMappings[0].IoSlot = 12;
            deviceToWrite.LBus2Config.SafeIoMappings[2].SafeElementMappings[0].IoOffset = 2012;
            #endregion
            #endregion
            // Returns the graph with its unset properties to
            // TestDeviceWithElementsWithoutRequiredAttributes.
            return deviceToWrite;
        }
    }
}
