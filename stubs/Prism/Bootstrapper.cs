// Replacement of Prism 4.1's Bootstrapper (Microsoft.Practices.Prism), which is not served: only the members
// this program calls. Run creates and fills the module catalog, configures the container, creates the shell and
// then initializes the catalog's modules.
using System;
using System.Windows;
using Microsoft.Practices.Prism.Modularity;

namespace Microsoft.Practices.Prism
{
    public abstract class Bootstrapper
    {
        protected IModuleCatalog ModuleCatalog { get; set; }

        protected DependencyObject Shell { get; set; }

        public void Run()
        {
            ModuleCatalog = CreateModuleCatalog();
            ConfigureModuleCatalog();
            ConfigureContainer();
            Shell = CreateShell();
            if (Shell != null)
            {
                InitializeShell();
            }
            InitializeModules();
        }

        protected virtual IModuleCatalog CreateModuleCatalog()
        {
            return new ModuleCatalog();
        }

        protected virtual void ConfigureModuleCatalog()
        {
        }

        protected virtual void ConfigureContainer()
        {
        }

        protected abstract DependencyObject CreateShell();

        protected virtual void InitializeShell()
        {
        }

        /// <summary>Creates and initializes every module of the catalog; ModularityException names a module that is missing or fails.</summary>
        protected virtual void InitializeModules()
        {
            ModuleCatalog.Initialize();
            foreach (ModuleInfo moduleInfo in ModuleCatalog.Modules)
            {
                Type type = Modularity.ModuleCatalog.GetModuleClass(moduleInfo);
                try
                {
                    CreateModule(type).Initialize();
                }
                catch (Exception e)
                {
                    throw new ModularityException(moduleInfo.ModuleName, "The module " + moduleInfo.ModuleName + " failed to initialize: " + e.Message, e);
                }
            }
        }

        protected virtual IModule CreateModule(Type type)
        {
            return (IModule)Activator.CreateInstance(type);
        }
    }
}
