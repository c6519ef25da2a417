
using Milatix.LionFramework.Data.Tdb;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Container;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
    /// <summary>
    /// beschreibt eine TrdpTelegrammAuswahlGruppe. (entspricht <c>TelegrammAuswahlGruppe</c> einer TBD-Datei.
    /// </summary>
    public interface ITelegramsViewModel 
    {
        /// <summary>
        /// Eindeutiger Name der Gruppe
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// ComId der Gruppe
        /// </summary>
        uint ComId { get; set; }

        /// <summary>
        /// ParameterId der Gruppe
        /// </summary>
        uint ComParameterId { get; set; }

        /// <summary>
        /// Parameter der Gruppe
        /// </summary>
        Milatix.LionFramework.Infrastructure.Parameters Parameter { get; set; }

        /// <summary>
        /// Datenrichtung
        /// </summary>
        Directions Direction { get; set; }


        /// <summary>
        /// Header des Items im PanelOverview
        /// </summary>
        string HeaderIdent { get;  }




    }
}
