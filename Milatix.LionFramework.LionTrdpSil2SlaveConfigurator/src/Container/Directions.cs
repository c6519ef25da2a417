namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container
{
    /// <summary>
    /// Enumeration of data Directions
    /// Source corresponds with 'Sink'
    /// Destination corresponds with 'Source'
    /// </summary>
    public enum Directions
    {
        /// <summary>
        /// Sink marks a telegram holding sources; Source marks one holding destinations.
        /// </summary>
        Sink,
        Source,
    }
}
