using System.Linq;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator
{
    /// <summary>
    /// Namen der Views
    /// </summary>
    public static class ViewNames
    {
        public const string TdbFileViewName = "TdbFileView";

        public const string TdbNavigationViewName = "TdbNavigationView";

        public const string TdbReportViewName = "ReportView";

        /// <summary>
        /// Prefix for view model names, unlike the entries above, which are full view names.
        /// </summary>
        public const string TdbNavigationViewModelNamePrefix = "TdbVM_";
    }


    /// <summary>
    /// Remove Value return from selection.
    /// </summary>
    public enum spezialCommand
    {
        /// <summary>
        /// delete is pinned to 0, so clear takes 1.
        /// </summary>
        delete = 0,

        clear,

        /// <summary>
        /// The mapping process ends: the tree resets its selected element.
        /// </summary>
        end
    }


}
