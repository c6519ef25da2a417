/*
 * A Prism event whose payload type is the event class itself.
 */
using Microsoft.Practices.Prism.Events;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator
{
    public class ExportTdbEvent : CompositePresentationEvent<ExportTdbEvent>
    {
    }
}
