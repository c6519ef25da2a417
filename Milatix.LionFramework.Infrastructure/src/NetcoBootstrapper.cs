using System.Windows;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Milatix.LionFramework.Infrastructure.DataProviders;

namespace Milatix.LionFramework.Infrastructure
{
    /// <summary>
    /// Start of the application: registers the event aggregator, the region manager and the module data
    /// provider with ServiceLocator.Instance, creates the shell (which gets the region manager) and then
    /// initializes the catalog's modules. A required module that is missing or fails raises ModularityException.
    /// </summary>
    public abstract class NetcoBootstrapper : Bootstrapper
    {
        protected override void ConfigureContainer()
        {
            ServiceLocator.Instance.RegisterTypeAsSingleton<IEventAggregator, EventAggregator>();
            ServiceLocator.Instance.RegisterTypeAsSingleton<IRegionManager, RegionManager>();
            ServiceLocator.Instance.RegisterTypeAsSingleton<IModuleDataProvider, ModuleDataProvider>();
        }

        protected override IModuleCatalog CreateModuleCatalog()
        {
            return new CompositionModuleCatalog { ModulePath = System.AppDomain.CurrentDomain.BaseDirectory };
        }

        protected override void InitializeShell()
        {
            RegionManager.SetRegionManager(Shell, ServiceLocator.Instance.Resolve<IRegionManager>());
        }
    }

    /// <summary>
    /// The modules of the application: every [Module] class in the assemblies of ModulePath, plus the modules
    /// added as required (AddModule(new ModuleInfo(name, null))), which must be found there.
    /// </summary>
    public class CompositionModuleCatalog : DirectoryModuleCatalog
    {
    }
}
