/*
 * A Prism module that brings the MVB slave configurator, which edits NSDB files, into the shell.
 * It names and categorises itself, announces three menu entries through the event aggregator (new
 * file, open file, report command) and registers its views, view models and file handler with the
 * service locator. The menu entries carry ModuleDefinitions.ModuleId, which ties a later menu
 * action back to this module.
 */
using System.Windows.Controls;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionMvbSlaveConfigurator.Content;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Modularity;
using Milatix.LionFramework.LionMvbSlaveConfigurator.Definitions;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator
{
    /// <summary>
    /// The module name given in the attribute is the identifier Prism's module catalog uses for
    /// this module. It differs from the display Name set in the constructor.
    /// </summary>
    [Module(ModuleName = "LionMvbSlaveConfiguratorModule")]
    public class LionMvbSlaveConfiguratorModule : BaseModule, ILionMvbSlaveConfiguratorModule
    {
        public LionMvbSlaveConfiguratorModule()
        {
            // Name and Category are inherited from BaseModule and are set before any of the
            // overridden setup steps run.
            this.Name = "LionMvbSlaveConfigurator";
            this.Category = "Main";
        }
        #region BaseModule implementation

        /// <summary>
        /// There is no work to do before initialisation, so this override is left empty.
        /// </summary>
        protected override void PreInitialize()
        {
        }

        /// <summary>
        /// Announces the module's menu entries to the shell: New NSDB, Open NSDB and the report
        /// command for the selected file.
        /// </summary>
        protected override void CreateViews()
        {
            var eventAggregator = ServiceLocator.Instance.Resolve<IEventAggregator>();
            eventAggregator.GetEvent<RequestNewFileMenuEntry>().Publish(new RequestMenuEntryEventArgs
            {
                ModuleId = ModuleDefinitions.ModuleId, Header = ModuleDefinitions.NewFileTag, Tooltip = "Create a new MVB slave configuration (NSDB)", SortId = 10
            });
            eventAggregator.GetEvent<RequestOpenFileMenuEntry>().Publish(new RequestMenuEntryEventArgs
            {
                ModuleId = ModuleDefinitions.ModuleId, Header = "Open NSDB...", Tooltip = "Open an MVB slave configuration (NSDB)", FileFilter = ModuleDefinitions.FileFilter, SortId = 10
            });
            // This entry also carries CreateReportCommandId, so choosing it sends back a command
            // id rather than opening a file dialog. The open entry instead carries FileFilter for
            // its dialog.
            eventAggregator.GetEvent<RequestModuleMenuEntry>().Publish(new RequestMenuEntryEventArgs
            {
                ModuleId = ModuleDefinitions.ModuleId, ModuleCommandId = ModuleDefinitions.CreateReportCommandId, Header = "NSDB Report", Tooltip = "Create the PDF report of the selected NSDB file", SortId = 10
            });
        }

        protected override void RegisterViewsAndServices()
        {
            // The module registers itself as the singleton for its own interface, so resolving
            // ILionMvbSlaveConfiguratorModule returns this instance.
            ServiceLocator.Instance.RegisterInstanceAsSingleton<ILionMvbSlaveConfiguratorModule>(this);
            ServiceLocator.Instance.RegisterInstanceAsSingleton<ModuleFileViewHandler>(new ModuleFileViewHandler());
            // The view is registered against object under the name "NsdbFileView", so a lookup by
            // that string returns a new NsdbFileView. Both view models are registered as types,
            // not as instances.
            ServiceLocator.Instance.RegisterType<object, NsdbFileView>("NsdbFileView");
            ServiceLocator.Instance.RegisterType<INsdbFileViewModel, NsdbFileViewModel>();
            ServiceLocator.Instance.RegisterType<INsdbNavigationViewModel, NsdbNavigationViewModel>();
        }
        #endregion
    }
}
