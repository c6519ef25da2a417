/*
 * Names eleven colour keys covering value kinds, datasets, errors, grid header colours and
 * modified-state markers.
 */
namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator
{
    public enum TrdpColorKey
    {
        Unused,
        ValueDigital,
        ValueAnalogue,
        ValueDiag,
        Dataset,
        CheckValue,
        Error,
        GridHeaderForeground,
        GridHeaderBackground,
        IsModified,
        IsNotModified
    }
}
