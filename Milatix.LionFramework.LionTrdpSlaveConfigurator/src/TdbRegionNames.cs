/*
 * Region name strings kept as public static fields that stay assignable at run time.
 */
namespace Milatix.LionFramework.LionTrdpSlaveConfigurator
{
    public static class TdbRegionNames
    {
        public static string TdbMainRegion = "TdbMainRegion";
        public static string TdbReport = "TdbMainRegion";
    }
}
