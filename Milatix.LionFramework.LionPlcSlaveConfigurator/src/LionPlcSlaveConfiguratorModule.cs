/*
 * Plugs the PLC slave configurator into the Prism shell. The constructor sets the module's name
 * and category. RegisterViewsAndServices makes the module and a single ModuleFileViewHandler
 * available through the service locator and maps the view-model interfaces to their types.
 * CreateViews publishes three menu-entry requests on the event aggregator. Building the
 * ModuleFileViewHandler subscribes it to the shell's new-file and open-file events, so file
 * handling for this module starts with that registration.
 */
using System;
using Milatix.LionFramework.Infrastructure;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Modularity;
using Milatix.LionFramework.LionPlcSlaveConfigurator.Content;
using Milatix.LionFramework.LionPlcSlaveConfigurator.Definitions;
using Microsoft.Practices.Prism.Events;
using NsdbPlcFileView = Milatix.LionFramework.LionMvbSlaveConfigurator.Content.NsdbFileView;

namespace Milatix.LionFramework.LionPlcSlaveConfigurator
{
  [Module(ModuleName = "LionPlcSlaveConfiguratorModule")]
  public class LionPlcSlaveConfiguratorModule : BaseModule, ILionPlcSlaveConfiguratorModule
  {
    public LionPlcSlaveConfiguratorModule()
    {
      Name = "LionPlcSlaveConfigurator";
      Category = "Main";
    }

    protected override void PreInitialize()
    {

    }

    /// <summary>
    /// Announces the module's menu entries to the shell: New, Open and the report command for the
    /// selected file (command 0, as for the MVB slave).
    /// </summary>
    protected override void CreateViews()
    {
      var eventAggregator = ServiceLocator.Instance.Resolve<IEventAggregator>();
      // All three entries carry this module's id and SortId 20, and only the Open entry carries
      // the file filter.
      eventAggregator.GetEvent<RequestNewFileMenuEntry>().Publish(new RequestMenuEntryEventArgs
      {
        ModuleId = ModuleDefinitions.ModuleId, Header = ModuleDefinitions.NewFileTag, Tooltip = "Create a new PLC slave configuration (NSDB)", SortId = 20
      });
      eventAggregator.GetEvent<RequestOpenFileMenuEntry>().Publish(new RequestMenuEntryEventArgs
      {
        ModuleId = ModuleDefinitions.ModuleId, Header = "Open PLC NSDB...", Tooltip = "Open a PLC slave configuration (NSDB)", FileFilter = ModuleDefinitions.FileFilter, SortId = 20
      });
      eventAggregator.GetEvent<RequestModuleMenuEntry>().Publish(new RequestMenuEntryEventArgs
      {
        ModuleId = ModuleDefinitions.ModuleId, ModuleCommandId = 0, Header = "PLC NSDB Report", Tooltip = "Create the PDF report of the selected PLC NSDB file", SortId = 20
      });
    }

    protected override void RegisterViewsAndServices()
    {
      ServiceLocator.Instance.RegisterInstanceAsSingleton<ILionPlcSlaveConfiguratorModule>(this);

      // The handler subscribes to NewFileEvent and OpenFileEvent in its constructor, so creating
      // it here is enough for it to receive file requests.
      ServiceLocator.Instance.RegisterInstanceAsSingleton<ModuleFileViewHandler>(new ModuleFileViewHandler());

      // Named registration lets the view be resolved by the key "NsdbPlcFileView" (the MVB slave
      // module uses "NsdbFileView").
      ServiceLocator.Instance.RegisterType<Object, NsdbPlcFileView>("NsdbPlcFileView");
      // The handler resolves both of these interfaces once per new or opened file, so each file
      // gets its own pair of view models.
      ServiceLocator.Instance.RegisterType<INsdbPlcFileViewModel, NsdbPlcFileViewModel>();
      ServiceLocator.Instance.RegisterType<IPlcNavigationViewModel, PlcNavigationViewModel>();
    }
  }
}
