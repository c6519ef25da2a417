/*
 * Test-run bootstrapper: shell creation registers the two data provider interfaces with the
 * service locator, and modules come from a catalog pointed at the working directory rather than
 * from explicit registration.
 */
using Milatix.LionFramework.Infrastructure;
using Microsoft.Practices.Prism.Modularity;
using System.Windows;
using Milatix.LionFramework.Data.Provider.Interface;
using Milatix.LionFramework.Data.Provider.Impl;
using Milatix.LionFramework.Infrastructure;

namespace UnitTest.Milatix.LionFramework.Data.Trdp.Tests
{
    public class TestBootstrapper : NetcoBootstrapper
    {
        protected override DependencyObject CreateShell()
        {
            ServiceLocator.Instance.RegisterTypeAsSingleton<ILddDataProvider, LddDataProvider>();
            ServiceLocator.Instance.RegisterTypeAsSingleton<IIodbDataProvider, IodbDataProvider>();
            // No shell object is created; this override only makes the registrations above.
            return null;
        }

        protected override IModuleCatalog CreateModuleCatalog()
        {
            // The relative path ".\" resolves against the process's current working directory.
            return new CompositionModuleCatalog()
            {
                ModulePath = @".\",
            };
        }

        /// <summary>
        /// Left empty, so the module catalog gets no explicitly added modules and only its path is
        /// configured.
        /// </summary>
        protected override void ConfigureModuleCatalog()
        {
        }

        /// <summary>
        /// The logger is named after the declaring type, found through reflection rather than a
        /// hard-coded type name.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
