/*
 * Fixed identity and file-dialog settings of the module: its id, its names, and the filters for
 * the XML files it edits and the TDB files it writes.
 */
namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Definitions
{
    public class ModuleDefinitions
    {
        public static readonly int ModuleId = 4;
        public static readonly string ModuleGroupname = "TRDP Slave Configurator";
        public static readonly string ModuleFilename = "TRDP Slave";
        public static readonly string NewFileTag = "New TRDP Slave";
        public static readonly string FileExtension = ".xml";
        /// <summary>
        /// Each filter is a list of label|pattern pairs, as file dialog filters expect.
        /// </summary>
        public static readonly string FileFilter = "TRDP XML Files (*.xml)|*.xml|All Files (*.*)|*.*";
        public static readonly string TdbFileFilter = "TDB Files (*.tdb)|*.tdb|All Files (*.*)|*.*";
    }
}
