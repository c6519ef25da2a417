/*
 * Region names shared by views; TdbReport holds the same string as TdbMainRegion.
 */
namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator
{
    public static class TdbRegionNames
    {
        public static string TdbMainRegion = "TdbMainRegion";
        public static string TdbReport = "TdbMainRegion";
    }
}
