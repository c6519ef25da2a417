/*
 * Turns the shell's NewFileEvent and OpenFileEvent into open calculator tabs. Both handlers drop
 * events for other module ids, resolve a calculator view model and a toolbox view model, and
 * attach a toolbox view. They then register the views under the view model's Guid, with the
 * toolbox key prefixed by T, and add them to the Toolbox and File regions. A new file gets a
 * number from a shared counter and an empty Filename. An opened file passes its path to
 * CreateCalculator and gets views only if that call returns true.
 */
using System.Windows;
using Milatix.LionFramework.Infrastructure;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using System.IO;
using Milatix.LionFramework.Data.Model;
using System;
using Milatix.LionFramework.LionIoStationConfigurator;
using System.Diagnostics;

namespace Milatix.LionFramework.LionSafeCcuCalculator
{
    public class ModuleFileViewHandler
    {
        /// <summary>
        /// Static, so numbering continues across handler instances. It starts at 1, so the first
        /// three new files get 1, 2 and 3.
        /// </summary>
        static         int  NewFileCounter = 1;
        public         IEventAggregator EventAggregator { get; set; }
        public         IRegionManager   RegionManager   { get; set; }

        public ModuleFileViewHandler()
        {
            EventAggregator = ServiceLocator.Instance.Resolve<IEventAggregator>();
            RegionManager   = ServiceLocator.Instance.Resolve<IRegionManager>();
            // Both subscriptions receive every module's file events, so each handler filters by
            // module id first.
            EventAggregator.GetEvent<NewFileEvent>().Subscribe(OnNewFile);
            EventAggregator.GetEvent<OpenFileEvent>().Subscribe(OnOpenFile);
        }

        protected void OnNewFile(NewFileEvent eventInfo)
        {
            if (eventInfo.ModuleId != ModuleDefinitions.ModuleId)
            {
                return;
            }

            ISafeCcuCalculatorViewModel viewModel           = ServiceLocator.Instance.Resolve<ISafeCcuCalculatorViewModel>();        
            ISafeCcuCalculatorToolboxViewModel   toolboxModel   = ServiceLocator.Instance.Resolve<ISafeCcuCalculatorToolboxViewModel>();
            SafeCcuCalculatorToolboxView         toolboxView    = new SafeCcuCalculatorToolboxView(toolboxModel);
            viewModel.ToolboxView                               = toolboxView;
            viewModel.ToolboxViewModel                          = toolboxModel;

            // The T prefix keeps the toolbox key distinct from the view's key, which is the bare
            // Guid string.
            ServiceLocator.Instance.RegisterInstance<Object>(toolboxView, "T" + viewModel.Guid.ToString());
            RegionManager.AddToRegion("Toolbox", toolboxView);
            Trace.WriteLine("Created NavigationView T" + viewModel.Guid.ToString());

            // Post-increment: this calculator gets the current counter value, and the next one
            // gets that value plus one.
            viewModel.NewFileId = NewFileCounter++;
            Trace.WriteLine("New SafeCcuCalculator File Guid " + viewModel.Guid.ToString());
            // An empty Filename marks an unsaved calculator. The result of the following
            // CreateCalculator call is not used on this path.
            viewModel.Filename = String.Empty;
            viewModel.CreateCalculator();
            SafeCcuCalculatorView view = new SafeCcuCalculatorView(viewModel);
            IRegion regionForViewModel = RegionManager.Regions["File"];
            var singleActive = true;
            // The third argument of Prism's IRegion.Add requests a scoped region manager. The call
            // returns it, and the view model keeps it for its own sub-regions.
            viewModel.SubRegionManager = regionForViewModel.Add(view, null, singleActive);
            viewModel.IsSelected = true;
            ServiceLocator.Instance.RegisterInstance(view, viewModel.Guid.ToString()); // without type registration.
        }

        protected void OnOpenFile(OpenFileEvent eventInfo)
        {
            if (eventInfo.ModuleId != ModuleDefinitions.ModuleId)
            {
                return;
            }

            ISafeCcuCalculatorViewModel viewModel           = ServiceLocator.Instance.Resolve<ISafeCcuCalculatorViewModel>();
            ISafeCcuCalculatorToolboxViewModel toolboxModel = ServiceLocator.Instance.Resolve<ISafeCcuCalculatorToolboxViewModel>();
            SafeCcuCalculatorToolboxView        toolboxView = new SafeCcuCalculatorToolboxView(toolboxModel);
            viewModel.ToolboxView                     = toolboxView;
            viewModel.ToolboxViewModel                = toolboxModel;

            Trace.WriteLine("Opened IODB File Guid " + viewModel.Guid.ToString());
            // Set before CreateCalculator so that the call sees the path of the file to open.
            viewModel.Filename = eventInfo.Filename;
            // Toolbox registration, region placement and view creation happen only on success, so
            // a failed load adds nothing to the Toolbox or File regions.
            if (viewModel.CreateCalculator())
            {
                ServiceLocator.Instance.RegisterInstance<Object>(toolboxView, "T" + viewModel.Guid.ToString());
                RegionManager.AddToRegion("Toolbox", toolboxView);
                Trace.WriteLine("Created NavigationView T" + viewModel.Guid.ToString());

                SafeCcuCalculatorView view = new SafeCcuCalculatorView(viewModel);
                // Here the view model is selected and the view registered before the view enters
                // the File region, the reverse of the order in OnNewFile.
                viewModel.IsSelected = true;
                ServiceLocator.Instance.RegisterInstance(view, viewModel.Guid.ToString()); // without type registration.
                IRegion regionForViewModel = RegionManager.Regions["File"];
                var singleActive = true;
                viewModel.SubRegionManager = regionForViewModel.Add(view, null, singleActive);
            }
            else
            {
                // On failure the user sees the filename in an error box, and the locally resolved
                // objects are dropped.
                MessageBox.Show("Can't open IODB file " + eventInfo.Filename, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                viewModel = null;
                // Let's break the reference now
                GC.Collect();
            }
        }

    } // End Modulefilehandler
} // End namespace
