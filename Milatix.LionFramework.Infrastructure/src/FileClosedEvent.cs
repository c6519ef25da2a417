/*
 * Prism event whose self-typed payload carries an optional Guid and an IsSelected flag.
 */
using System;

namespace Milatix.LionFramework.Infrastructure
{
    public class FileClosedEvent : Microsoft.Practices.Prism.Events.CompositePresentationEvent<FileClosedEvent>
    {

        public Nullable <Guid> Guid { get; set; }
        public bool IsSelected { get; set; }

    }
}
