
using Milatix.LionFramework.Data.Tdb;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Container;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
    /// <summary>
    /// Einheit eines TrdpDatensatzes
    /// </summary>
    public interface IDatasetsViewModel 
    {
        /// <summary>
        /// Name des Datasets
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Id innerhalb des Datensatzes
        /// </summary>        
        uint Id { get; set; }

        /// <summary>
        /// Header text for the grid entry. It has only a getter, unlike Name and Id, which are
        /// editable.
        /// </summary>
        string HeaderIdent { get;  }

    }
}
