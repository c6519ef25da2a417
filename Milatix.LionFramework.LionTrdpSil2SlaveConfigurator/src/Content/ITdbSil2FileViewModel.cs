/*
 * Declares the contract for one opened TDB SIL2 file in the UI, linking it to its navigation view
 * model and view, a Prism sub-region manager and the results of opening.
 */
using Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container;
using Microsoft.Practices.Prism.Regions;
using System;

namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Content
{
  public interface ITdbSil2FileViewModel
  {
    ITdbSil2NavigationViewModel NavigationViewModel { get; set; }
    object NavigationView { get; set; }
    /// <summary>
    /// Read-only, so consumers cannot reassign the file's identity through this interface.
    /// </summary>
    Guid Guid { get; }
    bool IsSelected { get; set; }
    bool CanClose { get; }
    bool CanFloat { get; }
    bool IsActive { get; }

    string Filename { get; set; }
    int NewFileId { get; set; }

    ResultSet OpenResults { get; }
    IRegionManager SubRegionManager { get; set; }
  }
}
