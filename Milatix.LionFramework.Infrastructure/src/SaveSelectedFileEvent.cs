/*
 * Prism event whose self-typed payload carries only an optional Guid.
 */
using System;

namespace Milatix.LionFramework.Infrastructure
{
    public class SaveSelectedFileEvent : Microsoft.Practices.Prism.Events.CompositePresentationEvent<SaveSelectedFileEvent>
    {
        public Nullable<Guid> Guid { get; set; }
    }
}
