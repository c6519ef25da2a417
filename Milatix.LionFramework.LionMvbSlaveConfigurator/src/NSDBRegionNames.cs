/*
 * Region names for NSDB views. Both fields hold the same string, "NsdbMainRegion".
 */
namespace Milatix.LionFramework.LionMvbSlaveConfigurator
{
    public static class NsdbRegionNames
    {
        public static string NsdbMainRegion = "NsdbMainRegion";
        public static string NsdbReport     = "NsdbMainRegion";
    }
}
