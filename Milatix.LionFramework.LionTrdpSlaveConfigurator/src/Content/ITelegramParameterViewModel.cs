
/*
 * Flattens one telegram's settings into a single editable contract: source fields, destination
 * fields, Md and Pd parameter groups, PdRedundant and the numeric fields also found on sources and
 * destinations. In TdbNavigationViewModel.AddTelegramEntry, the concrete view model receives only
 * the first source, the first destination and either the MD or the PD parameter container, never
 * both.
 */
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.Data.Tdb;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Container;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
    /// <summary>
    /// Beschreibt den Parameter zur Datentelegrammauswahl.
    /// </summary>
    public interface ITelegramParameterViewModel 
    {


        uint SourceId { get; set; }

        string SourceName { get; set; }

        /// <summary>
        /// There are two source URIs but only one destination URI, matching the shapes of
        /// ISourceViewModel and IDestinationViewModel.
        /// </summary>
        string SourceUri1 { get; set; }

        string SourceUri2 { get; set; }

        uint DestinationId { get; set; }

        string DestinationName { get; set; }

        string DestinationUri { get; set; }

        uint MdConfirmTimeout { get; set; }

        uint MdReplyTimeout { get; set; }

        Milatix.LionFramework.Data.Trdp.Switch MdMarshall { get; set; }

        Milatix.LionFramework.Data.Trdp.Protocol MdProtocol { get; set; }

        uint PdTimeout { get; set; }

        uint PdCycle {get; set;}

        Milatix.LionFramework.Data.Trdp.Switch PdMarshall { get; set; }

        Milatix.LionFramework.Data.Trdp.ValidityBehavior PdValidityBehaviour { get; set; }

        uint PdRedundant { get; set; }

        uint Smi { get; set; }

        uint Smi2 { get; set; }

        ushort Udv { get; set; }

        ushort RxPeriod { get; set; }

        ushort TxPeriod { get; set; }

        byte NrxSafe { get; set; }

        ushort Nguard { get; set; }

        uint CmThr { get; set; }

    }
}
