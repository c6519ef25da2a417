/*
 * Turns one TRDP device description into a TdbContent: Convert creates the content, converts the
 * device tree into content.Device and sets TargetDeviceKey from the target device type. The
 * private ConvertTo overloads walk the tree top-down, and each copies one kind of node into a
 * target object its parent already holds, mostly field by field with enum-to-bool tests and
 * narrowing casts. Besides the device tree, several overloads also write into the content's
 * Cortex, which is passed down as shared state: target device type, safe telegrams, safe data
 * sets, diagnostics, safe IO mappings, and LBus2 device parameters and ids. Optional source parts
 * that are null usually turn the matching target property into null instead of leaving its preset
 * instance. The class has no fields, so each call to Convert works only on the objects it creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Milatix.LionFramework.Data.Tdb;
using Milatix.LionFramework.Data.Tdb.Data.Tdb;
using Milatix.LionFramework.Data.TrdpToTdb.Helper;
using BusInterface = Milatix.LionFramework.Data.Tdb.BusInterface;
using ComParameter = Milatix.LionFramework.Data.Tdb.ComParameter;
using ComParameterList = Milatix.LionFramework.Data.Tdb.ComParameterList;
using DataSet = Milatix.LionFramework.Data.Tdb.DataSet;
using DeviceConfiguration = Milatix.LionFramework.Data.Tdb.DeviceConfiguration;
using Diagnostics = Milatix.LionFramework.Data.Tdb.Diagnostics;
using DiagnosticsList = Milatix.LionFramework.Data.Tdb.DiagnosticsList;
using Element = Milatix.LionFramework.Data.Tdb.Element;
using ElementMapping = Milatix.LionFramework.Data.Tdb.ElementMapping;
using FileProtection = Milatix.LionFramework.Data.Tdb.FileProtection;
using IoMapping = Milatix.LionFramework.Data.Tdb.IoMapping;
using IoMappingList = Milatix.LionFramework.Data.Tdb.IoMappingList;
using LBus2Config = Milatix.LionFramework.Data.Tdb.LBus2Config;
using LBus2DeviceList = Milatix.LionFramework.Data.Tdb.LBus2DeviceList;
using LBus2DeviceParameter = Milatix.LionFramework.Data.Tdb.LBus2DeviceParameter;
using MdComParameter = Milatix.LionFramework.Data.Tdb.MdComParameter;
using MdParameter = Milatix.LionFramework.Data.Tdb.MdParameter;
using TrdpDevice = Milatix.LionFramework.Data.Trdp.Device;
using ModuleInformation = Milatix.LionFramework.Data.Tdb.ModuleInformation;
using ModuleInformationList = Milatix.LionFramework.Data.Tdb.ModuleInformationList;
using Protocols = Milatix.LionFramework.Data.Tdb.Protocols;
using SafeDataSet = Milatix.LionFramework.Data.Tdb.SafeDataSet;
using SafeIoMapping = Milatix.LionFramework.Data.Tdb.SafeIoMapping;
using SafeIoMappingList = Milatix.LionFramework.Data.Tdb.SafeIoMappingList;
using SafeTelegram = Milatix.LionFramework.Data.Tdb.SafeTelegram;
using Source = Milatix.LionFramework.Data.Tdb.Source;
using Telegram = Milatix.LionFramework.Data.Tdb.Telegram;
using TrdpProcess = Milatix.LionFramework.Data.Tdb.TrdpProcess;
using TdbVersion = Milatix.LionFramework.Data.Tdb.TdbVersion;

namespace Milatix.LionFramework.Data.TrdpToTdb
{
    public class TrdpDeviceToTdbContentConverter
    {
        /// <summary>
        /// The only public member. The Cortex used throughout is the one the new TdbContent already
        /// holds, so the device conversion fills it in place while building content.Device. A null
        /// device throws ArgumentNullException from the inner ConvertTo before TargetDeviceKey is
        /// read.
        /// </summary>
        public TdbContent Convert(TrdpDevice device)
        {
            var content = new TdbContent();

            content.Device = ConvertTo(content.Cortex, device);
            // A SIL2 target is written with the SIL2 versions and CRC (key 1), any other with those
            // of SIL0 (key 0).
            content.TargetDeviceKey = device.TargetDeviceType?.Type == global::Milatix.LionFramework.Data.Trdp.TargetDevice.SIL2 ? 1 : 0;

            return content;
        }

        /// <summary>
        /// Builds the TdbDevice tree. The new TdbDevice comes with its wrapper objects already
        /// created (LeaderName, Type, ComParameterList, DeviceConfiguration and others), so present
        /// source values are written into them and absent ones replace the wrapper with null.
        /// HostName is copied without a null test.
        /// </summary>
        private TdbDevice ConvertTo(Cortex tdbCortex, TrdpDevice trdpDevice)
        {
            if (trdpDevice == null) throw new ArgumentNullException("device");

            var tdbDevice = new TdbDevice();

            tdbDevice.HostName.Value = trdpDevice.HostName;

            if (trdpDevice.LeaderName != null)
            {
                tdbDevice.LeaderName.Value = trdpDevice.LeaderName;
            }
            else
            {
                tdbDevice.LeaderName = null;
            }

            if (trdpDevice.Type != null)
            {
                tdbDevice.Type.Value = trdpDevice.Type;
            }
            else
            {
                tdbDevice.Type = null;
            }

            // The target type is copied into both the device and the Cortex; with no target device
            // type, both keep what TdbDevice and Cortex preset.
            ConvertTo(tdbCortex, tdbDevice, trdpDevice.TargetDeviceType);

            // Each telegram looks up its data set in the diagnostics array, which may be absent.
            ConvertTo(tdbCortex, tdbDevice.BusInterfaceList, trdpDevice.BusInterfaces,
                      trdpDevice.LBus2Config?.Diagnostics ?? new global::Milatix.LionFramework.Data.Trdp.Diagnostics[0]);

            // The TRDP com parameters fill the preset list; without them the whole list becomes
            // null.
            if (trdpDevice.ComParameters != null)
            {
                ConvertTo(tdbDevice.ComParameterList, trdpDevice.ComParameters);
            }
            else
            {
                tdbDevice.ComParameterList = null;
            }

            // Each data set yields one entry in the device's list and one SafeDataSet in the
            // Cortex.
            ConvertTo(tdbCortex, tdbDevice.DataSetList, trdpDevice.DataSets);

            if (trdpDevice.DeviceConfiguration != null)
            {
                ConvertTo(tdbDevice.DeviceConfiguration, trdpDevice.DeviceConfiguration);
            }
            else
            {
                tdbDevice.DeviceConfiguration = null;
            }

            // This call is made even when the source LBus2Config is null; that overload then
            // returns at once, leaving the device's LBus2Config and the Cortex diagnostics, safe
            // IO mappings and LBus2 devices as preset.
            ConvertTo(tdbCortex, tdbDevice.LBus2Config, trdpDevice.LBus2Config);

            return tdbDevice;
        }

        /// <summary>
        /// Only MemorySize is carried over; the caller has already replaced the target with null
        /// when the source is absent.
        /// </summary>
        private void ConvertTo(DeviceConfiguration tdbDeviceConfiguration, global::Milatix.LionFramework.Data.Trdp.DeviceConfiguration trdpDeviceConfiguration)
        {
            if (trdpDeviceConfiguration != null)
            {
                tdbDeviceConfiguration.MemorySize.Value = trdpDeviceConfiguration.MemorySize;
            }
        }

        /// <summary>
        /// The numeric type code comes from ConvertTargetDeviceTypeToInt, so only Master, Slave and
        /// Extended get non-zero codes; the major and minor versions are copied unchanged.
        /// </summary>
        private void ConvertTo(Cortex tdbCortex, TdbDevice tdbDevice, global::Milatix.LionFramework.Data.Trdp.TargetDeviceType trdpTargetDeviceType)
        {
            if (trdpTargetDeviceType != null)
            {
                var type = ConvertTargetDeviceTypeToInt(trdpTargetDeviceType.Type);

                tdbDevice.TargetDeviceType.Type = type;
                tdbDevice.TargetDeviceType.MajorVersion = trdpTargetDeviceType.MajorVersion;
                tdbDevice.TargetDeviceType.MinorVersion = trdpTargetDeviceType.MinorVersion;

                // The Cortex receives the same three values, so the Cortex and the device carry
                // the same target type.
                tdbCortex.TargetDeviceType.Type = type;
                tdbCortex.TargetDeviceType.MajorVersion = trdpTargetDeviceType.MajorVersion;
                tdbCortex.TargetDeviceType.MinorVersion = trdpTargetDeviceType.MinorVersion;
            }
        }

        /// <summary>
        /// Appends one BusInterface per source entry, in source order, to the device's list; a null
        /// array adds nothing. The diagnostics array is passed on to each telegram list and must
        /// not be null, which the caller ensures by substituting an empty array.
        /// </summary>
        private void ConvertTo(Cortex tdbCortex, List<BusInterface> tdbBusInterfaces,
                               global::Milatix.LionFramework.Data.Trdp.BusInterface[] trdpBusInterfaces,
                               global::Milatix.LionFramework.Data.Trdp.Diagnostics[] trdpDiagnosticDataSet)
        {
            if (trdpBusInterfaces == null)
            {
                return;
            }

            foreach (var trdpBusInterface in trdpBusInterfaces)
            {
                // The bus interface is identified by "E" followed by the character '0' + network
                // id, so network id 1 gives "E1" and 10 gives "E:".
                var tdbBusInterface = new BusInterface("E" + (char)('0' + trdpBusInterface.NetworkId));

                // Addresses are stored as a uint built from the parsed address bytes; see
                // ConvertIpAddressToUint for the byte order.
                if (trdpBusInterface.HostIP != null)
                {
                    tdbBusInterface.HostIp.Value = ConvertIpAddressToUint(trdpBusInterface.HostIP);
                }
                else
                {
                    tdbBusInterface.HostIp = null;
                }

                if (trdpBusInterface.LeaderIP != null)
                {
                    tdbBusInterface.LeaderIp.Value = ConvertIpAddressToUint(trdpBusInterface.LeaderIP);
                }
                else
                {
                    tdbBusInterface.LeaderIp = null;
                }

                tdbBusInterface.Name.Value = trdpBusInterface.Name;

                // The process, PD and MD communication parameters follow the same rule: copy into
                // the preset object when present, otherwise set the property to null.
                if (trdpBusInterface.TrdpProcess != null)
                {
                    ConvertTo(tdbBusInterface.TrdpProcess, trdpBusInterface.TrdpProcess);
                }
                else
                {
                    tdbBusInterface.TrdpProcess = null;
                }

                if (trdpBusInterface.PDComParameter != null)
                {
                    ConvertTo(tdbBusInterface.PdComParameter, trdpBusInterface.PDComParameter);
                }
                else
                {
                    tdbBusInterface.PdComParameter = null;
                }

                if (trdpBusInterface.MDComParameter != null)
                {
                    ConvertTo(tdbBusInterface.MdComParameter, trdpBusInterface.MDComParameter);
                }
                else
                {
                    tdbBusInterface.MdComParameter = null;
                }

                // Telegrams go into this bus interface's list. Any safety-enabled ones are also
                // added to the Cortex's shared SafeTelegrams list, so that list gathers the safe
                // telegrams of every bus interface in order.
                ConvertTo(tdbCortex, tdbBusInterface.Telegrams, trdpBusInterface.Telegrams, trdpDiagnosticDataSet);

                tdbBusInterfaces.Add(tdbBusInterface);
            }
        }

        /// <summary>
        /// Blocking is true only for TrdpProcessBlocking.Yes and TrafficShaping only for Switch.On;
        /// any other enum value gives false. Priority is narrowed to a byte, and CycleTime is
        /// copied unchanged.
        /// </summary>
        private void ConvertTo(TrdpProcess tdbTrdpProcess, global::Milatix.LionFramework.Data.Trdp.TrdpProcess trdpTrdpProcess)
        {
            if (trdpTrdpProcess == null) return;

            tdbTrdpProcess.Blocking = trdpTrdpProcess.Blocking == global::Milatix.LionFramework.Data.Trdp.TrdpProcessBlocking.Yes;
            tdbTrdpProcess.CycleTime = trdpTrdpProcess.CycleTime;
            tdbTrdpProcess.Priority = (byte)trdpTrdpProcess.Priority;
            tdbTrdpProcess.TrafficShaping = trdpTrdpProcess.TrafficShaping == global::Milatix.LionFramework.Data.Trdp.Switch.On;
        }

        /// <summary>
        /// Port is narrowed to ushort, and QualityOfService and TimeToLive to byte; TimeoutValue is
        /// copied unchanged.
        /// </summary>
        private void ConvertTo(PdComParameter tdbPdComParameter, global::Milatix.LionFramework.Data.Trdp.PDComParameter trdpPdComParameter)
        {
            // Callback is true only for SwitchTriState.On, and any other state gives false.
            // ValidityBehaviour is true only for Keep.
            tdbPdComParameter.Callback = trdpPdComParameter.Callback == global::Milatix.LionFramework.Data.Trdp.SwitchTriState.On;
            tdbPdComParameter.Marshall = trdpPdComParameter.Marshall == global::Milatix.LionFramework.Data.Trdp.Switch.On;
            tdbPdComParameter.Port = (ushort)trdpPdComParameter.Port;
            tdbPdComParameter.QualityOfService = (byte)trdpPdComParameter.QualityOfService;
            tdbPdComParameter.TimeoutValue = trdpPdComParameter.TimeoutValue;
            tdbPdComParameter.TimeToLive = (byte)trdpPdComParameter.TimeToLive;
            tdbPdComParameter.ValidityBehaviour = trdpPdComParameter.ValidityBehavior ==
                                                  global::Milatix.LionFramework.Data.Trdp.ValidityBehavior.Keep;
        }

        /// <summary>
        /// Callback and Marshall are true only for Switch.On. The ports are narrowed to ushort, and
        /// QualityOfService, TimeToLive and Retries to byte. NumberOfSessions and the three
        /// timeouts are copied as they are.
        /// </summary>
        private void ConvertTo(MdComParameter tdbMdComParameter, global::Milatix.LionFramework.Data.Trdp.MDComParameter trdpMdComParameter)
        {
            tdbMdComParameter.Callback = trdpMdComParameter.Callback == global::Milatix.LionFramework.Data.Trdp.Switch.On;
            tdbMdComParameter.ConfirmTimeout = trdpMdComParameter.ConfirmTimeout;
            tdbMdComParameter.ConnectTimeout = trdpMdComParameter.ConnectTimeout;
            tdbMdComParameter.Marshall = trdpMdComParameter.Marshall == global::Milatix.LionFramework.Data.Trdp.Switch.On;
            tdbMdComParameter.NumSessions = trdpMdComParameter.NumberOfSessions;
            // Any protocol other than UdpOnly becomes UdpTcp.
            tdbMdComParameter.Protocol = ConvertProtocol(trdpMdComParameter.Protocol);
            tdbMdComParameter.QualityOfService = (byte)trdpMdComParameter.QualityOfService;
            tdbMdComParameter.ReplyTimeout = trdpMdComParameter.ReplyTimeout;
            tdbMdComParameter.TcpPort = (ushort)trdpMdComParameter.TcpPort;
            tdbMdComParameter.TimeToLive = (byte)trdpMdComParameter.TimeToLive;
            tdbMdComParameter.UdpPort = (ushort)trdpMdComParameter.UdpPort;
            tdbMdComParameter.Retries = (byte)trdpMdComParameter.Retries;
        }

        /// <summary>
        /// Converts each telegram of one bus interface and appends it in source order. For each
        /// telegram, the diagnostics array is searched by data set id. A telegram is marked
        /// safety-enabled when at least one of its sources or destinations has SDT parameters; a
        /// SafeTelegram is then also built and added to the Cortex.
        /// </summary>
        private void ConvertTo(Cortex tdbCortex, IList<Telegram> tdbTelegrams,
                               global::Milatix.LionFramework.Data.Trdp.Telegram[] trdpTelegrams,
                               global::Milatix.LionFramework.Data.Trdp.Diagnostics[] trdpDiagnosticDataSet)
        {
            if (trdpTelegrams == null)
            {
                return;
            }

            foreach (var trdpTelegram in trdpTelegrams)
            {
                var tdbTelegram = new Telegram();

                tdbTelegram.ComId = trdpTelegram.ComId;
                tdbTelegram.ComParameterId = trdpTelegram.ComParameterId;
                tdbTelegram.DataSetId = trdpTelegram.DataSetId;
                tdbTelegram.Create = trdpTelegram.Create == global::Milatix.LionFramework.Data.Trdp.Switch.On;

                // DiagPortType is copied only when some diagnostics entry has this telegram's data
                // set id; otherwise Diagnostic keeps the Telegram's default. Example: with
                // diagnostics for data set ids 5 and 7, a telegram with DataSetId 7 gets its
                // DiagPortType copied, while DataSetId 8 leaves the default.
                if (trdpDiagnosticDataSet.FirstOrDefault(x => x.DatasetId == trdpTelegram.DataSetId) != null)
                {
                    tdbTelegram.Diagnostic = trdpTelegram.DiagPortType;
                }

                // The port direction: both PortType enums have the same members and values.
                tdbTelegram.Type = (PortType)trdpTelegram.Type;

                // MD and PD parameters are independent: a telegram may carry either, both or
                // neither, and each missing one is set to null.
                if (trdpTelegram.MDParameter != null)
                {
                    ConvertTo(tdbTelegram.MdParameter, trdpTelegram.MDParameter);
                }
                else
                {
                    tdbTelegram.MdParameter = null;
                }

                if (trdpTelegram.PDParameter != null)
                {
                    ConvertTo(tdbTelegram.PdParameter, trdpTelegram.PDParameter);
                }
                else
                {
                    tdbTelegram.PdParameter = null;
                }

                // Sources and destinations are copied into the plain telegram here; their SDT
                // parameters are used only for the safe telegram below.
                ConvertTo(tdbTelegram.Sources, trdpTelegram.Sources);

                ConvertTo(tdbTelegram.Destinations, trdpTelegram.Destinations);

                // Null arrays become empty, so the Any tests and the loops below see no entries
                // instead of a null array.
                var trdpSources = trdpTelegram.Sources ?? new global::Milatix.LionFramework.Data.Trdp.Source[0];
                var trdpDestinations = trdpTelegram.Destinations ?? new global::Milatix.LionFramework.Data.Trdp.Destination[0];
                // Example: two sources without SDT parameters and one destination with them give
                // true.
                tdbTelegram.IsSafetyEnabled = trdpSources.Any(s => s.SdtParameter != null) ||
                                              trdpDestinations.Any(s => s.SdtParameter != null);

                if (tdbTelegram.IsSafetyEnabled)
                {
                    // The safe telegram repeats ComId, DataSetId, Create, the diagnostic port and
                    // the port type of the plain telegram; ComParameterId is not carried over.
                    var tdbSafeTelegram = new SafeTelegram();

                    tdbSafeTelegram.ComId = trdpTelegram.ComId;
                    tdbSafeTelegram.DataSetId = trdpTelegram.DataSetId;
                    tdbSafeTelegram.Create = trdpTelegram.Create == global::Milatix.LionFramework.Data.Trdp.Switch.On;

                    if (trdpDiagnosticDataSet.FirstOrDefault(x => x.DatasetId == trdpTelegram.DataSetId) != null)
                    {
                        tdbSafeTelegram.Diagnostic = trdpTelegram.DiagPortType;
                    }

                    tdbSafeTelegram.Type = (PortType)trdpTelegram.Type;

                    // A telegram counts as process data when it has PD parameters; this flag
                    // decides whether CmThr and NRxSafe are copied into its SDT records.
                    tdbSafeTelegram.isPDTelegramm = trdpTelegram.PDParameter != null;

                    // One entry per source and destination, in their order; one without SDT
                    // parameters gets an all-zero entry.
                    foreach (var s in trdpSources)
                    {
                        tdbSafeTelegram.SourceSdtParameters.Add(ConvertToSafeSdtParameter<SourceSdtParameter>(tdbSafeTelegram.isPDTelegramm, s.SdtParameter));
                    }

                    foreach (var destination in trdpDestinations)
                    {
                        tdbSafeTelegram.DestinationSdtParameters.Add(ConvertToSafeSdtParameter<DestinationSdtParameter>(tdbSafeTelegram.isPDTelegramm, destination.SdtParameter));
                    }

                    // The safe telegram goes only into the Cortex; the plain telegram is still
                    // added to the bus interface below.
                    tdbCortex.SafeTelegrams.Add(tdbSafeTelegram);
                }

                tdbTelegrams.Add(tdbTelegram);
            }
        }

        /// <summary>
        /// Builds a source or destination SDT parameter record; null gives an all-zero record. The
        /// first five fields are copied for every telegram.
        /// </summary>
        private TResult ConvertToSafeSdtParameter<TResult>(bool isPdTelegram, global::Milatix.LionFramework.Data.Trdp.SdtParameter sdtParameter) where TResult : Milatix.LionFramework.Data.Tdb.SdtParameter, new()
        {
            var result = new TResult();
            if (sdtParameter == null)
            {
                return result;
            }

            result.Smi1 = sdtParameter.Smi1;
            result.Smi2 = sdtParameter.Smi2;
            result.Udv = sdtParameter.Udv;
            result.NGuard = sdtParameter.NGuard;
            result.Lmi = sdtParameter.Lmi;

            // For message telegrams (no PD parameters) NRxSafe and CmThr are always written as
            // 0, whatever the source holds.
            result.RxPeriod = sdtParameter.RxPeriod;
            result.TxPeriod = sdtParameter.TxPeriod;
            if (isPdTelegram)
            {
                result.CmThr = sdtParameter.CmThr;
                result.NRxSafe = sdtParameter.NRxsafe;
            }

            return result;
        }

        /// <summary>
        /// Callback and Marshall are true only for Switch.On, the protocol maps through
        /// ConvertProtocol, and the confirm and reply timeouts are copied unchanged.
        /// </summary>
        private void ConvertTo(MdParameter tdbMdParameter, global::Milatix.LionFramework.Data.Trdp.MDParameter trdpMdParameter)
        {
            tdbMdParameter.Callback = trdpMdParameter.Callback == global::Milatix.LionFramework.Data.Trdp.Switch.On;
            tdbMdParameter.ConfirmTimeout = trdpMdParameter.ConfirmTimeout;
            tdbMdParameter.Marshall = trdpMdParameter.Marshall == global::Milatix.LionFramework.Data.Trdp.Switch.On;
            tdbMdParameter.Protocol = ConvertProtocol(trdpMdParameter.Protocol);
            tdbMdParameter.ReplyTimeout = trdpMdParameter.ReplyTimeout;
        }

        /// <summary>
        /// Callback is true only for SwitchTriState.On, Marshall only for Switch.On and
        /// ValidityBehaviour only for Keep. Cycle, OffsetAddress, Redundant and Timeout are copied
        /// unchanged.
        /// </summary>
        private void ConvertTo(PdParameter tdbPdParameter, global::Milatix.LionFramework.Data.Trdp.PDParameter trdpPdParameter)
        {
            tdbPdParameter.Callback = trdpPdParameter.Callback == global::Milatix.LionFramework.Data.Trdp.SwitchTriState.On;
            tdbPdParameter.Cycle = trdpPdParameter.Cycle;
            tdbPdParameter.Marshall = trdpPdParameter.Marshall == global::Milatix.LionFramework.Data.Trdp.Switch.On;
            tdbPdParameter.OffsetAddress = trdpPdParameter.OffsetAddress;
            tdbPdParameter.Redundant = trdpPdParameter.Redundant;
            tdbPdParameter.Timeout = trdpPdParameter.Timeout;
            tdbPdParameter.ValidityBehaviour = trdpPdParameter.ValidityBehavior ==
                                               global::Milatix.LionFramework.Data.Trdp.ValidityBehavior.Keep;
        }

        /// <summary>
        /// Appends one Source per entry in source order, and a null array adds nothing. Both URIs
        /// are written into the wrappers the new Source already holds.
        /// </summary>
        private void ConvertTo(IList<Source> tdbSources, global::Milatix.LionFramework.Data.Trdp.Source[] trdpSources)
        {
            if (trdpSources == null)
            {
                return;
            }

            foreach (var trdpSource in trdpSources)
            {
                var tdbSource = new Source();

                tdbSource.Id = trdpSource.Id;
                tdbSource.Uri1.Value = trdpSource.Uri1;
                tdbSource.Uri2.Value = trdpSource.Uri2;

                tdbSources.Add(tdbSource);
            }
        }

        /// <summary>
        /// Works like the source conversion, but a destination has one URI, which goes into Uri1.
        /// </summary>
        private void ConvertTo(IList<Destination> tdbDestinations,
                               global::Milatix.LionFramework.Data.Trdp.Destination[] trdpDestinations)
        {
            if (trdpDestinations == null)
            {
                return;
            }

            foreach (var trdpDestination in trdpDestinations)
            {
                var tdbDestination = new Destination();

                tdbDestination.Id = trdpDestination.Id;
                tdbDestination.Uri1.Value = trdpDestination.Uri;

                tdbDestinations.Add(tdbDestination);
            }
        }

        /// <summary>
        /// Appends one ComParameter per entry to the preset list's collection, and a null array
        /// adds nothing. QualityOfService, Retries and TimeToLive are narrowed to byte.
        /// </summary>
        private void ConvertTo(ComParameterList comParameterList,
                               global::Milatix.LionFramework.Data.Trdp.ComParameter[] comParameters)
        {
            if (comParameters == null)
            {
                return;
            }

            foreach (var trdpComParameter in comParameters)
            {
                comParameterList.ComParameters.Add(new ComParameter()
                {
                    Id = trdpComParameter.Id,
                    QualityOfService = (byte)trdpComParameter.QualityOfService,
                    Retries = (byte)trdpComParameter.Retries,
                    TimeToLive = (byte)trdpComParameter.TimeToLive
                });
            }
        }

        /// <summary>
        /// For each data set, builds two element lists with identical content: one for the device's
        /// DataSet and one for the Cortex's SafeDataSet, both with the same id. A data set without
        /// elements is still added to both lists, just empty.
        /// </summary>
        private void ConvertTo(Cortex tdbCortex, List<DataSet> tdbDataSets, global::Milatix.LionFramework.Data.Trdp.DataSet[] trdpDataSets)
        {
            if (trdpDataSets == null)
            {
                return;
            }

            foreach (var trdpDataSet in trdpDataSets)
            {
                var tdbDataSet = new DataSet { Id = trdpDataSet.Id };
                var safeTdbDataSet = new SafeDataSet() { Id = trdpDataSet.Id };

                if (trdpDataSet.Elements != null)
                {
                    foreach (var trdpElement in trdpDataSet.Elements)
                    {
                        // ElementTypeHelper maps each element's type to the stored element type
                        // and to its relevant bit length; ArraySize is narrowed to ushort.
                        tdbDataSet.Elements.Add(new Element()
                        {
                            ArraySize = (ushort)trdpElement.ArraySize,
                            ElementType = ElementTypeHelper.ConvertDataSetElementType(trdpElement.Type),
                            RelevantBitLength = ElementTypeHelper.DetermineDataSetElementTypeBitLength(trdpElement.Type),
                        });
                        // A separate Element object is added to the safe data set, so changing an
                        // element in one list later does not affect the other.
                        safeTdbDataSet.Elements.Add(new Element()
                        {
                            ArraySize = (ushort)trdpElement.ArraySize,
                            ElementType = ElementTypeHelper.ConvertDataSetElementType(trdpElement.Type),
                            RelevantBitLength = ElementTypeHelper.DetermineDataSetElementTypeBitLength(trdpElement.Type),
                        });
                    }
                }

                tdbDataSets.Add(tdbDataSet);
                tdbCortex.SafeDataSets.Add(safeTdbDataSet);
            }
        }

        /// <summary>
        /// Fills the LBus2 part of the device and the matching parts of the Cortex. FileProtection
        /// and TdbVersion are read without null tests, so the source must carry both.
        /// </summary>
        private void ConvertTo(Cortex tdbCortex, LBus2Config tdbLBus2Config,
                               global::Milatix.LionFramework.Data.Trdp.LBus2Config trdpLBus2Config)
        {
            if (trdpLBus2Config == null)
            {
                return;
            }

            // A missing or empty diagnostics array sets both diagnostics lists to null instead of
            // leaving them empty. A non-empty array is copied into both the LBus2Config list and
            // the Cortex list.
            if (trdpLBus2Config.Diagnostics != null && trdpLBus2Config.Diagnostics.Any())
            {
                ConvertTo(tdbLBus2Config.DiagnosticsList, trdpLBus2Config.Diagnostics);
                ConvertTo(tdbCortex.DiagnosticsList, trdpLBus2Config.Diagnostics);
            }
            else
            {
                tdbLBus2Config.DiagnosticsList = null;
                tdbCortex.DiagnosticsList = null;
            }

            ConvertTo(tdbLBus2Config.FileProtection, trdpLBus2Config.FileProtection);

            ConvertTo(tdbLBus2Config.TdbVersion, trdpLBus2Config.TdbVersion);

            ConvertTo(tdbLBus2Config.IoMappings, trdpLBus2Config.IoMappings);

            ConvertTo(tdbLBus2Config.ModuleInformationColl, trdpLBus2Config.ModuleInformations);

            // Without source safe IO mappings, the Cortex's list object stays in place and only
            // its inner SafeIoMappings collection becomes null.
            if (trdpLBus2Config.SafeIoMappings != null)
            {
                ConvertTo(tdbCortex.SafeIoMappings, trdpLBus2Config.SafeIoMappings);
            }
            else
            {
                tdbCortex.SafeIoMappings.SafeIoMappings = null;
            }

            // LBus2 devices go only into the Cortex, not into the device's LBus2Config.
            ConvertTo(tdbCortex.LBus2Devices, trdpLBus2Config.LBus2Devices);
        }

        /// <summary>
        /// Adds one Diagnostics entry per source entry, keeping only the data set id. The array
        /// must not be null, which the caller checks.
        /// </summary>
        private void ConvertTo(DiagnosticsList tdbDiagnostics, global::Milatix.LionFramework.Data.Trdp.Diagnostics[] trdpDiagnostics)
        {
            foreach (var trdpDiagnostic in trdpDiagnostics)
            {
                var tdbDiagnostic = new Diagnostics();

                tdbDiagnostic.DataSetId = trdpDiagnostic.DatasetId;

                tdbDiagnostics.DiagnosticsColl.Add(tdbDiagnostic);
            }
        }

        /// <summary>
        /// Only the SIL0 checksum is copied.
        /// </summary>
        private void ConvertTo(FileProtection tdbFileProtection, global::Milatix.LionFramework.Data.Trdp.FileProtection trdpFileProtection)
        {
            tdbFileProtection.Sil0CheckSum = trdpFileProtection.Sil0Checksum;
        }

        /// <summary>
        /// Copies the version stamp field by field without conversion: year, month, day, hour,
        /// minute, major and minor version, and configuration name.
        /// </summary>
        private void ConvertTo(TdbVersion tdbTdbVersion, global::Milatix.LionFramework.Data.Trdp.TdbVersion trdpTdbVersion)
        {
            tdbTdbVersion.Year = trdpTdbVersion.Year;
            tdbTdbVersion.Month = trdpTdbVersion.Month;
            tdbTdbVersion.Day = trdpTdbVersion.Day;
            tdbTdbVersion.Hour = trdpTdbVersion.Hour;
            tdbTdbVersion.Minute = trdpTdbVersion.Minute;
            tdbTdbVersion.MajorVersion = trdpTdbVersion.MajorVersion;
            tdbTdbVersion.MinorVersion = trdpTdbVersion.MinorVersion;
            tdbTdbVersion.ConfigurationName = trdpTdbVersion.ConfigurationName;
        }

        /// <summary>
        /// Appends one IoMapping per source entry, and a null array adds nothing. A mapping without
        /// element mappings is still added, with an empty element list. Example: IoSlot 3 is stored
        /// as 2.
        /// </summary>
        private void ConvertTo(IoMappingList tdbIoMappings, global::Milatix.LionFramework.Data.Trdp.IoMapping[] trdpIoMappings)
        {
            if (trdpIoMappings == null)
            {
                return;
            }

            // loop through all trdp io mappings
            foreach (var trdpIoMapping in trdpIoMappings)
            {
                var tdbIoMapping = new IoMapping();

                // set com id
                tdbIoMapping.ComId = trdpIoMapping.ComID;

                if (trdpIoMapping.ElementMappings != null)
                {
                    // loop through every element mapping
                    foreach (var trdpElementMapping in trdpIoMapping.ElementMappings)
                    {
                        var tdbElementMapping = new ElementMapping();

                        tdbElementMapping.DataSetElementIdx = trdpElementMapping.DatasetElementIdx;
                        tdbElementMapping.IoOffset = trdpElementMapping.IoOffset;
                        // slots in device configurator start with slot 1 - so subtract 1 from the io slot
                        tdbElementMapping.IoSlot = (byte)(trdpElementMapping.IoSlot - 1);

                        tdbIoMapping.ElementMappings.Add(tdbElementMapping);
                    }
                }

                // add it to io mapping list
                tdbIoMappings.IoMappings.Add(tdbIoMapping);
            }
        }

        /// <summary>
        /// Works like the plain IO mapping conversion, but with SafeIoMapping and
        /// SafeElementMapping written into the Cortex's list; slots are shifted down by one in the
        /// same way.
        /// </summary>
        private void ConvertTo(SafeIoMappingList tdbSafeIoMappings,
                               global::Milatix.LionFramework.Data.Trdp.SafeIoMapping[] trdpSafeIoMappings)
        {
            if (trdpSafeIoMappings == null)
            {
                return;
            }

            // loop through all trdp io mappings
            foreach (var trdpSafeIoMapping in trdpSafeIoMappings)
            {
                var tdbSafeIoMapping = new SafeIoMapping();

                // set com id
                tdbSafeIoMapping.ComId = trdpSafeIoMapping.ComID;

                if (trdpSafeIoMapping.SafeElementMappings != null)
                {
                    // loop through every element mapping
                    foreach (var trdpSafeElementMapping in trdpSafeIoMapping.SafeElementMappings)
                    {
                        var tdbSafeElementMapping = new SafeElementMapping();

                        tdbSafeElementMapping.DataSetElementIdx = trdpSafeElementMapping.DatasetElementIdx;
                        tdbSafeElementMapping.IoOffset = trdpSafeElementMapping.IoOffset;
                        // slots in device configurator start with slot 1 - so subtract 1 from the io slot
                        tdbSafeElementMapping.IoSlot = (byte)(trdpSafeElementMapping.IoSlot - 1);

                        tdbSafeIoMapping.SafeElementMappings.Add(tdbSafeElementMapping);
                    }
                }

                // add it to io mapping list
                tdbSafeIoMappings.SafeIoMappings.Add(tdbSafeIoMapping);
            }
        }

        /// <summary>
        /// Writes one LBus2DeviceParameter per device into LBus2DeviceParameters, and the device
        /// ids, in the same order, into the Devices collection. A null array adds nothing.
        /// </summary>
        private void ConvertTo(LBus2DeviceList tdbLBus2Devices, global::Milatix.LionFramework.Data.Trdp.LBus2Device[] trdpLBus2Devices)
        {
            if (trdpLBus2Devices == null)
            {
                return;
            }

            // Ids are collected first and written by index after the loop. Devices is not appended
            // to, so it must already have room for every id, and entry i there matches parameter
            // entry i.
            var id = new List<ushort>(trdpLBus2Devices.Length);

            foreach (var trdpLBus2Device in trdpLBus2Devices)
            {
                var tdbLBus2DeviceParameter = new LBus2DeviceParameter();

                // Slot numbers are shifted down by one, as for IO mappings: Slot 1 is stored as 0.
                tdbLBus2DeviceParameter.Slot = (byte)(trdpLBus2Device.Slot - 1);

                if (trdpLBus2Device.Parameter != null)
                {
                    // The hex text is decoded with its first two characters skipped (see
                    // HexStringToByteArray).
                    var bytes = HexStringToByteArray(trdpLBus2Device.Parameter);

                    // At most 16 decoded bytes are written into the preset Parameter array. Bytes
                    // beyond 16 are dropped, and with fewer bytes the remaining entries keep their
                    // preset values.
                    for (int i = 0; i < bytes.Length && i < 16; i++)
                    {
                        tdbLBus2DeviceParameter.Parameter[i] = bytes[i];
                    }
                }
                else
                {
                    // Without parameter text, the record's Parameter array becomes null, but the
                    // device and its id are still added.
                    tdbLBus2DeviceParameter.Parameter = null;
                }
                
                tdbLBus2Devices.LBus2DeviceParameters.Add(tdbLBus2DeviceParameter);

                id.Add(trdpLBus2Device.DeviceID);
            }

            for (int i = 0; i < id.Count; i++)
            {
                tdbLBus2Devices.LBus2Devices.Devices[i] = id[i];
            }
        }

        /// <summary>
        /// Appends one ModuleInformation per entry, copying article number, Reserved1, module id
        /// and description unchanged; a null array adds nothing.
        /// </summary>
        private void ConvertTo(ModuleInformationList tdbModuleInfos,
                               global::Milatix.LionFramework.Data.Trdp.ModuleInformation[] trdpModuleInfos)
        {
            if (trdpModuleInfos == null)
            {
                return;
            }

            foreach (var trdpModuleInfo in trdpModuleInfos)
            {
                var tdbModuleInfo = new ModuleInformation();

                tdbModuleInfo.ArticleNumber = trdpModuleInfo.ArticleNumber;
                tdbModuleInfo.Reserved1 = trdpModuleInfo.Reserved1;
                tdbModuleInfo.ModuleId = trdpModuleInfo.ModuleId;
                tdbModuleInfo.Description = trdpModuleInfo.Description;

                tdbModuleInfos.ModuleInformationColl.Add(tdbModuleInfo);
            }
        }

        /// <summary>
        /// Only UdpOnly maps to UdpOnly; every other value, including any value outside the named
        /// members, becomes UdpTcp.
        /// </summary>
        private Protocols ConvertProtocol(global::Milatix.LionFramework.Data.Trdp.Protocol protocol)
        {
            if (protocol == global::Milatix.LionFramework.Data.Trdp.Protocol.UdpOnly)
            {
                return Protocols.UdpOnly;
            }
            else
            {
                return Protocols.UdpTcp;
            }
        }

        private uint ConvertIpAddressToUint(string ipAddress)
        {
            var byteAddress = IPAddress.Parse(ipAddress).GetAddressBytes();

            return BitConverter.ToUInt32(byteAddress, 0);
        }

        /// <summary>
        /// Decodes pairs of hex digits after the first two characters: x runs from 1 to Length/2 -
        /// 1 and reads the two characters at x*2. Example: 0x0A10 (length 6) gives x = 1 and 2,
        /// reading 0A and 10, so the bytes 10 and 16. An odd length ignores the last character, and
        /// a length of 2 gives an empty array.
        /// </summary>
        private byte[] HexStringToByteArray(String hex)
        {
            // A string shorter than two characters makes the count negative, which
            // Enumerable.Range rejects with ArgumentOutOfRangeException. A pair that is not hex
            // makes Convert.ToByte throw FormatException.
            return Enumerable.Range(1, hex.Length / 2 - 1).Select(x => System.Convert.ToByte(hex.Substring(x * 2, 2), 16)).ToArray();
        }

        /// <summary>
        /// Maps the target device to its numeric code: Master gives 1, Slave 2 and Extended 3.
        /// Every other value, SIL2 included, takes the default branch and gives 0.
        /// </summary>
        private uint ConvertTargetDeviceTypeToInt(global::Milatix.LionFramework.Data.Trdp.TargetDevice type)
        {
            uint result = 0x00;

            switch (type)
            {
                case global::Milatix.LionFramework.Data.Trdp.TargetDevice.Master:
                    result = 0x01;
                    break;
                case global::Milatix.LionFramework.Data.Trdp.TargetDevice.Slave:
                    result = 0x02;
                    break;
                case global::Milatix.LionFramework.Data.Trdp.TargetDevice.Extended:
                    result = 0x03;
                    break;
                default:
                    return result;
            }

            return result;
        }
    }
}
