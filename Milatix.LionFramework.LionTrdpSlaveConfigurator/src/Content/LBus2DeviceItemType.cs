/*
 * Classifies items of the dataset tree. Outputs take values 0 to 3 and inputs 4 to 7, and each is
 * unused, analogue, digital or diagnostic.
 */
namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
    /// <summary>
    /// Der Itemtype im Datensatzbaum
    /// </summary>
    public enum LBus2DeviceItemType
    {
        OutputUnused = 0,

        OutputAnalogue,

        OutputDigital,

        OutputDiag,

        InputUnused,

        InputAnalogue,

        InputDigital,

        InputDiag
    }
}
