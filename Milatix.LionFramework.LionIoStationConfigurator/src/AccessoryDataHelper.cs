using System.Collections.Generic;
using System.IO;
using Milatix.LionFramework.Data.DataProviders;

namespace Milatix.LionFramework.LionIoStationConfigurator
{
    /// <summary>
    /// Loads the accessory list that ships beside this module for the quotation request.
    /// </summary>
    public static class AccessoryDataHelper
    {
        /// <summary>
        /// Name of the accessory list file in the module's folder.
        /// </summary>
        public const string AccessoryListFilename = "AccessoryList.xml";

        /// <summary>
        /// Adds one container per accessory of the list to target. A list that cannot be read
        /// adds nothing.
        /// </summary>
        public static void LoadData(List<AccessoryContainer> target)
        {
            string filename = Path.Combine(Path.GetDirectoryName(typeof(AccessoryDataHelper).Assembly.Location), AccessoryListFilename);
            IAccessoryDataProvider provider = new AccessoryDataProvider();

            if (!provider.Read(filename))
            {
                return;
            }

            foreach (Data.Accessory accessory in provider.GetAllAccessories())
            {
                target.Add(new AccessoryContainer { PartNumber = accessory.OrderNumber, Description = accessory.Name });
            }
        }
    }
}
