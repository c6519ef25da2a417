/*
 * Contracts between an NSDB file tab and its navigation tree: the file view model holds the loaded
 * collection and the open results, while the navigation view model points back to its file and
 * rebuilds its tree on request.
 */
using System;
using Microsoft.Practices.Prism.Regions;
using Milatix.LionFramework.LionMvbSlaveConfigurator.DataRep;
using Milatix.LionFramework.LionMvbSlaveConfigurator.Results;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator.Content
{
    public interface INsdbFileViewModel
    {
        Guid Guid { get; }
        object NavigationView { get; set; }
        INsdbNavigationViewModel NavigationViewModel { get; set; }
        int NewFileId { get; set; }
        bool IsSelected { get; set; }
        IRegionManager SubRegionManager { get; set; }
        /// <summary>Setting it loads the file ("" = new file); null after a failed load.</summary>
        string Filename { get; set; }
        ResultSet OpenResults { get; }
        NSDBCollection NsdbCollection { get; }
    }

    public interface INsdbNavigationViewModel
    {
        INsdbFileViewModel FileViewModel { get; set; }
        /// <summary>
        /// Write-only: the tree is handed its NSDB list but never gives it back.
        /// </summary>
        System.Collections.ObjectModel.ObservableCollection<NSDB> NSDBList { set; }
        void UpdateNsdbTree();
    }
}
