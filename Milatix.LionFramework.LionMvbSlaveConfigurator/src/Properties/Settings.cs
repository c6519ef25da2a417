namespace Milatix.LionFramework.LionMvbSlaveConfigurator.Properties
{
    /// <summary>
    /// Module settings. Each path may be rooted or relative to the folder of this assembly.
    /// </summary>
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>Table of the L-Bus I/O modules and their process data (text report).</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("ProcessData\\LBus2IoModules.txt")]
        public string ProcessDataText
        {
            get { return ((string)(this["ProcessDataText"])); }
        }

        /// <summary>Process data description of the L-Bus I/O modules (PDF, one page per module).</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("ProcessData\\LBus2ProcessData.pdf")]
        public string ProcessData
        {
            get { return ((string)(this["ProcessData"])); }
        }
    }
}
