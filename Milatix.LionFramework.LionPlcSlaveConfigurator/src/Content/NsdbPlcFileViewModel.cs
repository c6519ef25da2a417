using System;
using Microsoft.Practices.Prism.Regions;
using Milatix.LionFramework.LionMvbSlaveConfigurator.Content;
using Milatix.LionFramework.LionPlcSlaveConfigurator.Definitions;

namespace Milatix.LionFramework.LionPlcSlaveConfigurator.Content
{
    /// <summary>
    /// Also an INsdbFileViewModel, so the tab uses the MVB slave's file view.
    /// </summary>
    public interface INsdbPlcFileViewModel : INsdbFileViewModel
    {
        Guid Guid { get; }
        object NavigationView { get; set; }
        new IPlcNavigationViewModel NavigationViewModel { get; set; }
        int NewFileId { get; set; }
        bool IsSelected { get; set; }
        IRegionManager SubRegionManager { get; set; }
        /// <summary>Setting it loads the file ("" = new file); null after a failed load.</summary>
        string Filename { get; set; }
        new Results.ResultSet OpenResults { get; }
    }

    /// <summary>
    /// File tab of a PLC slave configuration. The PLC slave reads the same NSDB files as the MVB
    /// slave, so the tab is the MVB slave's file view model under this module's ID.
    /// </summary>
    public class NsdbPlcFileViewModel : NsdbFileViewModel, INsdbPlcFileViewModel
    {
        protected override int ModuleId { get { return ModuleDefinitions.ModuleId; } }
        protected override string NewFileTag { get { return ModuleDefinitions.NewFileTag; } }

        IPlcNavigationViewModel INsdbPlcFileViewModel.NavigationViewModel
        {
            get { return NavigationViewModel as IPlcNavigationViewModel; }
            set { NavigationViewModel = value; }
        }

        Results.ResultSet INsdbPlcFileViewModel.OpenResults
        {
            get { return (OpenResults != null) ? new Results.ResultSet(OpenResults) : null; }
        }
    }

    public interface IPlcNavigationViewModel : INsdbNavigationViewModel
    {
        new INsdbPlcFileViewModel FileViewModel { get; set; }
    }

    /// <summary>Navigation tree of a PLC file tab (the MVB slave's tree).</summary>
    public class PlcNavigationViewModel : NsdbNavigationViewModel, IPlcNavigationViewModel
    {
        INsdbPlcFileViewModel IPlcNavigationViewModel.FileViewModel
        {
            get { return FileViewModel as INsdbPlcFileViewModel; }
            set { FileViewModel = (INsdbFileViewModel)value; }
        }
    }
}
