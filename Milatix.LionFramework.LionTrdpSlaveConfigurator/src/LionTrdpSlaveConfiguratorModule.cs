/*
 * A Prism module that publishes menu entries for new, open and report actions, then registers
 * itself, a ModuleFileViewHandler instance, the file and navigation view types and two data
 * providers in ServiceLocator. Building the handler subscribes it to NewFileEvent and
 * OpenFileEvent, and it reacts only when the event's ModuleId matches this module. For a matching
 * event it resolves a file view model and a navigation view model and links them to each other. It
 * adds the navigation view to the "Toolbox" region and the file view to the "File" region, and
 * registers both views keyed by the file's Guid. Opening then treats a Filename that reads back
 * null as a failure: it removes the views, publishes FileClosedEvent and reports the errors.
 */
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Milatix.LionFramework.Data.Trdp;
using System.Diagnostics;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.DataProviders.Trdp;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Definitions;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Container;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Content;
using Milatix.LionFramework.DataProviders.Tdb;
using Milatix.LionFramework.Data.Tdb;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator
{
    [Module(ModuleName = "LionTrdpSlaveConfiguratorModule")]
    public class LionTrdpSlaveConfiguratorModule 
        : BaseModule, ILionTrdpSlaveConfiguratorModule
    {

        /// <summary>
        /// Name and Category describe the module to the base class.
        /// </summary>
        public LionTrdpSlaveConfiguratorModule()
        {
            Name = "LionTrdpSlaveConfigurator";
            Category = "Main";
        }

        protected override void PreInitialize()
        {

        }


        protected override void CreateViews()
        {
            // The shell turns each announced entry into a menu item that publishes the file or
            // module event with this module's id.
            var events = ServiceLocator.Instance.Resolve<Microsoft.Practices.Prism.Events.IEventAggregator>();
            events.GetEvent<RequestNewFileMenuEntry>().Publish(new RequestMenuEntryEventArgs
            {
                ModuleId = ModuleDefinitions.ModuleId, Header = ModuleDefinitions.NewFileTag, Tooltip = "Create a new TRDP slave configuration", FileFilter = ModuleDefinitions.FileFilter, SortId = ModuleDefinitions.ModuleId
            });
            events.GetEvent<RequestOpenFileMenuEntry>().Publish(new RequestMenuEntryEventArgs
            {
                ModuleId = ModuleDefinitions.ModuleId, Header = "Open TRDP Slave", Tooltip = "Open a TRDP slave configuration", FileFilter = ModuleDefinitions.FileFilter, SortId = ModuleDefinitions.ModuleId
            });
            // ModuleCommandId 0 identifies the report command. Unlike the two file entries, it has
            // no FileFilter.
            events.GetEvent<RequestModuleMenuEntry>().Publish(new RequestMenuEntryEventArgs
            {
                ModuleId = ModuleDefinitions.ModuleId, ModuleCommandId = 0, Header = "TRDP Slave Report", Tooltip = "Show the PDF report of the selected TRDP slave file", SortId = ModuleDefinitions.ModuleId
            });
        }

        /// <summary>
        /// Constructing ModuleFileViewHandler resolves IEventAggregator and IRegionManager at once,
        /// so both must already be available in ServiceLocator when this runs.
        /// </summary>
        protected override void RegisterViewsAndServices()
        {
            // Register the LionTrdpSlaveConfiguratorModule for other modules 
            ServiceLocator.Instance.RegisterInstanceAsSingleton<ILionTrdpSlaveConfiguratorModule>(this);
            ServiceLocator.Instance.RegisterInstanceAsSingleton<ModuleFileViewHandler>(new ModuleFileViewHandler());

            // Registered as object under the name "TdbFileView", the form used to resolve a view
            // by name.
            ServiceLocator.Instance.RegisterType<object, TdbFileView>("TdbFileView");
            // These are type mappings, not instances, unlike the two singleton registrations
            // above.
            ServiceLocator.Instance.RegisterType<ITdbFileViewModel, TdbFileViewModel>();
            ServiceLocator.Instance.RegisterType<ITdbNavigationViewModel, TdbNavigationViewModel>();

            ServiceLocator.Instance.RegisterType<IDeviceDataProvider, DeviceDataProvider>();
            ServiceLocator.Instance.RegisterType<ITdbDataProvider, TdbDataProvider>();

        }
    }

    public class ModuleFileViewHandler
    {
        /// <summary>
        /// Static, so it is shared by every handler instance. It starts at 1, is advanced only by
        /// OnNewFile and is never reset, even when a file is closed.
        /// </summary>
        private static int NewFileCounter = 1;

        public Microsoft.Practices.Prism.Events.IEventAggregator EventAggregator { get; set; }
        public IRegionManager RegionManager { get; set; }

        public ModuleFileViewHandler()
        {
            EventAggregator = ServiceLocator.Instance.Resolve<Microsoft.Practices.Prism.Events.IEventAggregator>();
            RegionManager = ServiceLocator.Instance.Resolve<IRegionManager>();

            // Both subscriptions receive the events of every module, so each handler filters on
            // ModuleId first.
            EventAggregator.GetEvent<NewFileEvent>().Subscribe(OnNewFile);
            EventAggregator.GetEvent<OpenFileEvent>().Subscribe(OnOpenFile);
        }

        protected void OnNewFile(NewFileEvent eventInfo)
        {
            // Events meant for other modules are ignored.
            if (eventInfo.ModuleId != ModuleDefinitions.ModuleId)
                return;


            ITdbFileViewModel fileViewModel = ServiceLocator.Instance.Resolve<ITdbFileViewModel>();

            
            var navigationViewModel = ServiceLocator.Instance.Resolve<ITdbNavigationViewModel>();
            TdbNavigationView navigationView = new TdbNavigationView(navigationViewModel);

            // The "T" prefix keeps this key distinct from the file view registered under the bare
            // Guid further down.
            ServiceLocator.Instance.RegisterInstance<object>(navigationView, "T" + fileViewModel.Guid.ToString());

            // The two view models are linked both ways before either view enters a region.
            fileViewModel.NavigationView = navigationView;
            fileViewModel.NavigationViewModel = navigationViewModel;
            navigationViewModel.FileViewModel = fileViewModel;

            RegionManager.AddToRegion("Toolbox", navigationView);

            Trace.WriteLine("Created NavigationView T" + fileViewModel.Guid.ToString());

            // Post-increment: the first new file gets 1, the counter becomes 2, and the next new
            // file gets 2.
            fileViewModel.NewFileId = NewFileCounter++;
            var view = new TdbFileView(fileViewModel);
            fileViewModel.IsSelected = true;
            var rgn = RegionManager.Regions["File"];
            // The third argument asks the region for a scoped region manager, which the view model
            // keeps for its own sub-regions.
            fileViewModel.SubRegionManager = rgn.Add(view, null, true);
            ServiceLocator.Instance.RegisterInstance(view, fileViewModel.Guid.ToString());
            Trace.WriteLine("New TRDP File Guid " + fileViewModel.Guid.ToString());
            // If Filename reads back null, both views are taken out of their regions again. Unlike
            // the open path, no FileClosedEvent is published, and the ServiceLocator registrations
            // stay.
            fileViewModel.Filename = string.Empty;
            if (fileViewModel.Filename == null)
            {
                rgn.Remove(view);
                RegionManager.Regions["Toolbox"].Remove(navigationView);
            }
        }

        /// <summary>
        /// Same setup as OnNewFile, except that no NewFileId is assigned and Filename comes from
        /// the event.
        /// </summary>
        protected void OnOpenFile(OpenFileEvent eventInfo)
        {
            if (eventInfo.ModuleId != ModuleDefinitions.ModuleId)
                return;

            ITdbFileViewModel fileViewModel = ServiceLocator.Instance.Resolve<ITdbFileViewModel>();

            var navigationViewModel = ServiceLocator.Instance.Resolve<ITdbNavigationViewModel>();
            TdbNavigationView navigationView = new TdbNavigationView(navigationViewModel);

            fileViewModel.NavigationView = navigationView;
            fileViewModel.NavigationViewModel = navigationViewModel;
            navigationViewModel.FileViewModel = fileViewModel;

            ServiceLocator.Instance.RegisterInstance<object>(navigationView, "T" + fileViewModel.Guid.ToString());

            RegionManager.AddToRegion("Toolbox", navigationView);

            Trace.WriteLine("Created NavigationView T" + fileViewModel.Guid.ToString());

            var view = new TdbFileView(fileViewModel);
            fileViewModel.IsSelected = true;
            var rgn = RegionManager.Regions["File"];
            fileViewModel.SubRegionManager = rgn.Add(view, null, true);
            ServiceLocator.Instance.RegisterInstance(view, fileViewModel.Guid.ToString());
            Trace.WriteLine("Opened TRDP File Guid " + fileViewModel.Guid.ToString());
            // A null read-back after assignment is the only failure signal checked here.
            fileViewModel.Filename = eventInfo.Filename;
            if (fileViewModel.Filename == null)
            {
                // The close event carries the Guid with IsSelected false, and it is published only
                // after both views are removed from their regions.
                var e1 = EventAggregator.GetEvent<FileClosedEvent>();

                FileClosedEvent e2 = new FileClosedEvent();
                e2.Guid = fileViewModel.Guid; ;
                e2.IsSelected = false;

                rgn.Remove(view);
                RegionManager.Regions["Toolbox"].Remove(navigationView);

                e1.Publish(e2);
                // Each result with condition Error shows its own message box, and a non-null
                // OpenResults with no errors shows nothing. A null OpenResults falls back to one
                // generic message naming the file.
                if (fileViewModel.OpenResults != null)
                {
                    foreach (var result in fileViewModel.OpenResults.Results)
                    {
                        if (result.Condition == ResultCondition.Error)
                        {
                            System.Windows.MessageBox.Show(result.ResultDescription, "Error loading TRDP", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        }
                    }
                }
                else
                {
                    System.Windows.MessageBox.Show("Can't open TRDP file " + eventInfo.Filename, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }
                // A full garbage collection is forced after the failed view pair is torn down.
                System.GC.Collect();
            }
        }

    }
}
