/*
 * Sets up application-wide behaviour. On startup it sets the culture to en-US for the current
 * thread and for threads created later, and it logs both start and exit. Any exception left
 * unhandled on the UI dispatcher is logged and shown in a message box instead of ending the
 * process.
 */
using NLog;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Threading;

namespace ClassEditor
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            _logger.Error(e.Exception);

            MessageBox.Show("An unhandled exception just occured: " + e.Exception.Message, "Error Occured", MessageBoxButton.OK, MessageBoxImage.Exclamation);

            // Marking the exception handled keeps the dispatcher running, so the application stays
            // open after the message box is closed.
            e.Handled = true;
        }

        internal void Application_Startup(object sender, StartupEventArgs e)
        {
            _logger.Info("Setting default culture to en-US");

            CultureInfo customCulture = CultureInfo.CreateSpecificCulture("en-US");
            // The DefaultThread values only apply to threads started from now on, so the current
            // thread is set separately below.
            CultureInfo.DefaultThreadCurrentCulture = customCulture;
            CultureInfo.DefaultThreadCurrentUICulture = customCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = customCulture;
            System.Threading.Thread.CurrentThread.CurrentUICulture = customCulture;

            _logger.Info($"Starting {AppDomain.CurrentDomain.ApplicationIdentity}");
        }

        internal void Application_Exit(object sender, ExitEventArgs e)
        {
            _logger.Info($"Exiting {AppDomain.CurrentDomain.ApplicationIdentity}");
        }
    }
}
