using Milatix.LionFramework.Data.TrdpToTdb;
using Milatix.LionFramework.DataProviders.Tdb;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Container;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
    /// <summary>
    /// Writes a device as binary TDB file: all edits are applied to the device, the TRDP to TDB converter
    /// builds the TDB content and the TDB data provider writes it.
    /// </summary>
    public static class TdbExportHandler
    {
        /// <summary>
        /// Returns the configuration-limit message (empty when every limit is kept); nothing is
        /// written while a limit is exceeded.
        /// </summary>
        public static string Export(DeviceContainer device, string path)
        {
            string limitMessage = DatasetsHelper.checkConfigurationSettings(device);
            if (!string.IsNullOrEmpty(limitMessage))
                return limitMessage;

            device.ApplyAllChangesKeepDirty();
            var content = TrdpTdbConverter.Convert(device.Entity);
            var provider = ServiceLocator.Instance.Resolve<ITdbDataProvider>() ?? new TdbDataProvider();
            provider.Write(content, path);
            return string.Empty;
        }
    }
}
