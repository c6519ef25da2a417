using System.Windows;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator
{
    /// <summary>
    /// DataGridColorStyle enthält die Schlüssel zu den Farben, welche im Zusammenhang zum TrdpEditor verwendet werden.
    /// Über diese Schlüssel kann im Programm eine Farbe abgefragt werden, welche dem Schlüssel zugeordnet ist.
    /// </summary>
    public enum TrdpColorKey
    {
        /// <summary>
        /// Die Zelle enthält keinen änderbaren Content
        /// </summary>
        Unused = 0,


        /// <summary>
        /// Die Zelle enthät einen änderbaren digitalen Inhalt.
        /// </summary>
        ValueDigital = 1,


        /// <summary>
        /// Die Zelle enthält einen änderbaren analogen Inhalt
        /// </summary>
        ValueAnalogue = 2,

        /// <summary>
        /// Die Zelle enthält einen änderbaren diagnostischen Inhalt
        /// </summary>
        ValueDiag = 3,


        /// <summary>
        ///Die Zelle enthält einen Datensatz
        /// </summary>
        Dataset = 4,

        /// <summary>
        /// Die Zelle enthält eine Prüfsumme.
        /// </summary>
        CheckValue = 5,

        /// <summary>
        /// Die Zelle enthält einen Fehler.
        /// </summary>
        Error = 6,

        /// <summary>
        /// Die Zelle enthät Vordergrund-Headerfarbe
        /// </summary>
        GridHeaderForeground = 7,

        /// <summary>
        /// Die Zelle enthält Hintegrund-Headerfarbe
        /// </summary>
        GridHeaderBackground = 8,

        /// <summary>
        /// Der haltende Datensatz wurde verändert
        /// </summary>
        IsModified = 9,

        /// <summary>
        /// Der haltende Datensatz wurde nicht verändert
        /// </summary>
        IsNotModified = 10,

    }
}
