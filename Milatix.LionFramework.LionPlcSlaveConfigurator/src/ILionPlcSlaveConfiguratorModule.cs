namespace Milatix.LionFramework.LionPlcSlaveConfigurator
{
    /// <summary>
    /// Marker of the PLC slave configurator module, under which the module registers itself.
    /// </summary>
    public interface ILionPlcSlaveConfiguratorModule
    {
    }
}
