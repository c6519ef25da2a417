/*
 * Shows one modeless wait window at a time and replaces any earlier one. The first call that finds
 * an event aggregator subscribes CloseSplashScreen to SplashScreenCloseEvent once, and each later
 * publication closes the window that is current then. The static fields are shared by all callers.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Events;

namespace Milatix.LionFramework.Infrastructure
{
    /// <summary>
    /// A small "please wait" window shown while a report is created; it closes when
    /// SplashScreenCloseEvent is published.
    /// </summary>
    public static class WaitForReport
    {
        private static Window _splashScreen;
        private static bool _subscribed;

        public static void CreateSplashScreen(string message)
        {
            // Closes any window left from an earlier call, so only the newest one stays open.
            CloseSplashScreen(null);
            if (!_subscribed)
            {
                var eventAggregator = ServiceLocator.Instance.Resolve<IEventAggregator>();
                // If no aggregator is registered, the subscription is tried again on the next
                // call; until then this window can only be replaced, not closed by the event.
                if (eventAggregator != null)
                {
                    eventAggregator.GetEvent<SplashScreenCloseEvent>().Subscribe(CloseSplashScreen);
                    _subscribed = true;
                }
            }
            _splashScreen = new Window
            {
                Content = new TextBlock { Text = message, Margin = new Thickness(24) },
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStyle = WindowStyle.ToolWindow,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                Topmost = true,
                Title = message
            };
            // Giving the window an owner keeps it above the main window and centred on it.
            if (Application.Current != null && Application.Current.MainWindow != null && Application.Current.MainWindow.IsVisible)
            {
                _splashScreen.Owner = Application.Current.MainWindow;
                _splashScreen.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                _splashScreen.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            _splashScreen.Show();
        }

        private static void CloseSplashScreen(SplashScreenCloseEvent e)
        {
            var splashScreen = _splashScreen;
            _splashScreen = null;
            if (splashScreen != null)
            {
                splashScreen.Dispatch(splashScreen.Close);
            }
        }
    }
}
