
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Container;


namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
    /// <summary>
    /// Beschreibt eine TrdpEinheit innerhalb eines TrdpDatensatzes.
    /// </summary>
    public interface IDatasetViewModel 
    {

        string ElementName { get; set; }

        TdbDataType ElementType { get; set; }

        /// <summary>
        /// ArraySize is unsigned, so a negative size cannot be stored.
        /// </summary>
        uint ArraySize { get; set; }

        /// <summary>
        /// ElementOffset has no setter here, so callers can read it but cannot assign it.
        /// </summary>
        int ElementOffset { get;  }

        float ElementScale { get; set; }

        string ElementUnit { get; set; }

        /// <summary>
        /// Header des Eintrags im Datagrid
        /// </summary>
        string HeaderIdent { get; }

    }
}
