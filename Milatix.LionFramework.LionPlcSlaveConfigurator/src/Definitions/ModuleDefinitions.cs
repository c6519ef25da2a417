/*
 * Fixed identity of the PLC slave configurator module: its ID, menu group name, new-file tab
 * title, file extension, and the filter for the open and save dialogs.
 */
namespace Milatix.LionFramework.LionPlcSlaveConfigurator.Definitions
{
    public static class ModuleDefinitions
    {
        public static readonly int ModuleId = 2;
        public static readonly string ModuleGroupname = "PLC Slave Configurator";
        public static readonly string NewFileTag = "New PLC NSDB";
        public static readonly string FileExtension = ".bin";
        public static readonly string FileFilter = "NSDB Files (*.bin)|*.bin|All Files (*.*)|*.*";
    }
}
