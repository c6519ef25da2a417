/*
 * Prism event whose self-typed payload carries only an integer ModuleId.
 */
namespace Milatix.LionFramework.Infrastructure
{
    public class NewFileEvent : Microsoft.Practices.Prism.Events.CompositePresentationEvent<NewFileEvent>
    {

        public int ModuleId { get; set; }

    }
}
