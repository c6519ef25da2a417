using System;

namespace Milatix.LionFramework.Infrastructure
{
    /// <summary>
    /// The payload is this class. SaveBeforeClose null means the user has not been asked yet; true saves
    /// (under SaveAsFilename when set) and closes, false closes without saving.
    /// </summary>
    public class CloseSelectedFileEvent : Microsoft.Practices.Prism.Events.CompositePresentationEvent<CloseSelectedFileEvent>
    {
        public Nullable<Guid> Guid { get; set; }
        public Nullable<bool> SaveBeforeClose { get; set; }
        public string SaveAsFilename { get; set; }
    }
}
