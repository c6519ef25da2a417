namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator
{

    /// <summary>
    /// The class names of the userviews registered once in Common.InitializeUserViewsAndViewServices().
    /// </summary>
    public static class ViewNames
    {
        #region F I L E - V I E W

        // file view is used for viewing/editing package file.
        public const string TdbFileViewName = "TdbCcuFileView";

        #endregion
        #region N A V I G A T I O N - V I E W

        public const string TdbNavigationViewName = "TdbCcuNavigationView";

        #endregion
        #region R E P O R T - V I E W

        public const string TdbReportViewName = "ReportView";

        #endregion

        #region N A V I G A T I O N - V I E W - M O D E L - N A M E - P R E F I X

        public const string TdbNavigationViewModelNamePrefix = "TdbCcuVM_";

        #endregion
        
    }
}
