/*
 * Contract for the parameters of a telegram element group. The MD_ members hold two timeouts, a
 * marshalling switch and a protocol. The PD_ members hold a timeout, a cycle, a marshalling switch
 * and a validity behaviour. Every member can be read and written.
 */
using System;


using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.Data.Tdb;



namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
    /// <summary>
    /// Beschreibt dieParameter einer TrdpElementGruppe (entspricht Attribute-Parameter eines TrdpKommunikationsElementes)
    /// </summary>
    public interface IParametersViewModel 
    {
        uint MD_ConfirmTimeout { get; set; }

        uint MD_ReplyTimeout { get; set; }

        Milatix.LionFramework.Data.Trdp.Switch MD_Marshall { get; set; }

        Milatix.LionFramework.Data.Trdp.Protocol MD_Protocol { get; set; }

        uint PD_Timeout { get; set; }

        uint PD_Cycle { get; set; }

        Milatix.LionFramework.Data.Trdp.Switch PD_Marshall { get; set; }

        Milatix.LionFramework.Data.Trdp.ValidityBehavior PD_ValidityBehaviour { get; set; }

    }
}
