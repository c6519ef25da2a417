/*
 * Prism event whose self-typed payload carries an integer ModuleId and a Filename string.
 */
namespace Milatix.LionFramework.Infrastructure
{
    public class OpenFileEvent : Microsoft.Practices.Prism.Events.CompositePresentationEvent<OpenFileEvent>
    {

        public int ModuleId { get; set; }
        public string Filename { get; set; }

    }
}
