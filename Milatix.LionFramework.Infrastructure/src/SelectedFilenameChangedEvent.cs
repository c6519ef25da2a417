using System;

namespace Milatix.LionFramework.Infrastructure
{
    /// <summary>
    /// The payload is this class: the file now selected, its module, its save filter and suggested name.
    /// </summary>
    public class SelectedFilenameChangedEvent : Microsoft.Practices.Prism.Events.CompositePresentationEvent<SelectedFilenameChangedEvent>
    {
        public string Filename { get; set; }
        public bool IsDirty { get; set; }
        public Nullable<Guid> Guid { get; set; }
        public string SaveFileFilter { get; set; }
        public int ModuleID { get; set; }
        public string SuggestedName { get; set; }
    }
}
