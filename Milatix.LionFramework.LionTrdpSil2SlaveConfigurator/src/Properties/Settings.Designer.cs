namespace Milatix.LionFramework.LionTrdpSil2SlaveConfigurator.Properties
{
    /// <summary>
    /// Settings of the module (Settings.settings); the defaults below apply while no user value is stored.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Most elements one dataset may hold (DatasetsHelper.checkConfigurationSettings).
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("64")]
        public int MaxCountDatasetsElements
        {
            get { return ((int)(this["MaxCountDatasetsElements"])); }
        }

        /// <summary>
        /// Message shown after the MULTIPROG type file was written; {0} is the file name.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("The MULTIPROG type file {0} has been created.")]
        public string MultiProgProjectTybFileCreatedMessage
        {
            get { return ((string)(this["MultiProgProjectTybFileCreatedMessage"])); }
        }
    }
}
