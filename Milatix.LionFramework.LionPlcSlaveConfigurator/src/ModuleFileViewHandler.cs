/*
 * Builds the views for each new or opened PLC NSDB file when the shell publishes a file event
 * carrying this module's id. Each handler resolves a file view model and a navigation view model
 * and links them in both directions. It then places the navigation view in the "Toolbox" region
 * and the file view in the "File" region, and registers the views in the service locator under
 * keys built from the file view model's Guid. After Filename is assigned, a null Filename counts
 * as failure. An open that fails takes its views out of the regions, publishes FileClosedEvent and
 * reports the errors.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Milatix.LionFramework.LionPlcSlaveConfigurator.Content;
using Milatix.LionFramework.LionPlcSlaveConfigurator.Definitions;
using Milatix.LionFramework.Infrastructure;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Events;
using System.IO;
using System.Diagnostics;
// The PLC tab shows the MVB slave's views: a view derived from them in this assembly cannot load their XAML
// (WPF loads a compiled view only into a class of the view's own assembly).
using NsdbPlcFileView = Milatix.LionFramework.LionMvbSlaveConfigurator.Content.NsdbFileView;
using PlcNavigationView = Milatix.LionFramework.LionMvbSlaveConfigurator.Content.NsdbNavigationView;

namespace Milatix.LionFramework.LionPlcSlaveConfigurator
{
  public class ModuleFileViewHandler
  {
    #region Properties

    public IEventAggregator EventAggregator { get; set; }
    public IRegionManager RegionManager { get; set; }

    #endregion Properties

    /// <summary>
    /// Static, so it is shared by every handler instance and never reset: untitled files are
    /// numbered 1, 2, 3 in creation order.
    /// </summary>
    private static int NewFileCounter = 1;

    public ModuleFileViewHandler()
    {
      EventAggregator = ServiceLocator.Instance.Resolve<IEventAggregator>();
      RegionManager = ServiceLocator.Instance.Resolve<IRegionManager>();

      EventAggregator.GetEvent<NewFileEvent>().Subscribe(OnNewFile);
      EventAggregator.GetEvent<OpenFileEvent>().Subscribe(OnOpenFile);
    }

    protected void OnNewFile(NewFileEvent eventInfo)
    {
      // Every subscribed module receives each file event, so requests carrying another module's id
      // are ignored.
      if (eventInfo.ModuleId != ModuleDefinitions.ModuleId)
        return;

      INsdbPlcFileViewModel newFileViewModel = ServiceLocator.Instance.Resolve<INsdbPlcFileViewModel>();
      IPlcNavigationViewModel newNavigationViewModel = ServiceLocator.Instance.Resolve<IPlcNavigationViewModel>();
      PlcNavigationView newNavigationView = new PlcNavigationView(newNavigationViewModel);
      // The "T" prefix keeps the navigation view's key distinct from the file view's key, which is
      // the plain Guid string.
      ServiceLocator.Instance.RegisterInstance<Object>(newNavigationView, "T" + newFileViewModel.Guid.ToString());

      // The file view model and the navigation view model point at each other, and both links are
      // set before either view is added to a region.
      newFileViewModel.NavigationView = newNavigationView;
      newFileViewModel.NavigationViewModel = newNavigationViewModel;
      newNavigationViewModel.FileViewModel = newFileViewModel;

      RegionManager.AddToRegion("Toolbox", newNavigationView);
      Trace.WriteLine("Created NavigationView T" + newFileViewModel.Guid.ToString());

      // Post-increment: the first new file gets 1 and leaves the counter at 2.
      newFileViewModel.NewFileId = NewFileCounter++;
      NsdbPlcFileView newNsdbFileView = new NsdbPlcFileView(newFileViewModel);
      newFileViewModel.IsSelected = true;      
      IRegion fileRegion = RegionManager.Regions["File"];
      // Prism adds the view with its own scoped region manager and returns it, and the file view
      // model keeps it for its sub-regions.
      newFileViewModel.SubRegionManager = fileRegion.Add(newNsdbFileView, null, true);
      ServiceLocator.Instance.RegisterInstance<NsdbPlcFileView>(newNsdbFileView, newFileViewModel.Guid.ToString());
      // The file view model (the MVB slave's) looks its view up as NsdbFileView when closing.
      ServiceLocator.Instance.RegisterInstance<Milatix.LionFramework.LionMvbSlaveConfigurator.Content.NsdbFileView>(newNsdbFileView, newFileViewModel.Guid.ToString());
      Trace.WriteLine("New NSDB File Guid " + newFileViewModel.Guid.ToString());

      newFileViewModel.Filename = String.Empty;

      if (newFileViewModel.Filename == null)
      {
        fileRegion.Remove(newNsdbFileView);
        RegionManager.Regions["Toolbox"].Remove(newNavigationView);
      }
    }

    protected void OnOpenFile(OpenFileEvent eventInfo)
    {
      if (eventInfo.ModuleId != ModuleDefinitions.ModuleId)
        return;
      
      INsdbPlcFileViewModel newFileViewModel = ServiceLocator.Instance.Resolve<INsdbPlcFileViewModel>();
      IPlcNavigationViewModel newNavigationViewModel = ServiceLocator.Instance.Resolve<IPlcNavigationViewModel>();
      PlcNavigationView newNavigationView = new PlcNavigationView(newNavigationViewModel);

      newFileViewModel.NavigationView = newNavigationView;
      newFileViewModel.NavigationViewModel = newNavigationViewModel;
      newNavigationViewModel.FileViewModel = newFileViewModel;

      ServiceLocator.Instance.RegisterInstance<Object>(newNavigationView, "T" + newFileViewModel.Guid.ToString());
      RegionManager.AddToRegion("Toolbox", newNavigationView);
      Trace.WriteLine("Created NavigationView T" + newFileViewModel.Guid.ToString());

      NsdbPlcFileView newNsdbFileView = new NsdbPlcFileView(newFileViewModel);
      IRegion fileRegion = RegionManager.Regions["File"];
      newFileViewModel.SubRegionManager = fileRegion.Add(newNsdbFileView, null, true);
      ServiceLocator.Instance.RegisterInstance<NsdbPlcFileView>(newNsdbFileView, newFileViewModel.Guid.ToString());
      // The file view model (the MVB slave's) looks its view up as NsdbFileView when closing.
      ServiceLocator.Instance.RegisterInstance<Milatix.LionFramework.LionMvbSlaveConfigurator.Content.NsdbFileView>(newNsdbFileView, newFileViewModel.Guid.ToString());
      Trace.WriteLine("Opened NSDB File Guid " + newFileViewModel.Guid.ToString());

      // A null Filename after this assignment marks a file that could not be opened.
      newFileViewModel.Filename = eventInfo.Filename;
      if (newFileViewModel.Filename == null)
      {
        FileClosedEvent newFileClosedEvent = EventAggregator.GetEvent<FileClosedEvent>();
        // The payload carries the failed file's Guid with IsSelected false, so listeners can drop
        // that file.
        FileClosedEvent fileClosedEventInfo = new FileClosedEvent();
        fileClosedEventInfo.Guid = newFileViewModel.Guid;
        fileClosedEventInfo.IsSelected = false;

        // The views are removed from both regions before the close event goes out.
        fileRegion.Remove(newNsdbFileView);
        RegionManager.Regions["Toolbox"].Remove(newNavigationView);
        newFileClosedEvent.Publish(fileClosedEventInfo);

        if (newFileViewModel.OpenResults != null)
        {
          // One message box is shown for each Error result, and results with any other condition
          // are not shown.
          foreach (Results.Result result in newFileViewModel.OpenResults.Results)
          {
            if (result.Condition == Results.ResultCondition.Error)
              MessageBox.Show(result.ResultDescription, "Error loading NSDB", MessageBoxButton.OK, MessageBoxImage.Error);                
          }
        }
        else
        {
          // Without OpenResults there are no detailed errors, so a single generic message names
          // the requested file.
          MessageBox.Show("Can't open NSDB file " + eventInfo.Filename, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        GC.Collect();
        // A failed file is not selected: that would announce it to the shell as the current file
        // and put its navigation view back into the toolbox.
        return;
      }
      // Only a successfully opened file reaches this point and becomes the selected file.
      newFileViewModel.IsSelected = true;
    }
  }
}
