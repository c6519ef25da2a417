/*
 * Lists the icons that menu and navigation entries can show; members are numbered from zero in the
 * order they are declared.
 */
namespace Milatix.LionFramework.Infrastructure
{
    /// <summary>
    /// The icons of menu and navigation entries.
    /// </summary>
    public enum ImageDefinitions
    {
        /// <summary>
        /// Zero, so it is the enum's default value.
        /// </summary>
        None,
        SDTLayerActive,
        SDTLayerInActive,
        ed_Diagnostic,
        ed_Edit,
        ed_Sil2,
        trafficlight_green,
        closedgreenbright_01,
        NavigationPaneEntry_SourceDataType,
        NavigationPaneEntry_Standard,
        SafeIoMapping,
        Logger,
        CheckBoxOff,
        Datasets,
    }
}
