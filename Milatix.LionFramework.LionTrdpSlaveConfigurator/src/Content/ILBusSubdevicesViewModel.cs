
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.Data.Tdb;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
    /// <summary>
    /// Beschreibt ein TrdpKommunikationsGRruppe einer TrdpElementGruppe
    /// </summary>
    public interface ILBusSubdevicesViewModel 
    {       
        /// <summary>
        /// The only member is Parameter, a string with no format set by this interface.
        /// </summary>
        string Parameter { get; set; }

    }
}
