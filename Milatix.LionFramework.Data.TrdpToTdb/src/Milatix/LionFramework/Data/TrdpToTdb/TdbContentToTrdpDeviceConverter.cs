/*
 * Builds a TRDP Device object graph from parsed TDB content. Convert is the only entry point: it
 * reads device-level fields from tdbContent.Device and passes tdbContent.Cortex to the overloads
 * that need cortex data, which are telegram safety parameters, safe IO mappings and LBus2 devices.
 * Each private ConvertTo overload maps one TDB type to its TRDP counterpart. Along the way it
 * turns lists into arrays in the same order, booleans into Switch, SwitchTriState or other enums,
 * several counters and ports into uint, and zero-based slots into one-based ones. The class holds
 * no fields, so calls share no state and one instance can serve any number of conversions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Milatix.LionFramework.Data.Tdb.Data.Tdb;
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Data.TrdpToTdb.Helper;

namespace Milatix.LionFramework.Data.TrdpToTdb
{
    /// <summary>
    /// Converts TDB data structures to TRDP data structures.
    /// </summary>
    public class TdbContentToTrdpDeviceConverter
    {
        /// <summary>
        /// Builds the whole device in one object initializer. HostName is dereferenced without a
        /// check, so the TDB device must carry it, while LeaderName and Type may be absent and then
        /// stay null. ComParameterList and DeviceConfiguration are optional and give null when
        /// missing. BusInterfaceList, DataSetList and LBus2Config are passed on unchecked, so their
        /// converters treat them as required.
        /// </summary>
        public Device Convert(Tdb.TdbContent tdbContent)
        {
            Device trdpDevice = new()
            {
                HostName = tdbContent.Device.HostName.Value,
                LeaderName = tdbContent.Device.LeaderName?.Value,
                Type = tdbContent.Device.Type?.Value,
                TargetDeviceType = ConvertTo(tdbContent.Device.TargetDeviceType),
                BusInterfaces = ConvertTo(tdbContent.Device.BusInterfaceList, tdbContent.Cortex),
                ComParameters = tdbContent.Device.ComParameterList != null ? ConvertTo(tdbContent.Device.ComParameterList) : null,
                DataSets = ConvertTo(tdbContent.Device.DataSetList, tdbContent.Cortex),
                DeviceConfiguration = tdbContent.Device.DeviceConfiguration != null ? ConvertTo(tdbContent.Device.DeviceConfiguration) : null,
                LBus2Config = ConvertTo(tdbContent.Device.LBus2Config, tdbContent.Cortex)
            };
            return trdpDevice;
        }

        /// <summary>
        /// Type codes 1, 2 and 3 give Master, Slave and Extended, any other None. A record left
        /// all zero (no target device type in the XML) gives null.
        /// </summary>
        private TargetDeviceType ConvertTo(Milatix.LionFramework.Data.Tdb.TargetDeviceType tdbTargetDeviceType)
        {
            if (tdbTargetDeviceType == null || (tdbTargetDeviceType.Type == 0 && tdbTargetDeviceType.MajorVersion == 0 && tdbTargetDeviceType.MinorVersion == 0))
            {
                return null;
            }
            // The array is indexed by the type code, so its order is the mapping. Type 2 reads
            // types[2] and gives Slave, while Type 9 fails the Length check (9 < 4 is false) and
            // gives None instead of throwing.
            TargetDevice[] types = { TargetDevice.None, TargetDevice.Master, TargetDevice.Slave, TargetDevice.Extended };
            return new TargetDeviceType()
            {
                Type = tdbTargetDeviceType.Type < types.Length ? types[tdbTargetDeviceType.Type] : TargetDevice.None,
                MajorVersion = tdbTargetDeviceType.MajorVersion,
                MinorVersion = tdbTargetDeviceType.MinorVersion
            };
        }

        /// <summary>
        /// Only MemorySize is carried over, and it must be present because its Value is read
        /// without a null check.
        /// </summary>
        private DeviceConfiguration ConvertTo(Milatix.LionFramework.Data.Tdb.DeviceConfiguration tdbDeviceConfiguration)
        {
            DeviceConfiguration trdpDeviceConfiguration = new()
            {
                MemorySize = tdbDeviceConfiguration.MemorySize.Value
            };
            return trdpDeviceConfiguration;
        }

        /// <summary>
        /// Produces one BusInterface per TDB interface, in list order, and passes the cortex down
        /// so that the telegram converter can look up safety data.
        /// </summary>
        private BusInterface[] ConvertTo(List<Milatix.LionFramework.Data.Tdb.BusInterface> tdbBusInterfaces, Tdb.Cortex tdbCortex)
        {
            List<BusInterface> trdpBusinterfaces = new();
            foreach (Milatix.LionFramework.Data.Tdb.BusInterface iface in tdbBusInterfaces)
            {
                // NetworkId is the second character of TlvType read as a digit, so a TlvType whose
                // character at index 1 is '2' gives NetworkId 2. Host and leader IPs are optional
                // and go through ConvertUIntIpAddress into dotted text. The three com-parameter
                // objects are optional too and stay null when missing.
                BusInterface newIface = new()
                {
                    NetworkId = (byte)(iface.TlvType[1] - '0'),
                    HostIP = iface.HostIp is not null ? ConvertUIntIpAddress(iface.HostIp.Value) : null,
                    LeaderIP = iface.LeaderIp is not null ? ConvertUIntIpAddress(iface.LeaderIp.Value) : null,
                    Name = iface.Name.Value,
                    TrdpProcess = iface.TrdpProcess is not null ? ConvertTo(iface.TrdpProcess) : null,
                    MDComParameter = iface.MdComParameter is not null ? ConvertTo(iface.MdComParameter) : null,
                    PDComParameter = iface.PdComParameter is not null ? ConvertTo(iface.PdComParameter) : null,
                    Telegrams = ConvertTo(iface.Telegrams, tdbCortex),

                };
                trdpBusinterfaces.Add(newIface);
            }
            return trdpBusinterfaces.ToArray();
        }

        /// <summary>
        /// Two booleans become enums here: Blocking picks Blocking or NotBlocking, and
        /// TrafficShaping picks Switch.on or Switch.off. CycleTime is copied unchanged.
        /// </summary>
        private TrdpProcess ConvertTo(Milatix.LionFramework.Data.Tdb.TrdpProcess tdbTrdpProcess)
        {
            TrdpProcess trdpTrdpProcess = new()
            {
                Blocking = tdbTrdpProcess.Blocking ? TrdpProcessBlocking.Blocking : TrdpProcessBlocking.NotBlocking,
                CycleTime = tdbTrdpProcess.CycleTime,
                Priority = (uint)tdbTrdpProcess.Priority,
                TrafficShaping = tdbTrdpProcess.TrafficShaping ? Switch.on : Switch.off
            };
            return trdpTrdpProcess;
        }

        private MDComParameter ConvertTo(Milatix.LionFramework.Data.Tdb.MdComParameter tdbMdComParameter)
        {
            // Callback and Marshall map true to on and false to off. Protocol goes through
            // ConvertProtocol, and the ports, retries, time to live and quality of service are
            // cast to uint.
            MDComParameter trdpMdComParameter = new()
            {
                Callback = tdbMdComParameter.Callback ? Switch.on : Switch.off,
                ConfirmTimeout = tdbMdComParameter.ConfirmTimeout,
                ConnectTimeout = tdbMdComParameter.ConnectTimeout,
                Marshall = tdbMdComParameter.Marshall ? Switch.on : Switch.off,
                NumberOfSessions = tdbMdComParameter.NumSessions,
                Protocol = ConvertProtocol(tdbMdComParameter.Protocol),
                QualityOfService = (uint)tdbMdComParameter.QualityOfService,
                ReplyTimeout = tdbMdComParameter.ReplyTimeout,
                TcpPort = (uint)tdbMdComParameter.TcpPort,
                TimeToLive = (uint)tdbMdComParameter.TimeToLive,
                UdpPort = (uint)tdbMdComParameter.UdpPort,
                Retries = (uint)tdbMdComParameter.Retries
            };
            return trdpMdComParameter;
        }

        private PDComParameter ConvertTo(Milatix.LionFramework.Data.Tdb.PdComParameter tdbPdComParameter)
        {
            // Callback yields only the on or off member of SwitchTriState, never a third value.
            // ValidityBehaviour true keeps the last value and marks it invalid, while false
            // replaces it with zero and marks it invalid.
            PDComParameter trdpPdParameter = new()
            {
                Callback = tdbPdComParameter.Callback ? SwitchTriState.on : SwitchTriState.off,
                Marshall = tdbPdComParameter.Marshall ? Switch.on : Switch.off,
                Port = (uint)tdbPdComParameter.Port,
                QualityOfService = (uint)tdbPdComParameter.QualityOfService,
                TimeoutValue = tdbPdComParameter.TimeoutValue,
                TimeToLive = (uint)tdbPdComParameter.TimeToLive,
                ValidityBehavior = tdbPdComParameter.ValidityBehaviour ? ValidityBehavior.keepValueAndSetToInvalid : ValidityBehavior.useZeroValueAndSetToInvalid
            };
            return trdpPdParameter;
        }

        /// <summary>
        /// Maps each TDB telegram in order, copying ids and flags, then converting its optional MD
        /// and PD parameters and its sources and destinations. Only telegrams flagged
        /// IsSafetyEnabled consult the cortex.
        /// </summary>
        private Telegram[] ConvertTo(IList<Milatix.LionFramework.Data.Tdb.Telegram> tdbTelegrams, Tdb.Cortex tdbCortex)
        {
            List<Telegram> trdpTelegrams = new();
            foreach (Milatix.LionFramework.Data.Tdb.Telegram tdbTelegram in tdbTelegrams)
            {
                Telegram newTl = new()
                {
                    ComId = tdbTelegram.ComId,
                    ComParameterId = tdbTelegram.ComParameterId,
                    DataSetId = tdbTelegram.DataSetId,
                    Create = tdbTelegram.Create ? Switch.On : Switch.Off,
                    DiagPortType = tdbTelegram.Diagnostic,
                    // The port direction: both PortType enums have the same members and values.
                    Type = (Trdp.PortType)tdbTelegram.Type,
                };
                newTl.MDParameter = tdbTelegram.MdParameter != null ? ConvertTo(tdbTelegram.MdParameter) : null;
                newTl.PDParameter = tdbTelegram.PdParameter != null ? ConvertTo(tdbTelegram.PdParameter) : null;
                // Sources and Destinations must be built before the safety block below, which
                // writes SdtParameter into these arrays by index.
                newTl.Sources = ConvertTo(tdbTelegram.Sources);
                newTl.Destinations = ConvertTo(tdbTelegram.Destinations);
                if (tdbTelegram.IsSafetyEnabled)
                {
                    // The safe telegram is found by ComId. Its parameter lists are matched by
                    // position: source i takes SourceSdtParameters[i] and destination i takes
                    // DestinationSdtParameters[i], as the forward converter writes one entry per
                    // source and destination. An all-zero entry stands for none.
                    Tdb.SafeTelegram st = tdbCortex.SafeTelegrams.FirstOrDefault(st => st.ComId == tdbTelegram.ComId);
                    // Both loops run over the TDB list counts, which equal the lengths of the
                    // arrays just built, so index i addresses the same source or destination on
                    // each side.
                    for (int i = 0; i < tdbTelegram.Sources.Count; i++)
                    {
                        newTl.Sources![i].SdtParameter = ConvertToSdtParameter(st.SourceSdtParameters[i]);
                    }
                    for (int i = 0; i < tdbTelegram.Destinations.Count; i++)
                    {
                        newTl.Destinations![i].SdtParameter = ConvertToSdtParameter(st.DestinationSdtParameters[i]);
                    }
                }
                trdpTelegrams.Add(newTl);
            }
            return trdpTelegrams.ToArray();
        }

        /// <summary>
        /// Generic over Tdb.SdtParameter so that source and destination entries share one
        /// conversion. The zero test checks eight fields but not Lmi, so an entry whose only
        /// nonzero field is Lmi still gives null. Lmi is therefore kept only alongside some other
        /// nonzero value.
        /// </summary>
        private SdtParameter ConvertToSdtParameter<T> (T tdbSdtParameter) where T : Tdb.SdtParameter
        {
            if (tdbSdtParameter.Smi1 == 0 && tdbSdtParameter.Smi2 == 0 && tdbSdtParameter.Udv == 0 && tdbSdtParameter.RxPeriod == 0 &&
                tdbSdtParameter.TxPeriod == 0 && tdbSdtParameter.NRxSafe == 0 && tdbSdtParameter.NGuard == 0 && tdbSdtParameter.CmThr == 0)
            {
                return null;
            }
            SdtParameter trdpSdtParameter = new()
            {
                CmThr = tdbSdtParameter.CmThr,
                NGuard = tdbSdtParameter.NGuard,
                NRxsafe = tdbSdtParameter.NRxSafe,
                RxPeriod = tdbSdtParameter.RxPeriod,
                Smi1 = tdbSdtParameter.Smi1,
                Smi2 = tdbSdtParameter.Smi2,
                TxPeriod = tdbSdtParameter.TxPeriod,
                Udv = tdbSdtParameter.Udv,
                Lmi = tdbSdtParameter.Lmi
            };
            return trdpSdtParameter;
        }

        /// <summary>
        /// Uses the same mapping rules as the bus-level MD com parameter, limited to the callback,
        /// marshalling, protocol and the two timeouts.
        /// </summary>
        private Trdp.MDParameter ConvertTo(Milatix.LionFramework.Data.Tdb.MdParameter tdbMdParameter)
        {
            Trdp.MDParameter trdpMdParameter = new()
            {
                Callback = tdbMdParameter.Callback ? Switch.on : Switch.off,
                ConfirmTimeout = tdbMdParameter.ConfirmTimeout,
                Marshall = tdbMdParameter.Marshall ? Switch.on : Switch.off,
                Protocol = ConvertProtocol(tdbMdParameter.Protocol),
                ReplyTimeout = tdbMdParameter.ReplyTimeout
            };
            return trdpMdParameter;
        }

        /// <summary>
        /// Callback and ValidityBehaviour map as in the bus-level PD com parameter. Cycle,
        /// OffsetAddress, Redundant and Timeout are copied unchanged.
        /// </summary>
        private Trdp.PDParameter ConvertTo(Milatix.LionFramework.Data.Tdb.PdParameter tdbPdParameter)
        {
            Trdp.PDParameter trdpPdParameter = new()
            {
                Callback = tdbPdParameter.Callback ? SwitchTriState.on : SwitchTriState.off,
                Cycle = tdbPdParameter.Cycle,
                Marshall = tdbPdParameter.Marshall ? Switch.on : Switch.off,
                OffsetAddress = tdbPdParameter.OffsetAddress,
                Redundant = tdbPdParameter.Redundant,
                Timeout = tdbPdParameter.Timeout,
                ValidityBehavior = tdbPdParameter.ValidityBehaviour ? ValidityBehavior.keepValueAndSetToInvalid : ValidityBehavior.useZeroValueAndSetToInvalid

            };
            return trdpPdParameter;
        }

        /// <summary>
        /// Capacity is preset from the TDB count. Both URIs are dereferenced through Value, so each
        /// TDB source must carry Uri1 and Uri2.
        /// </summary>
        private Source[] ConvertTo(IList<Milatix.LionFramework.Data.Tdb.Source> tdbSources)
        {
            List<Source> trdpSources = new(tdbSources.Count);
            foreach (Milatix.LionFramework.Data.Tdb.Source src in tdbSources)
            {
                trdpSources.Add(
                    new Source()
                    {
                        Id = src.Id,
                        Uri1 = src.Uri1.Value,
                        Uri2 = src.Uri2.Value
                    });
            }
            return trdpSources.ToArray();
        }

        /// <summary>
        /// A TRDP destination has a single Uri, filled from the TDB Uri1; no second URI is carried
        /// over.
        /// </summary>
        private Destination[] ConvertTo(IList<Milatix.LionFramework.Data.Tdb.Destination> tdbDestinations)
        {
            List<Destination> trdpDestinations = new(tdbDestinations.Count);
            foreach (Milatix.LionFramework.Data.Tdb.Destination dest in tdbDestinations)
            {
                trdpDestinations.Add(
                    new Destination()
                    {
                        Id = dest.Id,
                        Uri = dest.Uri1.Value
                    });
            }
            return trdpDestinations.ToArray();
        }

        /// <summary>
        /// Capacity comes from Length while the loop walks ComParameters. Each entry keeps its Id
        /// and gets its quality of service, retries and time to live as uint.
        /// </summary>
        private ComParameter[] ConvertTo(Tdb.ComParameterList tdbComParameters)
        {
            List<ComParameter> trdpComParameters = new(tdbComParameters.Length);
            foreach ( Milatix.LionFramework.Data.Tdb.ComParameter comParam in tdbComParameters.ComParameters)
            {
                trdpComParameters.Add(
                    new ComParameter()
                    {
                        Id = comParam.Id,
                        QualityOfService = (uint)comParam.QualityOfService,
                        Retries = (uint)comParam.Retries,
                        TimeToLive = (uint)comParam.TimeToLive,
                    });
            }
            return trdpComParameters.ToArray();
        }

        /// <summary>
        /// Keeps both data set order and element order. Each element's TRDP type string comes from
        /// ElementTypeHelper, given the TDB element type and its relevant bit length, and ArraySize
        /// is cast to uint.
        /// </summary>
        private DataSet[] ConvertTo(List<Milatix.LionFramework.Data.Tdb.DataSet> tdbDataSets, Milatix.LionFramework.Data.Tdb.Cortex tdbCortex)
        {
            List<DataSet> trdpDataSets = new();
            foreach (Milatix.LionFramework.Data.Tdb.DataSet tdbDs in tdbDataSets)
            {
                DataSet trdpDs = new()
                {
                    Id = tdbDs.Id
                };
                List<Element> trdpElements = new();
                foreach (Milatix.LionFramework.Data.Tdb.Element tdbEl in tdbDs.Elements)
                {
                    trdpElements.Add(
                        new Element()
                        {
                            ArraySize = (uint)tdbEl.ArraySize,
                            Type = ElementTypeHelper.DetermineDataSetElementTypeAsString(tdbEl.ElementType, tdbEl.RelevantBitLength)
                        }); ;
                }
                trdpDs.Elements = trdpElements.ToArray();
                trdpDataSets.Add(trdpDs);
            }
            return trdpDataSets.ToArray();
        }

        /// <summary>
        /// Combines data from two places. File protection, TDB version, IO mappings, diagnostics
        /// and module information come from the LBus2 config, while safe IO mappings and LBus2
        /// devices come from the cortex. Diagnostics is null when DiagnosticsList is null, because
        /// the ?. chain skips Select and ToArray. ModuleInformations is null rather than an empty
        /// array when the collection has no entries. Select(ConvertTo) picks the overload by
        /// element type.
        /// </summary>
        private LBus2Config ConvertTo(Milatix.LionFramework.Data.Tdb.LBus2Config tdbLBus2Config, Tdb.Cortex tdbCortex)
        {
            LBus2Config trdpLBus2Config = new()
            {
                FileProtection = ConvertTo(tdbLBus2Config.FileProtection),
                TdbVersion = ConvertTo(tdbLBus2Config.TdbVersion),
                IoMappings = ConvertTo(tdbLBus2Config.IoMappings),
                SafeIoMappings = tdbCortex.SafeIoMappings?.SafeIoMappings != null ? ConvertTo(tdbCortex.SafeIoMappings) : null,
                LBus2Devices = ConvertTo(tdbCortex.LBus2Devices),
                Diagnostics = tdbLBus2Config.DiagnosticsList?.DiagnosticsColl.Select(ConvertTo).ToArray(),
                ModuleInformations = tdbLBus2Config.ModuleInformationColl.ModuleInformationColl.Count > 0 ?
                    tdbLBus2Config.ModuleInformationColl.ModuleInformationColl.Select(ConvertTo).ToArray() : null
            };
            return trdpLBus2Config;
        }

        /// <summary>
        /// Only the data set id of a diagnostics entry is carried over.
        /// </summary>
        private Trdp.Diagnostics ConvertTo(Milatix.LionFramework.Data.Tdb.Diagnostics tdbDiagnostics)
        {
            Trdp.Diagnostics trdpDiagnostics = new()
            {
                DatasetId = tdbDiagnostics.DataSetId
            };
            return trdpDiagnostics;
        }

        private Trdp.ModuleInformation ConvertTo(Milatix.LionFramework.Data.Tdb.ModuleInformation tdbModuleInformation)
        {
            return new Trdp.ModuleInformation()
            {
                ArticleNumber = tdbModuleInformation.ArticleNumber,
                Reserved1 = tdbModuleInformation.Reserved1,
                ModuleId = tdbModuleInformation.ModuleId,
                Description = tdbModuleInformation.Description
            };
        }

        private Trdp.FileProtection ConvertTo(Milatix.LionFramework.Data.Tdb.FileProtection tdbFileProtection)
        {
            Trdp.FileProtection trdpFileProtection = new()
            {
                Sil0Checksum = tdbFileProtection.Sil0CheckSum
            };
            return trdpFileProtection;
        }

        /// <summary>
        /// Copies the build time fields, both version numbers and the configuration name one to
        /// one.
        /// </summary>
        private Trdp.TdbVersion ConvertTo(Milatix.LionFramework.Data.Tdb.TdbVersion tdbTdbVersion)
        {
            Trdp.TdbVersion trdpTdbVersion = new()
            {
                Year = tdbTdbVersion.Year,
                Month = tdbTdbVersion.Month,
                Day = tdbTdbVersion.Day,
                Hour = tdbTdbVersion.Hour,
                Minute = tdbTdbVersion.Minute,
                MajorVersion = tdbTdbVersion.MajorVersion,
                MinorVersion = tdbTdbVersion.MinorVersion,
                ConfigurationName = tdbTdbVersion.ConfigurationName
            };
            return trdpTdbVersion;
        }

        /// <summary>
        /// Each TDB IO mapping keeps its ComId and its element mappings in order. IoSlot is raised
        /// by one, turning a zero-based TDB slot into a one-based TRDP slot: TDB slot 0 becomes 1,
        /// and slot 3 becomes 4.
        /// </summary>
        private IoMapping[] ConvertTo(Tdb.IoMappingList tdbIoMappings)
        {
            List<IoMapping> trdpIoMappings = new();
            foreach (Milatix.LionFramework.Data.Tdb.IoMapping tdbIoM in tdbIoMappings.IoMappings)
            {
                IoMapping trdpIoM = new()
                {
                    ComID = tdbIoM.ComId
                };
                List < ElementMapping > trdpElementMappings = new();
                foreach (Milatix.LionFramework.Data.Tdb.ElementMapping tdbElM in tdbIoM.ElementMappings)
                {
                    trdpElementMappings.Add(
                        new ElementMapping()
                        {
                            DatasetElementIdx = tdbElM.DataSetElementIdx,
                            IoOffset = tdbElM.IoOffset,
                            IoSlot = (byte)(tdbElM.IoSlot + 1)
                        });
                }
                trdpIoM.ElementMappings = trdpElementMappings.ToArray();
                trdpIoMappings.Add(trdpIoM);
            }
            return trdpIoMappings.ToArray();
        }

        /// <summary>
        /// Mirrors the plain IO mapping conversion for safe mappings, with the same one-based slot
        /// shift.
        /// </summary>
        private SafeIoMapping[] ConvertTo(Tdb.SafeIoMappingList tdbSafeIoMappings)
        {
            List<SafeIoMapping> trdpIoMappings = new();
            foreach (Milatix.LionFramework.Data.Tdb.SafeIoMapping tdbSafeIoM in tdbSafeIoMappings.SafeIoMappings)
            {
                SafeIoMapping trdpIoM = new()
                {
                    ComID = tdbSafeIoM.ComId
                };
                List<SafeElementMapping> trdpSafeElementMappings = new();
                foreach (Milatix.LionFramework.Data.Tdb.SafeElementMapping tdbSafeElM in tdbSafeIoM.SafeElementMappings)
                {
                    trdpSafeElementMappings.Add(
                        new SafeElementMapping()
                        {
                            DatasetElementIdx = tdbSafeElM.DataSetElementIdx,
                            IoOffset = tdbSafeElM.IoOffset,
                            IoSlot = (byte)(tdbSafeElM.IoSlot + 1)
                        });
                }
                trdpIoM.SafeElementMappings = trdpSafeElementMappings.ToArray();
                trdpIoMappings.Add(trdpIoM);
            }
            return trdpIoMappings.ToArray();
        }

        /// <summary>
        /// Pairs devices and parameters by position. The check counts only nonzero device IDs, so
        /// zero entries in Devices are treated as empty. For example, Devices [5, 9, 0, 0] with two
        /// parameters passes and yields DeviceID 5 and 9, while three parameters throws
        /// InvalidOperationException. The loop runs over the parameter count and reads Devices[i],
        /// so it takes the first entries of Devices.
        /// </summary>
        private LBus2Device[] ConvertTo(Tdb.LBus2DeviceList tdbLBus2Devices)
        {
            if (tdbLBus2Devices.LBus2DeviceParameters.Count != tdbLBus2Devices.LBus2Devices.Devices.Count(d => d != 0))
            {
                throw new InvalidOperationException($"LBus2Device parameters and devices have an unequal number of elements.");
            }

            List<LBus2Device> trdpLBus2Devices = new(tdbLBus2Devices.Length);
            for (int i = 0; i < tdbLBus2Devices.LBus2DeviceParameters.Count; i++)
            {
                // Parameter bytes become a hex string, or null when a parameter has no bytes. The
                // slot gets the same one-based shift as IO mappings.
                trdpLBus2Devices.Add(
                    new LBus2Device()
                    {
                        DeviceID = tdbLBus2Devices.LBus2Devices.Devices[i],
                        Parameter = tdbLBus2Devices.LBus2DeviceParameters != null && 
                        tdbLBus2Devices.LBus2DeviceParameters[i].Parameter != null ? 
                        ByteArrayToHexString(tdbLBus2Devices.LBus2DeviceParameters[i].Parameter) : null,
                        Slot = (byte)(tdbLBus2Devices.LBus2DeviceParameters[i].Slot + 1)
                    }); ;
            }
            return trdpLBus2Devices.ToArray();
        }

        /// <summary>
        /// Only TCP maps to tcp; every other TDB protocol value falls back to udp.
        /// </summary>
        private Trdp.Protocol ConvertProtocol(Milatix.LionFramework.Data.Tdb.Protocols protocol)
        {
            return protocol == Milatix.LionFramework.Data.Tdb.Protocols.TCP ? Trdp.Protocol.tcp : Trdp.Protocol.udp;
        }

        private uint ConvertIpAddressToUInt(string ipAddress)
        {
            byte[] ipBytes = System.Net.IPAddress.Parse(ipAddress).GetAddressBytes();
            return BitConverter.ToUInt32(ipBytes, 0);
        }

        private string ConvertUIntIpAddress(uint ip)
        {
            // The IPAddress(long) constructor treats the lowest byte as the first octet, so
            // 0x0100A8C0 gives 192.168.0.1.
            System.Net.IPAddress ipAddress = new System.Net.IPAddress( ip );
            return ipAddress.ToString();
        }

        private string ByteArrayToHexString(byte[] bytes)
        {
            // The text starts with 0x and gets two uppercase hex digits per byte. Bytes 0x0A and
            // 0xFF give 0x0AFF, and an empty array gives just 0x.
            var hexBuilder = new System.Text.StringBuilder("0x");
            for (int i = 0; i < bytes.Length; i++)
            {
                hexBuilder.Append(bytes[i].ToString("X2"));
            }
            return hexBuilder.ToString();
        }

    }
}
