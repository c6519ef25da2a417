/*
 * Declares per-telegram settings as settable view-model properties, grouped into source and
 * destination addressing, MD settings, PD settings and a safety block; the enum types come from
 * the imported TRDP data namespace.
 */
using Milatix.LionFramework.Data.Trdp;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Content
{
  public interface ITelegramParameterViewModel
  {
    uint SourceId { get; set; }
    string SourceName { get; set; }
    string SourceUri1 { get; set; }
    string SourceUri2 { get; set; }
    uint DestinationId { get; set; }
    string DestinationName { get; set; }
    string DestinationUri { get; set; }

    /// <summary>
    /// MD group: two uint timeouts, then switches and a protocol enum.
    /// </summary>
    uint MdConfirmTimeout { get; set; }
    uint MdReplyTimeout { get; set; }
    Switch MdMarshall { get; set; }
    Switch MdCallback { get; set; }
    Protocol MdProtocol { get; set; }

    /// <summary>
    /// PD group; PdCallback is a three-state switch, unlike the two-state MdCallback.
    /// </summary>
    uint PdTimeout { get; set; }
    uint PdCycle { get; set; }
    Switch PdMarshall { get; set; }
    SwitchTriState PdCallback { get; set; }
    ValidityBehavior PdValidityBehaviour { get; set; }
    uint PdRedundant { get; set; }
    uint Smi { get; set; }
    uint Smi2 { get; set; }

    //Safety
    ushort Udv { get; set; }
    /// <summary>
    /// These safety members have the same types as those in ISourceViewModel; only Nguard differs
    /// in casing from NGuard.
    /// </summary>
    ushort RxPeriod { get; set; }
    ushort TxPeriod { get; set; }
    byte NrxSafe { get; set; }
    ushort Nguard { get; set; }
    uint CmThr { get; set; }
  }
}
