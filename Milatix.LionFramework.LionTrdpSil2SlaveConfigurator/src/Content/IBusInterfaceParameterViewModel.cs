/*
 * Declares the values a view model exposes for one bus interface's parameters: a name plus
 * settings grouped by the Process_, MD_Com_ and PD_Com_ prefixes.
 */
using Milatix.LionFramework.Data.Trdp;
namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Content
{
    /// <summary>
    /// Every member is both readable and writable. Ports, timeouts, counts, TTL and QOS are plain
    /// uint with no declared range.
    /// </summary>
    public interface IBusInterfaceParameterViewModel
    {
        string BusInterfaceName { get; set; }
        uint Process_CycleTime { get; set; }
        Switch Process_TrafficShaping { get; set; }
        uint MD_Com_ConfirmTimeout { get; set; }
        uint MD_Com_ReplyTimeout { get; set; }
        uint MD_Com_ConnectTimeout { get; set; }
        uint MD_Com_TTL { get; set; }
        uint MD_Com_QOS { get; set; }
        Protocol MD_Com_Protocol { get; set; }
        Switch MD_Com_Marshall { get; set; }
        uint MD_Com_UdpPort { get; set; }
        uint MD_Com_TcpPort { get; set; }
        uint MD_Com_NumSessions { get; set; }
        uint PD_Com_TimeoutValue { get; set; }
        uint PD_Com_TTL { get; set; }
        uint PD_Com_QOS { get; set; }
        Switch PD_Com_Marshall { get; set; }
        ValidityBehavior PD_Com_ValidityBehaviour { get; set; }
        uint PD_Com_Port { get; set; }
    }
}
