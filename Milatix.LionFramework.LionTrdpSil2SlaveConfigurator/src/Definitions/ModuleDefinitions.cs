/*
 * Holds the module's id and its file naming and dialog settings. File handlers compare an event's
 * ModuleId with ModuleId and ignore events meant for other modules.
 */
namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Definitions
{
    public class ModuleDefinitions
	{
	  public static readonly int ModuleId = 5;
	  public static readonly string ModuleGroupname = "TRDP Configurator";
	  public static readonly string ModuleFilename = "TRDP";
	  public static readonly string NewFileTag = "New TRDP";
	  public static readonly string FileExtension = ".xml";
	  public static readonly string FileFilter = "TRDP XML Files (*.xml)|*.xml|All Files (*.*)|*.*";
	}
}
