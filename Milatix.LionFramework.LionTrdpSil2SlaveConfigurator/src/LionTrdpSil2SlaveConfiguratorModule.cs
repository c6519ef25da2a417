using System;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Modularity;

using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Content;
using Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Definitions;
using Milatix.LionFramework.DataProviders.Trdp;
using Milatix.LionFramework.DataProviders.Tdb;


namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator
{
	[Module(ModuleName = "LionTrdpSil2SlaveConfiguratorModule")]
	public class LionTrdpSil2SlaveConfiguratorModule : BaseModule, ILionTrdpSil2SlaveConfiguratorModule
		{
	  public LionTrdpSil2SlaveConfiguratorModule()
	  {
	  this.Name = "LionTrdpSil2SlaveConfigurator";
	  this.Category = "Main";
	  }

	  protected override void PreInitialize()
	  {
	  }

	  /// <summary>
	  /// Announces the module's menu entries to the shell: New and Open of TRDP SIL2 files and the
	  /// creation of the MULTIPROG files for the selected file.
	  /// </summary>
	  protected override void CreateViews()
	  {
				IEventAggregator eventAggregator = ServiceLocator.Instance.Resolve<IEventAggregator>();
				eventAggregator.GetEvent<RequestNewFileMenuEntry>().Publish(new RequestMenuEntryEventArgs
				{
					ModuleId = ModuleDefinitions.ModuleId,
					Header = "TRDP SIL2 Slave",
					Tooltip = "New TRDP SIL2 slave configuration"
				});
				eventAggregator.GetEvent<RequestOpenFileMenuEntry>().Publish(new RequestMenuEntryEventArgs
				{
					ModuleId = ModuleDefinitions.ModuleId,
					Header = "TRDP SIL2 Slave",
					Tooltip = "Open a TRDP SIL2 slave configuration",
					FileFilter = ModuleDefinitions.FileFilter
				});
				eventAggregator.GetEvent<RequestProcessForMultiProgMenuEntry>().Publish(new RequestMenuEntryEventArgs
				{
					ModuleId = ModuleDefinitions.ModuleId,
					Header = "TRDP SIL2 Slave MULTIPROG files",
					Tooltip = "Create the MULTIPROG type and node properties files of the selected TRDP SIL2 file"
				});
	  }

	  /// <summary>
	  /// Order matters. The file view handler resolves the event aggregator and region manager as
	  /// soon as it is constructed and subscribes to the file events from then on.
	  /// </summary>
	  protected override void RegisterViewsAndServices()
	  {
				// Register this instance as the module interface in the
				// service locator.
				// This is required as more than one template designer may
				// be loaded at the same time by the service locator and thus client code
				// can't just look for them by type, but rather use the module interface type.
				ServiceLocator.Instance.RegisterInstanceAsSingleton<ILionTrdpSil2SlaveConfiguratorModule>(this);

				// Register the file view handler instance as a singleton
				ServiceLocator.Instance.RegisterInstanceAsSingleton<ModuleFileViewHandler>(new ModuleFileViewHandler());

				// Register the 'TdbSil2FileView' view with 2 services:
				// - 'TdbSil2FileView' as the type
				// - 'TdbCcuFileView' as the service name
				ServiceLocator.Instance.RegisterType<Object, TdbSil2FileView>("TdbCcuFileView");

				// Register the TdbSil2FileViewModel view model as the concrete type
				ServiceLocator.Instance.RegisterType<ITdbSil2FileViewModel, TdbSil2FileViewModel>();

		// Register the TdbSil2NavigationViewModel view model as the concrete type
		ServiceLocator.Instance.RegisterType<ITdbSil2NavigationViewModel, TdbSil2NavigationViewModel>();

				// Register the Data Providers
				ServiceLocator.Instance.RegisterType<IDeviceDataProvider, DeviceDataProvider>();
				// Each Resolve of these interfaces yields a new instance unless the service
				// locator defaults otherwise; the file handlers rely on getting a fresh view model
				// per file.
				ServiceLocator.Instance.RegisterType<ITdbDataProvider, TdbDataProvider>();

		}
	}
}
