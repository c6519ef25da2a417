namespace Milatix.LionFramework.Infrastructure
{
    /// <summary>
    /// What a module hands the shell for one menu entry (payload of the Request…MenuEntry events): the shell's
    /// entry publishes NewFileEvent / OpenFileEvent (after an open dialog with FileFilter) / ModuleCommandEvent /
    /// StartProcessForMultiProgEvent with ModuleId and ModuleCommandId.
    /// </summary>
    public class RequestMenuEntryEventArgs
    {
        public int ModuleId { get; set; }
        public int ModuleCommandId { get; set; }
        public string Header { get; set; }
        public string Tooltip { get; set; }
        public string FileFilter { get; set; }
        public int SortId { get; set; }
    }
}
