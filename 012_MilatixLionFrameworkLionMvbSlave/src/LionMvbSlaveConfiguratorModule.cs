using System.Windows.Controls;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionMvbSlaveConfigurator.Content;
using Microsoft.Practices.Prism.Modularity;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator
{
    [Module(ModuleName = "LionMvbSlaveConfiguratorModule")]
    public class LionMvbSlaveConfiguratorModule : BaseModule, ILionMvbSlaveConfiguratorModule
    {
        public LionMvbSlaveConfiguratorModule()
        {
            this.Name = "LionMvbSlaveConfigurator";
            this.Category = "Main";
        }
        #region BaseModule implementation

        protected override void PreInitialize()
        {
        }

        protected override void CreateViews()
        {
        }

        /// <summary>
        /// The module itself and one file view handler are registered as singletons; the view and
        /// view models are registered as types.
        /// </summary>
        protected override void RegisterViewsAndServices()
        {
            ServiceLocator.Instance.RegisterInstanceAsSingleton<ILionMvbSlaveConfiguratorModule>(this);
            ServiceLocator.Instance.RegisterInstanceAsSingleton<ModuleFileViewHandler>(new ModuleFileViewHandler());
            // Registered under object with a name, so the view is looked up by the key
            // "NsdbFileView".
            ServiceLocator.Instance.RegisterType<object, NsdbFileView>("NsdbFileView");
            ServiceLocator.Instance.RegisterType<INsdbFileViewModel, NsdbFileViewModel>();
            ServiceLocator.Instance.RegisterType<INsdbNavigationViewModel, NsdbNavigationViewModel>();
        }
        #endregion
    }
}
