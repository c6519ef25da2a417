using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.Data.Tdb;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Container;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
    /// <summary>
    /// Beschreibt die Busschnittstelle
    /// </summary>
    public interface IBusInterfaceViewModel 
    {

        /// <summary>
        /// Header des Eintrags in der PAnelübersicht
        /// </summary>
        string HeaderIdent { get;  }

        /// <summary>
        /// BusInterfaceId
        /// </summary>
        byte NetworkId { get; set; }

        /// <summary>
        /// Name der Busschnittstelle
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// eigene IP
        /// </summary>
        string HostIP { get; set; }

        /// <summary>
        /// IP der Leaderdevice
        /// </summary>
        string LeaderIP { get; set; }


        }
}
