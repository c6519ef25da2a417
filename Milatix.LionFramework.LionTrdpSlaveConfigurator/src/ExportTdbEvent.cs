/*
 * A Prism composite event whose payload type is the event class itself.
 */
using Milatix.LionFramework.Data.Tdb;
using Milatix.LionFramework.Infrastructure;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator
{
    public class ExportTdbEvent : Microsoft.Practices.Prism.Events.CompositePresentationEvent<ExportTdbEvent>
    {
    }
}
