/*
 * Declares default parameters a view edits: MD_ confirm and reply timeouts, marshalling and
 * protocol, and PD_ timeout, cycle, marshalling and validity behaviour.
 */
using Milatix.LionFramework.Data.Trdp;
namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Content
{
    public interface IParametersViewModel
    {
        uint MD_ConfirmTimeout { get; set; }
        uint MD_ReplyTimeout { get; set; }
        Switch MD_Marshall { get; set; }
        Protocol MD_Protocol { get; set; }
        uint PD_Timeout { get; set; }
        uint PD_Cycle { get; set; }
        Switch PD_Marshall { get; set; }
        ValidityBehavior PD_ValidityBehaviour { get; set; }
    }
}
