
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.Data.Tdb;

using Milatix.LionFramework.LionTrdpSlaveConfigurator.Container;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
    /// <summary>
    /// Beschreibt ein TrdpKommunikationsGRruppe einer TrdpElementGruppe
    /// </summary>
    public interface IComParameterViewModel 
    {
        /// <summary>
        /// ComID der Gruppe
        /// </summary>
        uint Id { get; set; }

        /// <summary>
        /// QualityOf Service
        /// </summary>
        uint QOS { get; set; }

        /// <summary>
        /// TimeToLive-Wert
        /// </summary>
        uint TTL { get; set; }

        /// <summary>
        /// Nummer der Versuche
        /// </summary>
        uint Retries { get; set; }

        /// <summary>
        /// Header text for this entry. Only a getter is exposed, so callers through this interface
        /// can show it but not change it.
        /// </summary>
        string HeaderIdent { get; }

    }
}
