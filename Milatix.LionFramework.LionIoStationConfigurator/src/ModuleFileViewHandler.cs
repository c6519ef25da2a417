using Milatix.LionFramework.Infrastructure;

using System.Diagnostics;
using System.Windows;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;

using System;
using Milatix.LionFramework.LionIoStationConfigurator;

namespace Milatix.LionFramework.LionIoStationConfigurator
{
    /// <summary>
    /// Turns NewFileEvent and OpenFileEvent into a file view plus its own toolbox view, both
    /// registered under the file view model's Guid.
    /// </summary>
    public class ModuleFileViewHandler
    {
        public IEventAggregator EventAggregator{ get; set;}
        public IRegionManager RegionManager{ get; set;}

        /// <summary>
        /// The event aggregator and region manager must already be registered when this constructor
        /// runs, because it resolves them at once.
        /// </summary>
        public ModuleFileViewHandler()
        {
        
            EventAggregator = ServiceLocator.Instance.Resolve<IEventAggregator>();
            RegionManager = ServiceLocator.Instance.Resolve<IRegionManager>();
            
            //Subscribe to add "add/open new file" events
            //When a event is raised it will call the callback function be executed
            EventAggregator.GetEvent<NewFileEvent>().Subscribe(OnNewFile);
            EventAggregator.GetEvent<OpenFileEvent>().Subscribe(OnOpenFile);
        }

        /// <summary>
        /// Static and only ever increased, so every new untitled file in the process gets a
        /// distinct NewFileId, starting at 1.
        /// </summary>
        private static int NewFileCounter = 1;

        //Called when a NewFileEvent occurs
        protected void OnNewFile(NewFileEvent eventInfo)
        {
            // ignores handling if the module id does not fit
            // e.g. if a event is called by another module, which an other id
            if (eventInfo.ModuleId != ModuleDefinitions.ModuleId)
                return;

            var viewModel = ServiceLocator.Instance.Resolve<IIoStationConfigFileViewModel>();            

            var toolboxViewModel = ServiceLocator.Instance.Resolve<IIoStationConfiguratorToolboxViewModel>();
            var toolboxView = new IoStationConfiguratorToolboxView(toolboxViewModel);

            viewModel.ToolboxView = toolboxView;
            viewModel.ToolboxViewModel = toolboxViewModel;

            // The toolbox view is registered under "T" plus the Guid, so its key differs from the
            // file view's key, which is the bare Guid.
            ServiceLocator.Instance.RegisterInstance<object>(toolboxView, "T" + viewModel.Guid.ToString());
            
            RegionManager.AddToRegion("Toolbox", toolboxView);
            Trace.WriteLine("Created NavigationView T" + viewModel.Guid);

            viewModel.NewFileId = NewFileCounter++;

            Trace.WriteLine("New IODB File Guid " + viewModel.Guid );
            // An empty filename together with OpenFile marks this as a new, unsaved file.
            viewModel.Filename = string.Empty;
            viewModel.OpenFile ();

            var view = new IoStationConfigFileView (viewModel);
           
            var fileRegion  = RegionManager.Regions["File"];
            // Adding with true creates a scoped region manager, which is kept so the file view can
            // have regions of its own.
            viewModel.SubRegionManager = fileRegion.Add(view, null, true);
            viewModel.IsSelected = true;

            ServiceLocator.Instance.RegisterInstance<IoStationConfigFileView>(view, viewModel.Guid.ToString());
            
        }

        protected void OnOpenFile(OpenFileEvent eventInfo)
        {
            // ignores handling if the module id does not fit
            // e.g. if a event is called by another module, which an other id
            if (eventInfo.ModuleId != ModuleDefinitions.ModuleId)
                return;

            var viewModel = ServiceLocator.Instance.Resolve<IIoStationConfigFileViewModel>();
            var toolboxViewModel = ServiceLocator.Instance.Resolve<IIoStationConfiguratorToolboxViewModel>();
            var toolboxView = new IoStationConfiguratorToolboxView(toolboxViewModel);

            viewModel.ToolboxView = toolboxView;
            viewModel.ToolboxViewModel = toolboxViewModel;

            Trace.WriteLine("Opened IODB File Guid " + viewModel.Guid);
            viewModel.Filename = eventInfo.Filename;

            // Nothing is registered or added to a region until OpenFile succeeds, so a failed open
            // leaves no orphan toolbox view.
            if (viewModel.OpenFile() == true)
            {
                ServiceLocator.Instance.RegisterInstance<object>(toolboxView, "T" + viewModel.Guid.ToString());
                RegionManager.AddToRegion("Toolbox", toolboxView);
                Trace.WriteLine("Created NavigationView T" + viewModel.Guid);

                var view = new IoStationConfigFileView(viewModel);

                viewModel.IsSelected = true;
                ServiceLocator.Instance.RegisterInstance<IoStationConfigFileView>(view, viewModel.Guid.ToString());

                var fileRegion = RegionManager.Regions["File"] ;
                viewModel.SubRegionManager = fileRegion.Add(view, null, true);
                return;
            }

            // OpenFile may have announced the file to the shell before it failed (e.g. the timing of a
            // station headed by a logic controller), so the shell is told it is gone.
            EventAggregator.GetEvent<FileClosedEvent>().Publish(new FileClosedEvent { Guid = viewModel.Guid, IsSelected = false });
            MessageBox.Show("Can't open IODB file " + eventInfo.Filename,"Error",MessageBoxButton.OK,MessageBoxImage.Error);
            viewModel = null;
            GC.Collect();
        }
    }
}
