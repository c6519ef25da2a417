namespace Milatix.LionFramework.LionIoStationConfigurator
{
    /// <summary>
    /// Limits of an IO station that IodbConstraintValidator and the device wizard check against.
    /// </summary>
    public static class ValidationRules
    {
        /// <summary>
        /// Longest line in mm, compared with the summed widths of the devices in one line. Chosen
        /// as 500 mm: the mounting rail length of one line in the station housing.
        /// </summary>
        public const double MaxLineLength = 500;

        /// <summary>
        /// Most I/O devices in a whole station (all lines), chosen as 32: the number of L-Bus
        /// device addresses one bus coupler serves.
        /// </summary>
        public const int MaxIoDevicesTotal = 32;
    }
}
