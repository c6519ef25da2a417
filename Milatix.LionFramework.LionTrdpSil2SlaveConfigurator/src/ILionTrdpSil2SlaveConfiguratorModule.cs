namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator
{
    /// <summary>
    /// Module interface under which the module registers itself in the service locator, so client
    /// code can find this module among several loaded ones.
    /// </summary>
    public interface ILionTrdpSil2SlaveConfiguratorModule
    {
    }
}
