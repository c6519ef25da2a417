/*
 * Provides the About window's company data as read-only, application-scoped settings. A single
 * synchronized instance is shared, and each property reads its named entry through the base
 * indexer.
 */
using System.Configuration;

namespace Milatix.LionFramework.Client.Properties
{
    /// <summary>
    /// The shell's application settings: the company data shown in the About window.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that concurrent threads can read it safely; every
        /// caller goes through Default.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// An application-scoped value is read from the application's configuration and falls back
        /// to the DefaultSettingValue when no entry is given; Save does not write it back.
        /// </summary>
        [ApplicationScopedSetting, DefaultSettingValue("Example Software")]
        public string CompanyName { get { return (string)this["CompanyName"]; } }

        [ApplicationScopedSetting, DefaultSettingValue("info@example.com")]
        public string CompanyMail { get { return (string)this["CompanyMail"]; } }

        /// <summary>
        /// Address1 to Address7 follow the same pattern, and each can be overridden on its own in
        /// the configuration.
        /// </summary>
        [ApplicationScopedSetting, DefaultSettingValue("Example Street 1")]
        public string Address1 { get { return (string)this["Address1"]; } }

        [ApplicationScopedSetting, DefaultSettingValue("12345 Example City")]
        public string Address2 { get { return (string)this["Address2"]; } }

        [ApplicationScopedSetting, DefaultSettingValue("")]
        public string Address3 { get { return (string)this["Address3"]; } }

        [ApplicationScopedSetting, DefaultSettingValue("")]
        public string Address4 { get { return (string)this["Address4"]; } }

        [ApplicationScopedSetting, DefaultSettingValue("")]
        public string Address5 { get { return (string)this["Address5"]; } }

        [ApplicationScopedSetting, DefaultSettingValue("")]
        public string Address6 { get { return (string)this["Address6"]; } }

        [ApplicationScopedSetting, DefaultSettingValue("")]
        public string Address7 { get { return (string)this["Address7"]; } }

        [ApplicationScopedSetting, DefaultSettingValue("https://www.example.com")]
        public string CompanyUrl { get { return (string)this["CompanyUrl"]; } }

        /// <summary>
        /// The default is a pack URI into the LionFramework assembly, so the image has to be
        /// compiled into that assembly as a resource.
        /// </summary>
        [ApplicationScopedSetting, DefaultSettingValue("pack://application:,,,/LionFramework;component/src/Images/Company.png")]
        public string CompanyImage { get { return (string)this["CompanyImage"]; } }
    }
}
