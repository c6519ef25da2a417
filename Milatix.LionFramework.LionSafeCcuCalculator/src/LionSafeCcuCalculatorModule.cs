/*
 * Registers the Safe CCU calculator as a Prism module and wires it into the shell. CreateViews
 * publishes menu-entry requests for new-file, open-file and two module commands, each tagged with
 * the module id from ModuleDefinitions. RegisterViewsAndServices then puts the module, a file-view
 * handler, the view and view-model types and a version checker into the service locator.
 * Constructing the ModuleFileViewHandler there is what subscribes it to NewFileEvent and
 * OpenFileEvent.
 */
using Milatix.LionFramework.Infrastructure;
using Microsoft.Practices.Prism.Modularity;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.TextFormatting;

using Milatix.LionFramework.Data.Model;

// system resources
using System.Resources;
using System.Reflection;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Milatix.LionFramework.LionIoStationConfigurator;

namespace Milatix.LionFramework.LionSafeCcuCalculator
{
    /// <summary>
    /// ModuleName is the name under which Prism's module catalog identifies this module.
    /// </summary>
    [Microsoft.Practices.Prism.Modularity.Module(ModuleName = "LionSafeCcuCalculatorModule")]
    public class LionSafeCcuCalculatorModule : BaseModule, ILionSafeCcuCalculatorModule
    {
        public LionSafeCcuCalculatorModule() :
            base()
        {
            Name = "LionSafeCcuCalculator";
            Category = "Main";
        }

        /// <summary>
        /// Nothing needs preparing before views and services are set up, so the override is empty.
        /// </summary>
        protected override void PreInitialize()
        { }

        /// <summary>
        /// Announces the module's menu entries; the shell turns each into an entry that publishes
        /// NewFileEvent, OpenFileEvent or ModuleCommandEvent with this module's id.
        /// </summary>
        protected override void CreateViews()
        {
            IEventAggregator eventAggregator = ServiceLocator.Instance.Resolve<IEventAggregator>();

            // ModuleId ties each entry back to this module. OnNewFile and OnOpenFile ignore events
            // whose id differs.
            eventAggregator.GetEvent<RequestNewFileMenuEntry>().Publish(new RequestMenuEntryEventArgs
            {
                ModuleId = ModuleDefinitions.ModuleId, Header = ModuleDefinitions.NewFileTag, Tooltip = "Create a new Safe CCU calculator"
            });
            // FileFilter uses the description|pattern pairs of file dialogs, offering *.iodb first
            // and all files second.
            eventAggregator.GetEvent<RequestOpenFileMenuEntry>().Publish(new RequestMenuEntryEventArgs
            {
                ModuleId = ModuleDefinitions.ModuleId, Header = "Open " + ModuleDefinitions.ModuleFilename, Tooltip = "Open a Safe CCU calculator",
                FileFilter = ModuleDefinitions.FileFilter
            });

            // Fetched once and published twice. ModuleCommandId tells the report and delete-all
            // commands apart, and SortId 0 and 1 order them.
            RequestModuleMenuEntry moduleMenuEntry = eventAggregator.GetEvent<RequestModuleMenuEntry>();
            moduleMenuEntry.Publish(new RequestMenuEntryEventArgs
            {
                ModuleId = ModuleDefinitions.ModuleId, ModuleCommandId = (int)ModuleCommand.CreateReport, SortId = 0,
                Header = "Calculator Report", Tooltip = "Create the report of the selected calculator"
            });
            moduleMenuEntry.Publish(new RequestMenuEntryEventArgs
            {
                ModuleId = ModuleDefinitions.ModuleId, ModuleCommandId = (int)ModuleCommand.DeleteAll, SortId = 1,
                Header = "Delete all devices", Tooltip = "Remove every device from the selected calculator"
            });
        }

        protected override void RegisterViewsAndServices()
        {
            // The handler is created here, so its constructor's event subscriptions take effect
            // during registration.
            ServiceLocator.Instance.RegisterInstanceAsSingleton<ILionSafeCcuCalculatorModule>(this);
            ServiceLocator.Instance.RegisterInstanceAsSingleton<ModuleFileViewHandler>(new ModuleFileViewHandler());
            // Views are registered under Object with string names and resolved by name. View
            // models use plain RegisterType rather than the AsSingleton variants used for the
            // handler and version check.
            ServiceLocator.Instance.RegisterType<Object, SafeCcuCalculatorView>("SafeCcuCalculatorView");
            ServiceLocator.Instance.RegisterType<Object, SafeCcuCalculatorToolboxView>("SafeCcuCalculatorToolboxView");
            ServiceLocator.Instance.RegisterType<ISafeCcuCalculatorViewModel, SafeCcuCalculatorViewModel>();
            ServiceLocator.Instance.RegisterType<ISafeCcuCalculatorToolboxViewModel, SafeCcuCalculatorToolboxViewModel>();
            ServiceLocator.Instance.RegisterTypeAsSingleton<ILddVersionCheck, LddVersionCheck>();
        }
    }
}
