/*
 * Prism event whose self-typed payload carries an optional Guid and the target Filename string.
 */
using System;

namespace Milatix.LionFramework.Infrastructure
{
    public class SaveSelectedFileAsEvent : Microsoft.Practices.Prism.Events.CompositePresentationEvent<SaveSelectedFileAsEvent>
    {
        public Nullable<Guid> Guid { get; set; }
        public string Filename { get; set; }
    }
}
