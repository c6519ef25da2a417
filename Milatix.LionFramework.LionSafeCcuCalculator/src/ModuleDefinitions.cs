/*
 * Holds constants shared by the module: its id 3, which filters shell events, plus menu labels,
 * the .iodb extension and the open-dialog filter.
 */
namespace Milatix.LionFramework.LionSafeCcuCalculator
{
    public static class ModuleDefinitions
    {
        public static readonly int ModuleId = 3;
        public static readonly string ModuleGroupname = "Safe CCU Calculator";
        public static readonly string ModuleFilename = "Calculator";
        public static readonly string NewFileTag = "New Calculator";
        public static readonly string FileExtension = ".iodb";
        public static readonly string FileFilter = "IODB Files (*.iodb)|*.iodb|All Files (*.*)|*.*";

    }
}
