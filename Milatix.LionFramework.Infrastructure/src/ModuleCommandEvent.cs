using System;

namespace Milatix.LionFramework.Infrastructure
{
    /// <summary>
    /// The payload is this class: a module's menu command (ModuleCommandId) for the file Guid of module ModuleId.
    /// </summary>
    public class ModuleCommandEvent : Microsoft.Practices.Prism.Events.CompositePresentationEvent<ModuleCommandEvent>
    {
        public int ModuleId { get; set; }
        public Nullable<Guid> Guid { get; set; }
        public int ModuleCommandId { get; set; }
    }
}
