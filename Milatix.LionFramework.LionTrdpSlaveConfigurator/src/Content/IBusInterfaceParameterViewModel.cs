/*
 * Contract for the editable parameters of one bus interface: its name, the process cycle time and
 * traffic-shaping switch, then a group of settings prefixed MD_Com_ and a group prefixed PD_Com_.
 * Switch, Protocol and ValidityBehavior are fully qualified types from the Data.Trdp namespace.
 */
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Container;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
    /// <summary>
    /// Parameter einer Busschnittstelle
    /// </summary>
    public interface IBusInterfaceParameterViewModel 
    {
        string BusInterfaceName { get; set; }

        uint Process_CycleTime { get; set; }

        Milatix.LionFramework.Data.Trdp.Switch Process_TrafficShaping { get; set; }

        uint MD_Com_ConfirmTimeout { get; set; }

        uint MD_Com_ReplyTimeout { get; set; }

        uint MD_Com_ConnectTimeout { get; set; }

        uint MD_Com_TTL { get; set; }

        uint MD_Com_QOS { get; set; }

        Milatix.LionFramework.Data.Trdp.Protocol MD_Com_Protocol { get; set; }

        Milatix.LionFramework.Data.Trdp.Switch MD_Com_Marshall { get; set; }

        /// <summary>
        /// Both ports are typed uint, so the contract itself does not limit values to the 16-bit
        /// port range; any limit must come from the implementer.
        /// </summary>
        uint MD_Com_UdpPort { get; set; }

        uint MD_Com_TcpPort { get; set; }

        uint MD_Com_NumSessions { get; set; }

        uint PD_Com_TimeoutValue { get; set; }

        uint PD_Com_TTL { get; set; }

        uint PD_Com_QOS { get; set; }

        Milatix.LionFramework.Data.Trdp.Switch PD_Com_Marshall { get; set; }

        Milatix.LionFramework.Data.Trdp.ValidityBehavior PD_Com_ValidityBehaviour { get; set; }

        uint PD_Com_Port { get; set; }
        

    }
}
