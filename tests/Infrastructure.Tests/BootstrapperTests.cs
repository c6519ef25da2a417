/*
 * Runs a bootstrapper that finds modules in the test assembly's folder, and checks two things:
 * that a found module goes through its initialization steps in order and is listed under its
 * category, and that naming a module that cannot be found ends the run with a ModularityException
 * carrying that name. TestModule records each step it reaches in a static list, which the first
 * test clears before running and reads afterwards.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Milatix.LionFramework.Infrastructure.DataProviders;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Milatix.LionFramework.Infrastructure.Tests
{
    [Module(ModuleName = "TestModule")]
    public class TestModule : BaseModule
    {
        /// <summary>
        /// Static, so it outlives each bootstrapper run and keeps entries from earlier runs until
        /// it is cleared.
        /// </summary>
        public static readonly List<string> Steps = new List<string>();

        public TestModule()
        {
            // Name and Category are what the module data provider reports: the first test expects
            // "Test" among the names of category "Main".
            Name = "Test";
            Category = "Main";
        }

        protected override void PreInitialize()
        {
            Steps.Add("Pre");
        }

        protected override void RegisterViewsAndServices()
        {
            // The bootstrapper has registered the event aggregator and the region manager before modules initialize.
            bool registered = ServiceLocator.Instance.Resolve<IEventAggregator>() != null && ServiceLocator.Instance.Resolve<IRegionManager>() != null;
            // Recording a different word here, instead of throwing, lets the sequence check show
            // which step went wrong.
            Steps.Add(registered ? "Register" : "not registered");
        }

        protected override void CreateViews()
        {
            Steps.Add("Views");
        }
    }

    [TestClass]
    public class BootstrapperTests
    {
        private class TestBootstrapper : NetcoBootstrapper
        {
            public string RequiredModule;

            protected override DependencyObject CreateShell()
            {
                return null;
            }

            protected override IModuleCatalog CreateModuleCatalog()
            {
                // Modules are looked up in the directory the test assembly was loaded from, which
                // is where TestModule itself lives.
                return new CompositionModuleCatalog { ModulePath = Path.GetDirectoryName(typeof(TestModule).Assembly.Location) };
            }

            protected override void ConfigureModuleCatalog()
            {
                if (RequiredModule != null)
                {
                    // The name must match a ModuleName attribute; "TestModule" matches the
                    // attribute above, and any other name is missing.
                    ModuleCatalog.AddModule(new ModuleInfo(RequiredModule, null));
                }
            }
        }

        [TestMethod]
        public void RunFindsAndInitializesTheModulesOfTheFolder()
        {
            TestModule.Steps.Clear();
            new TestBootstrapper { RequiredModule = "TestModule" }.Run();

            // Run must reach PreInitialize, RegisterViewsAndServices and CreateViews in exactly
            // this order.
            CollectionAssert.AreEqual(new[] { "Pre", "Register", "Views" }, TestModule.Steps);
            Assert.IsTrue(ServiceLocator.Instance.Resolve<IModuleDataProvider>().GetModuleNames("Main").Contains("Test"));
        }

        [TestMethod]
        public void MissingModuleRaisesModularityExceptionWithItsName()
        {
            try
            {
                new TestBootstrapper { RequiredModule = "LionMissingModule" }.Run();
                Assert.Fail("no exception");
            }
            catch (ModularityException e)
            {
                // The exception names the module that could not be found.
                Assert.AreEqual("LionMissingModule", e.ModuleName);
            }
        }
    }
}
