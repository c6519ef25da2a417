namespace Milatix.LionFramework.Infrastructure
{
    /// <summary>
    /// The payload is this class. It has no Guid: the answer (SaveSelectedFileAsEvent) is for the selected file.
    /// </summary>
    public class SaveSelectedFileAsRequestEvent : Microsoft.Practices.Prism.Events.CompositePresentationEvent<SaveSelectedFileAsRequestEvent>
    {
        public string SaveAsFilter { get; set; }
        public string SuggestedName { get; set; }
    }
}
