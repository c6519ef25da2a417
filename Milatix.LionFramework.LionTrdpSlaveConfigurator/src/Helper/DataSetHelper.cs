using Milatix.LionFramework.Data.Trdp;
using Sil2DataSetHelper = Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Helper.DataSetHelper;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Helper
{
    /// <summary>
    /// The data set length and type rules of the SIL2 slave's DataSetHelper, as this module calls
    /// them: GetDataSetLength gives bits here (the mapping grids mark bit ranges), and
    /// ConvertDataSetElementType is called as an extension of the type name.
    /// </summary>
    public static class DataSetHelper
    {
        /// <summary>
        /// Length in bits of a whole data set, rounded up to whole bytes.
        /// </summary>
        public static uint GetDataSetLength(DataSet dataset, Device device, bool report = false)
        {
            return Sil2DataSetHelper.GetDataSetLength(dataset, device, report) * 8;
        }

        public static uint GetBitLengthFromType(string type, bool report = false)
        {
            return Sil2DataSetHelper.GetBitLengthFromType(type, report);
        }

        public static bool IsDigitalType(uint type)
        {
            return Sil2DataSetHelper.IsDigitalType(type);
        }

        public static uint ConvertDataSetElementType(this string type)
        {
            return Sil2DataSetHelper.ConvertDataSetElementType(type);
        }
    }
}
