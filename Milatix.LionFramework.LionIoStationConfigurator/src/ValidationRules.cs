namespace Milatix.LionFramework.LionIoStationConfigurator
{
    /// <summary>
    /// Limits of an IO station that IodbConstraintValidator and the device wizard check against;
    /// this is the only place to change them.
    /// </summary>
    public static class ValidationRules
    {
        /// <summary>
        /// Longest line in mm, compared with the summed widths of the devices in one line (500 mm:
        /// a station line of 16 to 18 modules).
        /// </summary>
        public const double MaxLineLength = 500;

        /// <summary>
        /// Most I/O devices in a whole station, counted over all lines.
        /// </summary>
        public const int MaxIoDevicesTotal = 32;
    }
}
