using System;

using Microsoft.Practices.Prism.Regions;

using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Container;
using System.Windows;


namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
    /// <summary>
    /// ViewModelSchnittstelle für den TdbRootViewModel
    /// </summary> 
    public interface ITdbFileViewModel
    {
        /// <summary>
        /// ViewModel der TdbNavigationView
        /// </summary>
        ITdbNavigationViewModel NavigationViewModel { get; set; }                             

        /// <summary>
        /// ContentControl der NavigationView. Wird z.B. von der MenuView verwendet, welche die Sichtbarkeit den
        /// Anforderungen der ActiveView anpasst.
        /// </summary>
        object NavigationView { get; set; }

        /// <summary>
        /// Guid des RootViewModels.
        /// </summary>
        Guid Guid { get; }

        /// <summary>
        /// Bestimmt ob das RootViewModel in der TdbFileView ausgewählt ist.
        /// </summary>
        bool IsSelected { get; set; }

        /// <summary>
        /// Gibt an, ob eine TabPage mit dieser View ohne Abfrage geschlossen werden kann.
        /// </summary>
        bool CanClose { get; }

        /// <summary>
        /// Gibt an, ob eine TabPage mit dieser View in ein eigenes Fenster verschoben werden kann.
        /// </summary>
        bool CanFloat { get; }

        /// <summary>
        /// Gibt an, ob eine TabPage mit dieser View aktiv ist.
        /// </summary>
        bool IsActive { get; }

        /// <summary>
        /// Eigenschaft gibt den Namen der Tdb-Datei, welche in diesem ViewModel bearbeitet wird, an.
        /// </summary>
        string Filename { get; set; }

        /// <summary>
        /// Eigenschaft gibt den Namen Zahl an, falls eine neue Datei erzeugt wird bzw. wurde
        /// </summary>
        int NewFileId { get; set; }

        /// <summary>
        /// Ergebnis des Ladevorgangs
        /// </summary>
        ResultSet OpenResults { get; }

        /// <summary>
        /// Liefert und speichert die RegionManager, welche der TagStrip zugeordnet wird.
        /// </summary>
        IRegionManager SubRegionManager { get; set; }


    }
}
