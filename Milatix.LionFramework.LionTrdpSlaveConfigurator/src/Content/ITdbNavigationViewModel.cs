
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Container;

using Milatix.LionFramework.Data.Tdb;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
    /// <summary>
    /// Schnittstelle des TdbRootViewModels zum Handling der NavigationsView (Auswahl zwischen diesen Dateibesonderheiten).
    /// </summary>
    public interface ITdbNavigationViewModel
    {

        //*****Eigenschaften*****

        /// <summary>
        /// Liefert und setzt das ViewModel des TdbFileViewModels
        /// </summary>
        ITdbFileViewModel FileViewModel { get; set; }

        /// <summary>
        /// Settable, so the container can be replaced after the view model exists.
        /// </summary>
        DeviceContainer DeviceContainer { get; set; }

        /// <summary>
        /// Takes no arguments, so the refresh works only from state the implementer already holds.
        /// </summary>
        void UpdateTdbTree();


    }
}
