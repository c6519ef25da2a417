/*
 * Listens for new-file and open-file events and acts only on those whose ModuleId matches this
 * module. For each event, CreateFileTab resolves a fresh file view model and navigation view
 * model, links them in both directions, builds both views and adds them to the "Toolbox" and
 * "File" regions. A new file then gets a running number and an empty filename. An opened file gets
 * its filename, and the view model's Filename reading null afterwards is treated as a failed load:
 * the tab is removed again and the errors are shown.
 */
using System;
using System.Diagnostics;
using System.Windows;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionMvbSlaveConfigurator.Content;
using Milatix.LionFramework.LionMvbSlaveConfigurator.Definitions;
using Milatix.LionFramework.LionMvbSlaveConfigurator.Results;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator
{
    /// <summary>
    /// Opens a file tab (file view in region "File", navigation view in "Toolbox") for each
    /// NewFileEvent/OpenFileEvent of this module.
    /// </summary>
    public class ModuleFileViewHandler
    {
        public IEventAggregator EventAggregator { get; set; }
        public IRegionManager RegionManager { get; set; }

        /// <summary>Numbers of new files keep rising for the whole process: 1, 2, 3.</summary>
        private static int NewFileCounter = 1;

        public ModuleFileViewHandler()
        {
            EventAggregator = ServiceLocator.Instance.Resolve<IEventAggregator>();
            RegionManager = ServiceLocator.Instance.Resolve<IRegionManager>();

            EventAggregator.GetEvent<NewFileEvent>().Subscribe(OnNewFile);
            EventAggregator.GetEvent<OpenFileEvent>().Subscribe(OnOpenFile);
        }

        /// <summary>
        /// Builds view model, navigation and file view, registers the views under "T" + Guid and
        /// Guid, and adds them to their regions.
        /// </summary>
        INsdbFileViewModel CreateFileTab(out NsdbFileView fileView, out NsdbNavigationView navigationView)
        {
            INsdbFileViewModel newFileViewModel = ServiceLocator.Instance.Resolve<INsdbFileViewModel>();
            INsdbNavigationViewModel newNavigationViewModel = ServiceLocator.Instance.Resolve<INsdbNavigationViewModel>();
            navigationView = new NsdbNavigationView(newNavigationViewModel);

            // The links are set in both directions so that each view model can reach the other.
            newFileViewModel.NavigationView = navigationView;
            newFileViewModel.NavigationViewModel = newNavigationViewModel;
            newNavigationViewModel.FileViewModel = newFileViewModel;

            // Both views are registered under the same Guid, and the "T" prefix keeps the
            // navigation view's key distinct from the file view's key.
            ServiceLocator.Instance.RegisterInstance<Object>(navigationView, "T" + newFileViewModel.Guid.ToString());
            RegionManager.AddToRegion("Toolbox", navigationView);
            Trace.WriteLine("Created NavigationView T" + newFileViewModel.Guid.ToString());

            fileView = new NsdbFileView(newFileViewModel);
            IRegion fileRegion = RegionManager.Regions["File"];
            // With createRegionManagerScope set to true, Prism's IRegion.Add returns a scoped
            // region manager for the view, which is kept as SubRegionManager.
            newFileViewModel.SubRegionManager = fileRegion.Add(fileView, null, true);
            ServiceLocator.Instance.RegisterInstance<NsdbFileView>(fileView, newFileViewModel.Guid.ToString());
            return newFileViewModel;
        }

        protected void OnNewFile(NewFileEvent eventInfo)
        {
            if (eventInfo.ModuleId != ModuleDefinitions.ModuleId)
                return;

            NsdbFileView fileView;
            NsdbNavigationView navigationView;
            var newFileViewModel = CreateFileTab(out fileView, out navigationView);
            newFileViewModel.NewFileId = NewFileCounter++;
            Trace.WriteLine("New NSDB File Guid " + newFileViewModel.Guid.ToString());

            // A new file gets an empty string, whereas in OnOpenFile null is the failure signal.
            newFileViewModel.Filename = String.Empty;
            newFileViewModel.IsSelected = true;
        }

        /// <summary>
        /// Loads the file; on failure removes both views, publishes FileClosedEvent and shows each
        /// error of the load.
        /// </summary>
        protected void OnOpenFile(OpenFileEvent eventInfo)
        {
            if (eventInfo.ModuleId != ModuleDefinitions.ModuleId)
                return;

            NsdbFileView fileView;
            NsdbNavigationView navigationView;
            var newFileViewModel = CreateFileTab(out fileView, out navigationView);
            Trace.WriteLine("Opened NSDB File Guid " + newFileViewModel.Guid.ToString());

            newFileViewModel.Filename = eventInfo.Filename;
            // The load happens through the Filename assignment above, and the code takes a null
            // Filename afterwards as failure.
            if (newFileViewModel.Filename == null)
            {
                RegionManager.Regions["File"].Remove(fileView);
                RegionManager.Regions["Toolbox"].Remove(navigationView);
                // The FileClosedEvent tells other listeners that the tab with this Guid is gone,
                // with IsSelected false.
                EventAggregator.GetEvent<FileClosedEvent>().Publish(new FileClosedEvent { Guid = newFileViewModel.Guid, IsSelected = false });

                // Only results of condition Error are shown, one message box each, and warnings of
                // the load are not shown. Without any OpenResults a single generic message names
                // the file.
                if (newFileViewModel.OpenResults != null)
                {
                    foreach (Result result in newFileViewModel.OpenResults.Results)
                    {
                        if (result.Condition == ResultCondition.Error)
                            MessageBox.Show(result.ResultDescription, "Error loading NSDB", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                {
                    MessageBox.Show("Can't open NSDB file " + eventInfo.Filename, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                GC.Collect();
                return;
            }
            // The tab is selected only after a successful load.
            newFileViewModel.IsSelected = true;
        }
    }
}
