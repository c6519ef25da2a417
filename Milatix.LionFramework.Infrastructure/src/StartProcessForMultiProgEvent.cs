/*
 * Prism event whose self-typed payload carries a ModuleId, an optional Guid and a ModuleCommandId,
 * all set by the publisher.
 */
using System;

namespace Milatix.LionFramework.Infrastructure
{
    public class StartProcessForMultiProgEvent : Microsoft.Practices.Prism.Events.CompositePresentationEvent<StartProcessForMultiProgEvent>
    {

        public int ModuleId { get; set; }

        public Nullable <Guid> Guid { get; set; }

        public int ModuleCommandId { get; set; }
    }
}
