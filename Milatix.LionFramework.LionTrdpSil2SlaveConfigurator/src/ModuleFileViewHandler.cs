using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;

using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Definitions;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator
{
	public class ModuleFileViewHandler
	{
		private static int NewFileCounter = 1;

		// IEventAggregator EventAggregator
		public IEventAggregator EventAggregator { get; set; }

		// IRegionManager RegionManager
		public IRegionManager RegionManager { get; set; }

		// public ModuleFileViewHandler
		public ModuleFileViewHandler()
	  {
	  EventAggregator = ServiceLocator.Instance.Resolve<IEventAggregator>();
	  RegionManager = ServiceLocator.Instance.Resolve<IRegionManager>();

	  EventAggregator.GetEvent<NewFileEvent>().Subscribe(OnNewFile);
	  EventAggregator.GetEvent<OpenFileEvent>().Subscribe(OnOpenFile);
	  }

	  // EventHandler NewFile
	  protected void OnNewFile(NewFileEvent eventInfo)
	  {
	  // Only process file event if it belongs to this module
	  if (eventInfo.ModuleId != ModuleDefinitions.ModuleId) return;

		// Create and register the file view view model and set the ID
			Content.ITdbSil2FileViewModel viewModel = ServiceLocator.Instance.Resolve<Content.ITdbSil2FileViewModel>();
		Content.ITdbSil2NavigationViewModel navviewModel = ServiceLocator.Instance.Resolve<Content.ITdbSil2NavigationViewModel>();

		// Create and register the navigation view
		Content.TdbSil2NavigationView navView = new Content.TdbSil2NavigationView(navviewModel);
	  // Registered under "T" plus the file GUID so the navigation view can be found per file. The
	  // file view uses the bare GUID.
	  ServiceLocator.Instance.RegisterInstance<object>(navView, "T" + viewModel.Guid.ToString());
	  viewModel.NavigationView = navView;
	  viewModel.NavigationViewModel = navviewModel;
	  navviewModel.FileViewModel = viewModel;
	  RegionManager.AddToRegion("Toolbox", navView);
	  System.Diagnostics.Trace.WriteLine("Created NavigationView T" + viewModel.Guid.ToString());

	  // Increment the new file id counter AFTER setting it in the view model
	  viewModel.NewFileId = NewFileCounter++;

	  // Create and register the File view view model
		Content.TdbSil2FileView fileView = new Content.TdbSil2FileView(viewModel);
	  viewModel.IsSelected = true;
	  IRegion fileRegion = RegionManager.Regions["File"];
	  // The file view gets its own scoped region manager. Navigation items of this file place
	  // their views through it.
	  viewModel.SubRegionManager = fileRegion.Add(fileView, null, true);

	  ServiceLocator.Instance.RegisterInstance(fileView, viewModel.Guid.ToString());
	  System.Diagnostics.Trace.WriteLine("New TRDP File Guid " + viewModel.Guid.ToString() );

	  // Prompt for filename! Returns null if user cancels!
	  viewModel.Filename = string.Empty;

	  if (viewModel.Filename == null)
	  {
	  fileRegion.Remove(fileView);
	  RegionManager.Regions["Toolbox"].Remove(navView);
	  }
	  }

	  // EventHandler OpenFile
	  protected void OnOpenFile(OpenFileEvent eventInfo)
	  {
	  // Only process file event if it belongs to this module
	  if (eventInfo.ModuleId != ModuleDefinitions.ModuleId) return;

		// Create and Register the view model
			Content.ITdbSil2FileViewModel viewModel = ServiceLocator.Instance.Resolve<Content.ITdbSil2FileViewModel>();
		Content.ITdbSil2NavigationViewModel navviewModel = ServiceLocator.Instance.Resolve<Content.ITdbSil2NavigationViewModel>();

		// Create and register the navigation view and navigation viewmodel for the tree view
		Content.TdbSil2NavigationView navView = new Content.TdbSil2NavigationView(navviewModel);
	  viewModel.NavigationView = navView;
	  viewModel.NavigationViewModel = navviewModel;
	  navviewModel.FileViewModel = viewModel;
	  ServiceLocator.Instance.RegisterInstance<object>(navView, "T" + viewModel.Guid.ToString());
	  RegionManager.AddToRegion("Toolbox", navView);
	  System.Diagnostics.Trace.WriteLine("Created NavigationView T" + viewModel.Guid.ToString());

	  // Create and Register the file view
		Content.TdbSil2FileView fileView = new Content.TdbSil2FileView(viewModel);
		viewModel.IsSelected = true;
	  IRegion fileRegion = RegionManager.Regions["File"];
	  viewModel.SubRegionManager = fileRegion.Add(fileView, null, true);
	  ServiceLocator.Instance.RegisterInstance(fileView, viewModel.Guid.ToString());
	  System.Diagnostics.Trace.WriteLine("Opened TRDP File Guid " + viewModel.Guid.ToString());

	  // Trigger the loading of the provided filename
	  viewModel.Filename = eventInfo.Filename;

		if (viewModel.Filename == null)
		{
				// Remove any registered loading file views
				FileClosedEvent fclosedEvent = EventAggregator.GetEvent<FileClosedEvent>();
				FileClosedEvent  FCEvent = new FileClosedEvent();
				FCEvent.Guid = viewModel.Guid;
				FCEvent.IsSelected = false;
				fileRegion.Remove(fileView);
				RegionManager.Regions["Toolbox"].Remove(navView);

				// send event to inform app main about closed file
				fclosedEvent.Publish(FCEvent);


				// Error results from the loader are shown one by one. Without results, a generic
				// message with the requested filename is shown instead.
				if (viewModel.OpenResults != null)
					foreach (Container.Result res in viewModel.OpenResults.Results)
					{
						if (res.Condition == Container.ResultCondition.Error)
							System.Windows.MessageBox.Show(res.ResultDescription, "Error loading TRDP" , System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
					}
				else
				{
						System.Windows.MessageBox.Show("Can't open TRDP file " + eventInfo.Filename, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
				}
				GC.Collect();
		}
	  }

	}
}
