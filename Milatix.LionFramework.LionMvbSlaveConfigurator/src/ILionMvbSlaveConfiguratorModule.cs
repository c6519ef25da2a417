namespace Milatix.LionFramework.LionMvbSlaveConfigurator
{
    /// <summary>
    /// Marker of the MVB slave configurator module, under which the module registers itself.
    /// </summary>
    public interface ILionMvbSlaveConfiguratorModule
    {
    }
}
