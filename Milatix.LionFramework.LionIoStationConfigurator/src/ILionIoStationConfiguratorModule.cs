namespace Milatix.LionFramework.LionIoStationConfigurator
{
    /// <summary>
    /// Marks the IO station configurator module; the module registers itself under it.
    /// </summary>
    public interface ILionIoStationConfiguratorModule
    {
    }
}
