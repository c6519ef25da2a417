namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Container
{
    /// <summary>
    /// Die Datenrichtung für die Verarbeitung von Telegrammen
    /// </summary>
    public enum Directions
    {
        /// <summary>
        /// Data are received
        /// </summary>
        Sink,

        /// <summary>
        /// Daten are transfered
        /// </summary>
        Source
    }
}
