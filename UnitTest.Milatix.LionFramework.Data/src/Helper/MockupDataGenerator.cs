using System;
using System.Linq;
using System.Text;
using System.Threading;
using Milatix.LionFramework.Data.Trdp;

namespace UnitTest.Milatix.LionFramework.Data.Trdp.Helper
{
    /// <summary>
    /// The mockup data generator can be used to get random but valid mockup data that can be used by the unit tests.
    /// </summary>
    public static class MockupDataGenerator
    {
        #region Fields

        /// <summary>
        /// One instance per thread, since Random is not thread-safe and tests call the generator
        /// from Parallel.For; each is seeded from a Guid instead of the clock, so threads started
        /// in the same tick do not repeat each other's values.
        /// </summary>
        [ThreadStatic]
        private static Random _threadRandom;
        private static Random _random => _threadRandom ??= new Random(Guid.NewGuid().GetHashCode());
        private static int _lastComId;
        private static MemBlockSize[] _memBlockSizeArray = null;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the mem block size array.
        /// </summary>
        /// <value>The mem block size array.</value>
        private static MemBlockSize[] MemBlockSizeArray
        {
            get
            {
                if (_memBlockSizeArray == null)
                {
                    // The enum values are read once and cached, so CreateMemBlock can pick one by
                    // index without reflecting on every call.
                    _memBlockSizeArray = Enum.GetValues(typeof(MemBlockSize)).OfType<MemBlockSize>().ToArray();
                }

                return _memBlockSizeArray;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates the bus interface.
        /// </summary>
        /// <returns>BusInterface.</returns>
        public static BusInterface CreateBusInterface()
        {
            // Random.Next() returns 0 to int.MaxValue, so the id and the generated name are never
            // negative.
            return CreateBusInterface(_random.Next());
        }

        /// <summary>
        /// Creates the bus interface.
        /// </summary>
        /// <returns>BusInterface.</returns>
        public static BusInterface CreateBusInterface(int id)
        {
            // Each bus interface gets 1 to 9 telegrams, because the upper bound of Random.Next(1,
            // 10) is exclusive.
            return new BusInterface()
            {
                HostIP = RandomNextIP(),
                LeaderIP = RandomNextIP(),
                MDComParameter = CreateMDComParameter(),
                Name = "Name" + id.ToString(),
                NetworkId = RandomNextByte(4),
                PDComParameter = CreatePDComParameter(),
                Telegrams = CreateTelegramArray(_random.Next(1, 10)),
                TrdpProcess = CreateTrdpProcess()
            };
        }

        /// <summary>
        /// Creates the bus interface array.
        /// </summary>
        /// <param name="numberOfItems">The number of items.</param>
        /// <returns>BusInterface[].</returns>
        public static BusInterface[] CreateBusInterfaceArray(int numberOfItems)
        {
            var result = new BusInterface[numberOfItems];

            for (int i = 0; i < numberOfItems; i++)
            {
                // Ids start at 1, so a three-item array is named "Name1", "Name2" and "Name3".
                result[i] = CreateBusInterface(i + 1);
            }

            return result;
        }

        /// <summary>
        /// Creates the com parameter.
        /// </summary>
        /// <returns>ComParameter.</returns>
        public static ComParameter CreateComParameter()
        {
            return CreateComParameter(_random.Next());
        }

        /// <summary>
        /// Creates the com parameter.
        /// </summary>
        /// <param name="id">The unique id.</param>
        /// <returns>ComParameter.</returns>
        public static ComParameter CreateComParameter(int id)
        {
            // The upper bounds are exclusive: QualityOfService is 0 to 6, Retries is 0 to 4 and
            // TimeToLive is 0 to 254.
            return new ComParameter()
            {
                Id = (uint)id,
                QualityOfService = RandomNextUInt(7),
                Retries = RandomNextUInt(5),
                TimeToLive = RandomNextUInt(255)
            };
        }

        /// <summary>
        /// Creates the com parameter array.
        /// </summary>
        /// <param name="numberOfItems">The number of items.</param>
        /// <returns>ComParameter[].</returns>
        public static ComParameter[] CreateComParameterArray(int numberOfItems)
        {
            var comParameters = new ComParameter[numberOfItems];
            for (int i = 0; i < numberOfItems; i++)
            {
                comParameters[i] = CreateComParameter(i + 1);
            }

            return comParameters;
        }

        /// <summary>
        /// Creates the data set.
        /// </summary>
        /// <returns>DataSet.</returns>
        public static DataSet CreateDataSet()
        {
            return CreateDataSet(_random.Next());
        }

        /// <summary>
        /// Creates the data set.
        /// </summary>
        /// <returns>DataSet.</returns>
        public static DataSet CreateDataSet(int id)
        {
            return new DataSet()
            {
                Id = (uint)1000 + (uint)id,
                Name = "DataSetTest" + id.ToString(),
                Elements = CreateElementArray(_random.Next(1, 10))
            };
        }

        /// <summary>
        /// Creates the data set array.
        /// </summary>
        /// <param name="numberOfItems">The number of items.</param>
        /// <returns>DataSet[].</returns>
        public static DataSet[] CreateDataSetArray(int numberOfItems)
        {
            var result = new DataSet[numberOfItems];
            for (int i = 0; i < numberOfItems; i++)
            {
                result[i] = CreateDataSet(i + 1);
            }

            return result;
        }

        /// <summary>
        /// Creates the device complete.
        /// </summary>
        /// <returns>Device.</returns>
        public static Device CreateDeviceComplete()
        {
            return new Device()
            {
                BusInterfaces = CreateBusInterfaceArray(_random.Next(1, 10)),
                ComParameters = CreateComParameterArray(_random.Next(1, 10)),
                DataSets = CreateDataSetArray(_random.Next(1, 10)),
                DeviceConfiguration = CreateDeviceConfiguration(),
                Debug = CreateDebug(),
                HostName = "HostNameTest",
                LeaderName = "LeaderNameTest",
                LBus2Config = CreateLBus2Config(),
                Type = "TypeTest"
            };
        }

        /// <summary>
        /// Creates the device configuration.
        /// </summary>
        /// <returns>DeviceConfiguration.</returns>
        public static DeviceConfiguration CreateDeviceConfiguration()
        {
            return CreateDeviceConfiguration(_random.Next(1, 10));
        }

        /// <summary>
        /// Creates the device configuration.
        /// </summary>
        /// <param name="numberOfMemBlocks">The number of mem blocks.</param>
        /// <returns>DeviceConfiguration.</returns>
        public static DeviceConfiguration CreateDeviceConfiguration(int numberOfMemBlocks)
        {
            return new DeviceConfiguration()
            {
                MemorySize = RandomNextUInt(),
                MemBlockList = numberOfMemBlocks > 0 ? CreateMemBlockArray(numberOfMemBlocks) : null
            };
        }

        /// <summary>
        /// Creates the destination.
        /// </summary>
        /// <param name="id">The unique id.</param>
        /// <returns>Destination.</returns>
        public static Destination CreateDestination(int id)
        {
            return new Destination()
            {
                Id = (uint)id,
                Name = "Name" + id.ToString(),
                SdtParameter = CreateSdtParameter(),
                Uri = "Uri" + id.ToString()
            };
        }

        /// <summary>
        /// Creates the destination array.
        /// </summary>
        /// <param name="numberOfItems">The number of items.</param>
        /// <returns>Destination[].</returns>
        public static Destination[] CreateDestinationArray(int numberOfItems)
        {
            var destationArray = new Destination[numberOfItems];
            for (int i = 0; i < numberOfItems; i++)
            {
                destationArray[i] = CreateDestination(i + 1);
            }

            return destationArray;
        }

        /// <summary>
        /// Creates the debug.
        /// </summary>
        /// <returns>Debug.</returns>
        public static Debug CreateDebug()
        {
            return new Debug()
            {
                FileName = "FilenameTest",
                FileSize = RandomNextUInt(),
                Info = "adfc",
                Level = "d"
            };
        }

        /// <summary>
        /// The dataset id is taken directly from the argument and is not offset.
        /// </summary>
        public static Diagnostics CreateDiagnostics(int id)
        {
            return new Diagnostics()
            {
                DatasetId = (uint)id
            };
        }

        public static Diagnostics[] CreateDiagnosticsArray(int numberOfItems)
        {
            var result = new Diagnostics[numberOfItems];
            for (int i = 0; i < numberOfItems; i++)
            {
                // The ids start at 0 here, unlike most array builders in this class, which start
                // at 1.
                result[i] = CreateDiagnostics(i);
            }

            return result;
        }

        /// <summary>
        /// Creates the element.
        /// </summary>
        /// <returns>Element.</returns>
        public static Element CreateElement()
        {
            return CreateElement(_random.Next());
        }

        /// <summary>
        /// Creates the element.
        /// </summary>
        /// <param name="id">The unique id.</param>
        /// <returns>Element.</returns>
        public static Element CreateElement(int id)
        {
            return new Element()
            {
                Name = "Name" + id.ToString(),
                Type = RandomDataSetElementTypeAsString(),
                ArraySize = (uint)RandomNextUShort(),
                Unit = "Unit" + id.ToString(),
                Scale = (float)_random.NextDouble(),
                Offset = _random.Next()
            };
        }

        /// <summary>
        /// Creates the element array.
        /// </summary>
        /// <param name="numberOfItems">The number of items.</param>
        /// <returns>Element[].</returns>
        public static Element[] CreateElementArray(int numberOfItems)
        {
            var result = new Element[numberOfItems];
            for (int i = 0; i < numberOfItems; i++)
            {
                result[i] = CreateElement(i + 1);
            }

            return result;
        }

        /// <summary>
        /// Creates the element mapping.
        /// </summary>
        /// <returns>ElementMapping.</returns>
        public static ElementMapping CreateElementMapping()
        {
            // The id is 0 to 32766, so it fits the ushort parameter.
            return CreateElementMapping(RandomNextUShort());
        }

        /// <summary>
        /// Creates the element mapping.
        /// </summary>
        /// <param name="id">The unique id.</param>
        /// <returns>ElementMapping.</returns>
        public static ElementMapping CreateElementMapping(ushort id)
        {
            return new ElementMapping()
            {
                DatasetElementIdx = id,
                IoOffset = RandomNextUShort(2047),
                IoSlot = RandomNextByte(31)
            };
        }

        /// <summary>
        /// Creates the element mapping array.
        /// </summary>
        /// <param name="numberOfItems">The number of items.</param>
        /// <returns>ElementMapping[].</returns>
        public static ElementMapping[] CreateElementMappingArray(int numberOfItems)
        {
            // The count is capped at 65535 so the ushort loop counter can reach it. Without the
            // cap, i would wrap at 65535 and the loop would never end.
            if (numberOfItems > 65535)
            {
                numberOfItems = 65535;
            }
            var result = new ElementMapping[numberOfItems];

            for (ushort i = 0; i < numberOfItems; i++)
            {
                // The index is 1-based, so the last of 65535 items gets 65535, the largest ushort
                // value.
                result[i] = CreateElementMapping((ushort)(i + 1));
            }

            return result;
        }

        public static FileProtection CreateFileProtection()
        {
            return new FileProtection()
            {
                FileChecksum = RandomNextUInt(),
                Sil0Checksum = RandomNextUInt()
            };
        }

        /// <summary>
        /// Creates the io mapping.
        /// </summary>
        /// <returns>IoMapping.</returns>
        public static IoMapping CreateIoMapping()
        {
            return CreateIoMapping(_random.Next());
        }

        /// <summary>
        /// Creates the io mapping.
        /// </summary>
        /// <param name="id">The unique id.</param>
        /// <returns>IoMapping.</returns>
        public static IoMapping CreateIoMapping(int id)
        {
            return new IoMapping()
            {
                ComID = (uint)id,
                ElementMappings = CreateElementMappingArray(_random.Next(1, 10))
            };
        }

        /// <summary>
        /// Creates the io mapping array.
        /// </summary>
        /// <param name="numberOfItems">The number of items.</param>
        /// <returns>IoMapping[].</returns>
        public static IoMapping[] CreateIoMappingArray(int numberOfItems)
        {
            var result = new IoMapping[numberOfItems];
            for (int i = 0; i < numberOfItems; i++)
            {
                // ComIDs start at 0 in this array.
                result[i] = CreateIoMapping(i);
            }

            return result;
        }

        public static LBus2Config CreateLBus2Config()
        {
            return new LBus2Config()
            {
                Diagnostics = CreateDiagnosticsArray(_random.Next(1, 2)),
                FileProtection = CreateFileProtection(),
                IoMappings = CreateIoMappingArray(_random.Next(1, 10)),
                LBus2Devices = CreateLBus2DeviceArray(_random.Next(1, 10)),
                SafeIoMappings = CreateSafeIoMappingArray(_random.Next(1, 10)),
                TdbVersion = CreateTdbVersion()
            };
        }

        public static LBus2Device CreateLBus2Device()
        {
            return CreateLBus2Device(RandomNextUShort());
        }

        public static LBus2Device CreateLBus2Device(ushort id)
        {
            return new LBus2Device()
            {
                DeviceID = id,
                Parameter = RandomNextHexString(16),
                Slot = RandomNextByte(31)
            };
        }

        public static LBus2Device[] CreateLBus2DeviceArray(int numberOfItems)
        {
            // The count is capped so the ushort counter below cannot overflow and loop forever.
            if (numberOfItems > 65535)
            {
                numberOfItems = 65535;
            }

            var result = new LBus2Device[numberOfItems];
            for (ushort i = 0; i < numberOfItems; i++)
            {
                result[i] = CreateLBus2Device((ushort)(i + 1));
            }

            return result;
        }

        /// <summary>
        /// Creates the m d com parameter.
        /// </summary>
        /// <returns>MDComParameter.</returns>
        public static MDComParameter CreateMDComParameter()
        {
            return new MDComParameter()
            {
                ConnectTimeout = RandomNextUInt(),
                ConfirmTimeout = RandomNextUInt(),
                IsCallback = RandomNextBool(),
                IsMarshall = RandomNextBool(),
                NumberOfSessions = RandomNextUInt(),
                Protocol = (Protocol)_random.Next(2),
                QualityOfService = RandomNextByte(),
                ReplyTimeout = RandomNextUInt(),
                Retries = RandomNextByte(),
                TcpPort = RandomNextUShort(),
                TimeToLive = RandomNextByte(),
                UdpPort = RandomNextUShort()
            };
        }

        /// <summary>
        /// Creates the m d parameter.
        /// </summary>
        /// <returns>MDParameter.</returns>
        public static MDParameter CreateMDParameter()
        {
            return new MDParameter()
            {
                ConfirmTimeout = RandomNextUInt(),
                IsCallback = RandomNextBool(),
                IsMarshall = RandomNextBool(),
                Protocol = (Protocol)_random.Next(2),
                ReplyTimeout = RandomNextUInt()
            };
        }

        /// <summary>
        /// Creates the mem block.
        /// </summary>
        /// <returns>MemBlock.</returns>
        public static MemBlock CreateMemBlock()
        {
            return new MemBlock()
            {
                Preallocate = RandomNextUInt(),
                Size = MemBlockSizeArray[_random.Next(MemBlockSizeArray.Length)]
            };
        }

        /// <summary>
        /// Creates the mem block array.
        /// </summary>
        /// <param name="numberOfItems">The number of items.</param>
        /// <returns>MemBlock[].</returns>
        public static MemBlock[] CreateMemBlockArray(int numberOfItems)
        {
            var result = new MemBlock[numberOfItems];
            for (int i = 0; i < numberOfItems; i++)
            {
                result[i] = CreateMemBlock();
            }

            return result;
        }

        /// <summary>
        /// Creates the p d com parameter.
        /// </summary>
        /// <returns>PDComParameter.</returns>
        public static PDComParameter CreatePDComParameter()
        {
            return new PDComParameter()
            {
                Callback = (SwitchTriState)_random.Next(2),
                IsMarshall = RandomNextBool(),
                Port = RandomNextUShort(),
                QualityOfService = RandomNextByte(),
                TimeoutValue = RandomNextUInt(),
                TimeToLive = RandomNextByte(),
                ValidityBehavior = (ValidityBehavior)_random.Next(2)
            };
        }

        /// <summary>
        /// Creates the p d parameter.
        /// </summary>
        /// <returns>PDParameter.</returns>
        public static PDParameter CreatePDParameter()
        {
            return new PDParameter()
            {
                Callback = (SwitchTriState)_random.Next(2),
                Cycle = RandomNextUInt(),
                IsMarshall = RandomNextBool(),
                OffsetAddress = RandomNextUShort(),
                Redundant = RandomNextUInt(),
                Timeout = RandomNextUInt(),
                ValidityBehavior = (ValidityBehavior)_random.Next(2)
            };
        }

        public static SafeElementMapping CreateSafeElementMapping()
        {
            return CreateSafeElementMapping(RandomNextUShort());
        }

        public static SafeElementMapping CreateSafeElementMapping(ushort id)
        {
            return new SafeElementMapping()
            {
                DatasetElementIdx = id,
                IoOffset = RandomNextUShort(2047),
                IoSlot = RandomNextByte(31)
            };
        }

        public static SafeElementMapping[] CreateSafeElementMappingArray(int numberOfItems)
        {
            // The count is capped so the ushort counter below cannot overflow and loop forever.
            if (numberOfItems > 65535)
            {
                numberOfItems = 65535;
            }
            var result = new SafeElementMapping[numberOfItems];

            for (ushort i = 0; i < numberOfItems; i++)
            {
                result[i] = CreateSafeElementMapping((ushort)(i + 1));
            }

            return result;
        }

        public static SafeIoMapping CreateSafeIoMapping()
        {
            return CreateSafeIoMapping(_random.Next());
        }

        public static SafeIoMapping CreateSafeIoMapping(int id)
        {
            return new SafeIoMapping()
            {
                ComID = (uint)id,
                SafeElementMappings = CreateSafeElementMappingArray(_random.Next(1, 10))
            };
        }

        public static SafeIoMapping[] CreateSafeIoMappingArray(int numberOfItems)
        {
            var result = new SafeIoMapping[numberOfItems];
            for (int i = 0; i < numberOfItems; i++)
            {
                // ComIDs start at 0 in this array.
                result[i] = CreateSafeIoMapping(i);
            }

            return result;
        }


        /// <summary>
        /// Creates the SDT parameter.
        /// </summary>
        /// <returns>SdtParameter.</returns>
        public static SdtParameter CreateSdtParameter()
        {
            return new SdtParameter()
            {
                CmThr = RandomNextUInt(),
                NGuard = RandomNextUShort(),
                NRxsafe = RandomNextByte(),
                RxPeriod = RandomNextUShort(),
                Smi1 = RandomNextUInt(),
                Smi2 = RandomNextUInt(),
                TxPeriod = RandomNextUShort(),
                Udv = RandomNextUShort()
            };
        }

        /// <summary>
        /// Creates the source.
        /// </summary>
        /// <returns>Source.</returns>
        public static Source CreateSource(int id)
        {
            return new Source()
            {
                Id = (uint)id,
                Name = "Name" + id.ToString(),
                SdtParameter = CreateSdtParameter(),
                Uri1 = "Uri1_" + id.ToString(),
                Uri2 = "Uri2_" + id.ToString()
            };
        }

        /// <summary>
        /// Creates the source array.
        /// </summary>
        /// <param name="numberOfItems">The number of items.</param>
        /// <returns>Source[].</returns>
        public static Source[] CreateSourceArray(int numberOfItems)
        {
            var sourceArray = new Source[numberOfItems];

            for (int i = 0; i < numberOfItems; i++)
            {
                sourceArray[i] = CreateSource(i + 1);
            }

            return sourceArray;
        }

        public static TdbVersion CreateTdbVersion()
        {
            return new TdbVersion()
            {
                Year = RandomNextUShort(2000, 2050),
                Month = RandomNextByte(1, 12),
                Day = RandomNextByte(1, 28),
                Hour = RandomNextByte(0, 23),
                Minute = RandomNextByte(0, 59),
                Description = "Desc_" + RandomNextUInt().ToString(),
                MajorVersion = RandomNextByte(),
                MinorVersion = RandomNextByte()
            };
        }

        /// <summary>
        /// Creates the telegram.
        /// </summary>
        /// <param name="id">The unique id.</param>
        /// <returns>Telegram.</returns>
        public static Telegram CreateTelegram(int id)
        {
            var telegram = new Telegram()
            {
                ComParameterId = RandomNextUInt(),
                DataSetId = RandomNextUInt(),
                Destinations = CreateDestinationArray(_random.Next(1, 10)),
                MDParameter = CreateMDParameter(),
                Name = "Name" + id.ToString(),
                PDParameter = CreatePDParameter(),
                Sources = CreateSourceArray(_random.Next(1, 10))
            };
            // A counter, because hash codes can repeat and the TDB finds a safe telegram by ComId.
            telegram.ComId = (uint)Interlocked.Increment(ref _lastComId);
            return telegram;
        }

        /// <summary>
        /// Creates the telegram array.
        /// </summary>
        /// <param name="numberOfItems">The number of items.</param>
        /// <returns>Telegram[].</returns>
        public static Telegram[] CreateTelegramArray(int numberOfItems)
        {
            var result = new Telegram[numberOfItems];
            for (int i = 0; i < numberOfItems; i++)
            {
                result[i] = CreateTelegram(i + 1);
            }

            return result;
        }

        /// <summary>
        /// Creates the trdp process.
        /// </summary>
        /// <returns>TrdpProcess.</returns>
        public static TrdpProcess CreateTrdpProcess()
        {
            return new TrdpProcess()
            {
                CycleTime = RandomNextUInt(),
                IsBlocking = RandomNextBool(),
                IsTrafficShaping = RandomNextBool(),
                Priority = RandomNextUInt(1, 255)
            };
        }

        /// <summary>
        /// Gets a new random unsigned integer.
        /// </summary>
        /// <returns>System.UInt32.</returns>
        private static UInt32 RandomNextUInt()
        {
            return (UInt32)_random.Next();
        }

        /// <summary>
        /// Gets a new random unsigned integer.
        /// </summary>
        /// <param name="maxValue">Maximum value for the random number.</param>
        /// <returns>System.UInt32.</returns>
        private static UInt32 RandomNextUInt(int maxValue)
        {
            return (UInt32)_random.Next(maxValue);
        }

        /// <summary>
        /// Gets a new random unsigned integer.
        /// </summary>
        /// <param name="minValue">Minimum value for the random number.</param>
        /// <param name="maxValue">Maximum value for the random number.</param>
        /// <returns>System.UInt32.</returns>
        private static UInt32 RandomNextUInt(int minValue, int maxValue)
        {
            return (UInt32)_random.Next(minValue, maxValue);
        }

        /// <summary>
        /// Gets a new random unsigned short.
        /// </summary>
        /// <returns>System.UInt16.</returns>
        private static UInt16 RandomNextUShort()
        {
            // The bound 0x7FFF gives 0 to 32766, so the value fits a ushort and also stays within
            // a signed short.
            return (UInt16)_random.Next(0x7FFF);
        }

        /// <summary>
        /// Gets a new random unsigned short.
        /// </summary>
        /// <param name="maxValue">Maximum value for the random number.</param>
        /// <returns>System.UInt16.</returns>
        private static UInt16 RandomNextUShort(UInt16 maxValue)
        {
            return (UInt16)_random.Next(maxValue);
        }

        /// <summary>
        /// Gets a new random unsigned short.
        /// </summary>
        /// <param name="minValue">Minimum value for the random number.</param>
        /// <param name="maxValue">Maximum value for the random number.</param>
        /// <returns>System.UInt16.</returns>
        private static UInt16 RandomNextUShort(UInt16 minValue, UInt16 maxValue)
        {
            return (UInt16)_random.Next(minValue, maxValue);
        }

        /// <summary>
        /// Gets a new random byte value.
        /// </summary>
        /// <returns>System.Byte.</returns>
        private static Byte RandomNextByte()
        {
            // The bound is exclusive, so the result is 0 to 254 and never 255.
            return (Byte)_random.Next(0xFF);
        }

        /// <summary>
        /// Gets a new random byte value.
        /// </summary>
        /// <param name="maxValue">Maximum value for the random number.</param>
        /// <returns>System.Byte.</returns>
        private static Byte RandomNextByte(Byte maxValue)
        {
            return (Byte)_random.Next(maxValue);
        }

        /// <summary>
        /// Gets a new random byte value.
        /// </summary>
        /// <param name="minValue">Minimum value for the random number.</param>
        /// <param name="maxValue">Maximum value for the random number.</param>
        /// <returns>System.Byte.</returns>
        private static Byte RandomNextByte(byte minValue, byte maxValue)
        {
            return (Byte)_random.Next(minValue, maxValue);
        }

        /// <summary>
        /// Gets a random bool value.
        /// </summary>
        /// <returns>System.Boolean.</returns>
        private static Boolean RandomNextBool()
        {
            return (_random.Next() % 2 == 0);
        }

        /// <summary>
        /// Gets the random IP.
        /// </summary>
        /// <returns>System.String.</returns>
        private static String RandomNextIP()
        {
            String ip = String.Empty;
            for (int i = 0; i < 4; i++)
            {
                // A dot is written before every octet except the first, which gives four dotted
                // octets, each 0 to 254.
                if (!string.IsNullOrEmpty(ip))
                {
                    ip += ".";
                }
                ip += _random.Next(0xFF);
            }

            return ip;
        }

        /// <summary>
        /// Randoms the next hexi.
        /// </summary>
        /// <param name="length">The length.</param>
        /// <returns>System.String.</returns>
        private static String RandomNextHexString(int length)
        {
            StringBuilder sb = new StringBuilder("0x");
            for (int i = 0; i < length; i++)
            {
                // "X2" pads each byte to two uppercase hex digits, so byte 10 becomes "0A".
                sb.Append(RandomNextByte().ToString("X2"));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Randoms the next byte array.
        /// </summary>
        /// <param name="length">The length.</param>
        /// <returns>System.Byte[].</returns>
        private static Byte[] RandomNextByteArray(int length)
        {
            Byte[] array = new Byte[length];

            for (int i = 0; i < length; i++)
            {
                array[i] = RandomNextByte();
            }

            return array;
        }

        /// <summary>
        /// Randoms the data set element type as string.
        /// </summary>
        /// <returns>System.String.</returns>
        private static String RandomDataSetElementTypeAsString()
        {
            // The upper bound is exclusive, so the TIMEDATE64 case is never drawn. Any value that
            // has no case below returns null.
            var mainType = _random.Next((int)DataSetElementType.L_BOOL8, (int)DataSetElementType.TIMEDATE64);
            // The upper bound is exclusive, so BITSET8 is never drawn here.
            var elementType = _random.Next((int)DataSetElementType.L_BOOL8, (int)DataSetElementType.L_BITSET8);

            switch (mainType)
            {
                case (int)DataSetElementType.L_BOOL8:
                    switch (elementType)
                    {
                        case (int)DataSetElementType.L_BOOL8:
                            return "BOOL8";
                        case (int)DataSetElementType.L_ANTIVALENT8:
                            return "ANTIVALENT8";
                        case (int)DataSetElementType.L_BITSET8:
                            return "BITSET8";
                        default:
                            // A null type is returned for element codes outside the three 8-bit
                            // variants.
                            return null;
                    }
                case (int)DataSetElementType.L_CHAR8:
                    return "CHAR8";
                case (int)DataSetElementType.L_UTF16:
                    return "UTF16";
                case (int)DataSetElementType.L_INT8:
                    return "INT8";
                case (int)DataSetElementType.L_INT16:
                    return "INT16";
                case (int)DataSetElementType.L_INT32:
                    return "INT32";
                case (int)DataSetElementType.L_INT64:
                    return "INT64";
                case (int)DataSetElementType.L_UINT8:
                    return "UINT8";
                case (int)DataSetElementType.L_UINT16:
                    return "UINT16";
                case (int)DataSetElementType.L_UINT32:
                    return "UINT32";
                case (int)DataSetElementType.L_UINT64:
                    return "UINT64";
                case (int)DataSetElementType.L_REAL32:
                    return "REAL32";
                case (int)DataSetElementType.L_REAL64:
                    return "REAL64";
                case (int)DataSetElementType.L_TIMEDATE32:
                    return "TIMEDATE32";
                case (int)DataSetElementType.L_TIMEDATE48:
                    return "TIMEDATE48";
                case (int)DataSetElementType.TIMEDATE64:
                    return "TIMEDATE64";
                default:
                    return null;
            }
        }

        #endregion
    }
}
