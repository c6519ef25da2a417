/*
 * Plugs the IO station configurator into a Prism-based shell. It names itself, announces its menu
 * entries through the event aggregator, and registers its views, view models and services with the
 * service locator. The module itself and one ModuleFileViewHandler are registered as singletons;
 * the handler subscribes to new-file and open-file events when it is constructed. When BaseModule
 * calls PreInitialize, CreateViews and RegisterViewsAndServices is decided by that base class.
 */
using System.Windows.Controls;
using Milatix.LionFramework.Infrastructure;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using System.ComponentModel;

namespace Milatix.LionFramework.LionIoStationConfigurator
{
	/// <summary>
	/// Prism identifies the module by this ModuleName, while Name and Category set in the
	/// constructor are separate values kept by BaseModule.
	/// </summary>
	[Module(ModuleName = "LionIoStationConfiguratorModule")]
    public class LionIoStationConfiguratorModule : BaseModule, ILionIoStationConfiguratorModule
	{
        public LionIoStationConfiguratorModule()
		{
            Name = "LionIoStationConfigurator";
            Category = "Main";
		}

		/// <summary>
		/// No work is done before views are created.
		/// </summary>
		protected override void PreInitialize()
        {
        }

        /// <summary>
        /// Announces the module's menu entries; the shell turns each into an entry that publishes
        /// NewFileEvent, OpenFileEvent or ModuleCommandEvent with this module's id.
        /// </summary>
        protected override void CreateViews()
        {
            IEventAggregator eventAggregator = ServiceLocator.Instance.Resolve<IEventAggregator>();

            eventAggregator.GetEvent<RequestNewFileMenuEntry>().Publish(new RequestMenuEntryEventArgs
            {
                ModuleId = ModuleDefinitions.ModuleId, Header = ModuleDefinitions.NewFileTag, Tooltip = "Create a new IO station configuration"
            });
            eventAggregator.GetEvent<RequestOpenFileMenuEntry>().Publish(new RequestMenuEntryEventArgs
            {
                ModuleId = ModuleDefinitions.ModuleId, Header = "Open " + ModuleDefinitions.ModuleFilename, Tooltip = "Open an IO station configuration",
                FileFilter = ModuleDefinitions.FileFilter
            });

            RequestModuleMenuEntry moduleMenuEntry = eventAggregator.GetEvent<RequestModuleMenuEntry>();
            // The same event is fetched once and published three times. Each entry carries a
            // distinct ModuleCommandId cast from IodbMenuEvents, so a command can be told apart
            // when it comes back, and SortId values 0, 1 and 2 go with the report, wizard and
            // delete-all entries.
            moduleMenuEntry.Publish(new RequestMenuEntryEventArgs
            {
                ModuleId = ModuleDefinitions.ModuleId, ModuleCommandId = (int)ModuleDefinitions.IodbMenuEvents.createReport, SortId = 0,
                Header = "IODB Report", Tooltip = "Create the report of the selected IO station"
            });
            moduleMenuEntry.Publish(new RequestMenuEntryEventArgs
            {
                ModuleId = ModuleDefinitions.ModuleId, ModuleCommandId = (int)ModuleDefinitions.IodbMenuEvents.Wizard, SortId = 1,
                Header = "IODB Wizard", Tooltip = "Build the selected IO station from its I/O requirements"
            });
            moduleMenuEntry.Publish(new RequestMenuEntryEventArgs
            {
                ModuleId = ModuleDefinitions.ModuleId, ModuleCommandId = (int)ModuleDefinitions.IodbMenuEvents.deleteAll, SortId = 2,
                Header = "Delete all devices", Tooltip = "Remove every device from the selected IO station"
            });
        }

        protected override void RegisterViewsAndServices()
		{
			// Registers this very instance, so anything resolving ILionIoStationConfiguratorModule
			// gets the module the shell loaded.
			ServiceLocator.Instance.RegisterInstanceAsSingleton<ILionIoStationConfiguratorModule>(this);

            //Instantiate the helper classes for handling "add/open new file" requests
            ServiceLocator.Instance.RegisterInstanceAsSingleton<ModuleFileViewHandler>(new ModuleFileViewHandler());
            
            //Register view and model classes 
            ServiceLocator.Instance.RegisterType<object, IoStationConfigFileView>("IoStationConfigFileView");
            // Views are registered under object with string keys, for lookup by name; the toolbox
            // view's key differs from its class name.
            ServiceLocator.Instance.RegisterType<object, IoStationConfiguratorToolboxView>("IoStationConfigToolboxView");

            // ModuleFileViewHandler resolves both of these view models again for every new or
            // opened file and pairs them, so these registrations must exist before any file event
            // arrives.
            ServiceLocator.Instance.RegisterType<IIoStationConfigFileViewModel, IoStationConfigFileViewModel>();
            ServiceLocator.Instance.RegisterType<IIoStationConfiguratorToolboxViewModel, IoStationConfiguratorToolboxViewModel>();
            
            ServiceLocator.Instance.RegisterType<IDeviceWizardViewModel, DeviceWizardViewModel>();
            ServiceLocator.Instance.RegisterType <IIodbPropertiesViewModel, IodbPropertiesViewModel>();
            // The parameterless QuotationRequestWindow constructor resolves this interface, so it
            // depends on this registration.
            ServiceLocator.Instance.RegisterType <IQuotationRequestViewModel, QuotationRequestViewModel>();

            //Register services
            ServiceLocator.Instance.RegisterTypeAsSingleton<ILddVersionCheck, LddVersionCheck>();
            
        }
	}
}
