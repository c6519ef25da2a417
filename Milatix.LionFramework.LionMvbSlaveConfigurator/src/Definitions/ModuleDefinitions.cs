/*
 * Constants of this module: ModuleId is compared with the ModuleId of incoming file events,
 * FileFilter is the dialog filter of alternating description and pattern parts separated by "|".
 */
namespace Milatix.LionFramework.LionMvbSlaveConfigurator.Definitions
{
    public static class ModuleDefinitions
    {
        public static readonly int ModuleId = 1;
        public static readonly string ModuleGroupname = "MVB Slave Configurator";
        public static readonly string ModuleFilename = "NSDB";
        public static readonly string NewFileTag = "New NSDB";
        public static readonly string FileExtension = ".bin";
        public static readonly string FileFilter = "NSDB Files (*.bin)|*.bin|All Files (*.*)|*.*";

        /// <summary>ModuleCommandId of the PDF report command.</summary>
        public static readonly int CreateReportCommandId = 0;
    }
}
