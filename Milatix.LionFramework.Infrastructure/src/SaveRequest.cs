/*
 * Prism event whose self-typed payload describes a save: an optional Guid, an IsNewFile flag, the
 * filename, a save-as filter string and a suggested name.
 */
using System;

namespace Milatix.LionFramework.Infrastructure
{
    public class SaveRequest : Microsoft.Practices.Prism.Events.CompositePresentationEvent<SaveRequest>
    {

        public Nullable <Guid> Guid { get; set; }
        public bool IsNewFile { get; set; }
        public string Filename { get; set; }
        public string SaveAsFilter { get; set; }
        public string SuggestedName { get; set; }
    }
}
