using System.IO;
using System.Windows;
using Microsoft.Practices.Prism.Events;
using Milatix.LionFramework.Data.Provider.Impl;
using Milatix.LionFramework.Data.Provider.Interface;
using Milatix.LionFramework.Infrastructure;

namespace Milatix.LionFramework.Client
{
    /// <summary>
    /// Starts the LION Framework: registers the application's services, creates and shows the main window and
    /// loads the modules from the program's folder.
    /// </summary>
    public class LionFrameworkBootstrapper : NetcoBootstrapper
    {
        /// <summary>
        /// The LDD device catalogue shipped beside the program
        /// </summary>
        public const string LddFilename = "devices.ldd";

        protected override void ConfigureContainer()
        {
            base.ConfigureContainer();

            var lddDataProvider = new LddDataProvider();
            lddDataProvider.Read(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, LddFilename));
            ServiceLocator.Instance.RegisterInstanceAsSingleton<ILddDataProvider>(lddDataProvider);
            ServiceLocator.Instance.RegisterTypeAsSingleton<IIodbDataProvider, IodbDataProvider>();
            ServiceLocator.Instance.RegisterInstanceAsSingleton(new AppProperties());
            ServiceLocator.Instance.RegisterType<IReportViewModel, ReportViewModel>();
            ServiceLocator.Instance.RegisterType<IPdfViewerWindowViewModel, PdfViewerWindowViewModel>();
        }

        protected override DependencyObject CreateShell()
        {
            var eventAggregator = ServiceLocator.Instance.Resolve<IEventAggregator>();
            var shell = new MainWindow(new MainWindowViewModel(eventAggregator), eventAggregator);
            shell.Show();
            return shell;
        }
    }
}
