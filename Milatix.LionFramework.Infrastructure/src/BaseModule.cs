using Microsoft.Practices.Prism.Modularity;
using Milatix.LionFramework.Infrastructure.DataProviders;

namespace Milatix.LionFramework.Infrastructure
{
    /// <summary>
    /// Base of the application's modules. Initialize runs PreInitialize, RegisterViewsAndServices and CreateViews
    /// in that order, then registers the module's Name under its Category with the IModuleDataProvider.
    /// </summary>
    public abstract class BaseModule : IModule
    {
        public string Name { get; set; }

        public string Category { get; set; }

        public void Initialize()
        {
            PreInitialize();
            RegisterViewsAndServices();
            CreateViews();
            IModuleDataProvider moduleDataProvider = ServiceLocator.Instance.Resolve<IModuleDataProvider>();
            if (moduleDataProvider != null)
            {
                moduleDataProvider.RegisterModuleName(Name, Category);
            }
        }

        protected virtual void PreInitialize()
        {
        }

        protected virtual void RegisterViewsAndServices()
        {
        }

        protected virtual void CreateViews()
        {
        }
    }
}
