using Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container;
namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Container
{
    /// <summary>
    /// ResultCondition values.
    /// </summary>
    public enum ResultCondition
    {
        /// <summary>
        /// Loading the specified TDB file was successfull.
        /// </summary>
        Success,
        /// <summary>
        /// Loading the specified TDB file succeeded but with some non-critical
        /// issues like checksum error. The corresponding reason value from 
        /// ResultReason_TRDP_Load needs to be checked to get more detail.
        /// </summary>
        Warning,
        /// <summary>
        /// Loading the specified TDB file failed because the file could not be
        /// loaded or was inconsistent.
        /// The corresponding reason value from ResultReason_TRDP_Load
        /// needs to be checked to get more detail.
        /// </summary>
        Error,
    };
}
