using System;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using log4net;
using Milatix.LionFramework.Infrastructure;
using Microsoft.Practices.Prism.Events;

namespace Milatix.LionFramework.Client
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        #region Attributes
        /// <summary>
        /// The logger instance
        /// </summary>
        private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Gets or sets the bootstrapper
        /// </summary>
        public LionFrameworkBootstrapper Bootstrapper { get; private set; }
        #endregion

        /// <summary>
        /// Initializes a new instance of the App class
        /// </summary>
        public App()
        {
            // Catch unhandled exceptions
            DispatcherUnhandledException += App_DispatcherUnhandledException;
        }

        /// <summary>
        /// Handles the launch of the application
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            // This is logged before base.OnStartup, so the entry appears even if startup fails
            // early.
            this.log.Info("Applicaton Startup");

            // Start app
            base.OnStartup(e);
            string problem;
            try
            {
                this.Bootstrapper = new LionFrameworkBootstrapper();
                this.Bootstrapper.Run();
            }
            catch (Microsoft.Practices.Prism.Modularity.ModularityException me)
            {
                // Module errors are caught first so the user sees which module is missing before
                // the application shuts down.
                problem = string.Format("The required module has not been found: {0}", me.ModuleName);
                MessageBox.Show(problem, "Module not found", MessageBoxButton.OK, MessageBoxImage.Hand);
                this.log.Fatal("Module not found", me);
                // Shutdown takes effect through the dispatcher, so the rest of this method still
                // runs.
                Application.Current.Shutdown();
            }
            catch (Exception ex)
            {
                // Any other startup error is logged and the application shuts down.
                this.log.Fatal("Exception caught", ex);
                Application.Current.Shutdown();
            }

            // Initialize EventAggregator
            var eventAggregator = ServiceLocator.Instance.Resolve<IEventAggregator>();

            this.log.Info("Applicaton Startup Done");
        }

        /// <summary>
        /// Gets notified when a dispatcher unhandled exception occures in the application.
        /// </summary>
        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            this.log.Fatal("Global Exception caught", e.Exception);

            // Marking the exception handled keeps the application running after any unhandled
            // UI-thread error, which is logged only.
            e.Handled = true;           
        }
    }
}
