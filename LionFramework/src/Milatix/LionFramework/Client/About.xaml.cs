/*
 * The About window fills its bindable properties from saved application settings, the executing
 * assembly's version and the LDD data provider, then lets its XAML bind to itself as DataContext.
 * The two hyperlink handlers hand the company URL or a mailto address to the shell, which opens
 * the default browser or mail client.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;
using Milatix.LionFramework.Client.Properties;
using Milatix.LionFramework.Data.Provider.Interface;
using Milatix.LionFramework.Infrastructure;

namespace Milatix.LionFramework.Client
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About : Window
    {
        #region Properties
        public string Version { get; set; }

        public string LDDVersion { get; set; }

        public string CompanyName { get; set; }

        public string CompanyImage { get; set; }

        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public string Address3 { get; set; }

        public string Address4 { get; set; }

        public string Address5 { get; set; }

        public string Address6 { get; set; }

        public string Address7 { get; set; }

        public string CompanyMail { get; set; }

        public string CompanyUrl { get; set; }

        public string CompanyMailTo
        {
            get
            {
                // Concatenating a null CompanyMail gives just "mailto:".
                return "mailto:" + CompanyMail;
            }
        }

        #endregion

        public About()
        {
            DataContext = this;

            // Bind saved settings
            CompanyName = Settings.Default.CompanyName;
            CompanyMail = Settings.Default.CompanyMail;
            Address1 = Settings.Default.Address1;
            Address2 = Settings.Default.Address2;
            Address3 = Settings.Default.Address3;
            Address4 = Settings.Default.Address4;
            Address5 = Settings.Default.Address5;
            Address6 = Settings.Default.Address6;
            Address7 = Settings.Default.Address7;
            CompanyUrl = Settings.Default.CompanyUrl;
            CompanyImage = Settings.Default.CompanyImage;

            // Bind current Assembly version
            var assembly = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            Version = assembly.Major + "." +
                      assembly.Minor + "." +
                      assembly.Build;

            // Bind LDD version
            var dataProvider = ServiceLocator.Instance.Resolve<ILddDataProvider>();
            // The data provider must already be registered with the service locator when the
            // window is constructed.
            LDDVersion = dataProvider.GetLddVersion();

            // These properties raise no change notifications, so they are all assigned before
            // InitializeComponent builds the bindings that read them.
            InitializeComponent();
        }

        /// <summary>
        /// Handles a click on a hyperlink
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // The URI carried by the event arguments is ignored; the configured CompanyUrl is
            // always opened.
            Process.Start(new ProcessStartInfo(CompanyUrl));
        }

        /// <summary>
        /// Handles a click on a hyperlink, uses mail to be precise
        /// </summary>
        private void Hyperlink_RequestNavigateMail(object sender, RequestNavigateEventArgs e)
        {
            // The mailto link is built from CompanyMail at click time.
            Process.Start(new ProcessStartInfo(CompanyMailTo));
        }
    }
}
