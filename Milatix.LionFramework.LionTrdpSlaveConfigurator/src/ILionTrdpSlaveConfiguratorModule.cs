namespace Milatix.LionFramework.LionTrdpSlaveConfigurator
{
    /// <summary>
    /// The TRDP slave module as registered for other modules.
    /// </summary>
    public interface ILionTrdpSlaveConfiguratorModule
    {
    }
}
