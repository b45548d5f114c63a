/*
 * Starts the WPF application and handles its failures. It picks the UI culture from saved settings
 * or, when none is saved, from a registry value, which it then saves. It shows a splash window on
 * a thread of its own, sets up analytics and logging, and runs the MEF bootstrapper, which builds
 * and shows the main window; only then is the splash closed. Any exception during startup, and any
 * unhandled exception on the UI dispatcher afterwards, is sent to analytics, logged and shown in a
 * message box, and the application shuts down with exit code 1.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Win32;
using Jalmenex.Common.Tools.Logging;
using Jalmenex.Common.Tools.WPFControls.WPFMessageBox;
using FenleLix.ApplicationLayer.Analytics;
using FenleLix.InfrastructureLayer.Details.Analytics;
using FenleLix.Properties;
using FenleLix.Views;
using Jalmenex.Configuration;
using FenleLix.Localization.Properties;

namespace FenleLix
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        #region Методы

        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                var strCulture = Settings.Default.CurrentCulture;
                // The registry is read only when no culture has been saved. A value found there is
                // saved, so later launches skip the registry. A null or empty value leaves
                // strCulture empty, and the cultures are then left unchanged.
                if (string.IsNullOrEmpty(strCulture))
                {
                    var wizardLocalization = GetWizardLocalization();
                    if (!string.IsNullOrEmpty(wizardLocalization))
                    {
                        strCulture = wizardLocalization;
                        Settings.Default.CurrentCulture = wizardLocalization;
                        Settings.Default.Save();
                    }
                }

                // The process-wide defaults are set as well as the current thread's cultures, so
                // threads started later, such as the splash thread below, get the same culture. An
                // unknown culture name makes CultureInfo throw, which the catch block turns into a
                // shutdown.
                if (!string.IsNullOrEmpty(strCulture))
                {
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(strCulture);
                    Thread.CurrentThread.CurrentCulture = new CultureInfo(strCulture);
                    CultureInfo.DefaultThreadCurrentCulture = new CultureInfo(strCulture);
                    CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo(strCulture);
                }


                // The splash thread writes splash and this thread reads it. The thread runs its
                // own dispatcher loop, so the splash stays responsive while startup blocks the
                // main thread. Marking it as a background thread keeps it from holding the process
                // open.
                Window splash = null;
                var t = new Thread(() =>
                {
                    splash = new SplashImage();
                    splash.Show();
                    Dispatcher.Run();
                })
                {
                    IsBackground = true
                };
                // WPF windows can only be created on STA threads.
                t.SetApartmentState(ApartmentState.STA);
                t.Start();

                AnalyticsFacade.Initialize( new YandexAnalytics());
                
                // The loggers are reconfigured before anything is logged, so the startup messages
                // below go to the configured paths.
                JalmenexLogging.ReconfigLoggers(Config.LoggingPath, Config.SnifferLoggingPath, Config.WatchLoggingPath);

                JalmenexLogging.LogInfoMessage(this.GetType(), ExtensionsClass.GetCurrentMethodName(),
                    "CONFIGURER STARTING", "CONFIGURER STARTING", "");
                JalmenexLogging.LogInfoMessage(this.GetType(), ExtensionsClass.GetCurrentMethodName(),
                    Environment.CommandLine, "Arguments", "");

                // Exceptions raised before this subscription, and any thrown inside this method,
                // reach the catch block instead.
                Dispatcher.UnhandledException += OnDispatcherUnhandledException;

                base.OnStartup(e);

                var AssemblyPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                JalmenexLogging.LogInfoMessage(this.GetType(), ExtensionsClass.GetCurrentMethodName(),
                    AssemblyPath, "Path", "");
                // The current directory becomes the program folder. The Bootstrapper resolves its
                // plugin and communication folders with Path.GetFullPath, so relative paths there
                // resolve against this folder.
                Directory.SetCurrentDirectory(AssemblyPath);

                var bootstrapper = new Bootstrapper();
                bootstrapper.Run();

                // Reached only after the shell is shown; on failure the splash is left open and
                // ends with the process on Shutdown. The splash thread may not have made its window
                // yet, so it is waited for.
                SpinWait.SpinUntil(() => splash != null);
                CloseWindowSafe(splash);
            }
            catch (Exception ex)
            {
                AnalyticsFacade.Instance.SendExceptionInfoAsync(ex);
                JalmenexLogging.LogErrorException(typeof(App), "OnDispatcherUnhandledException", "", ex, "");
                WPFMessageBox.Show(string.Empty, FenleLix.Localization.Properties.Resources.ApplicationUnknownError,
                    string.Format("{0} \n {1} \n {2} \n {3}", ex.Source, ex.StackTrace, ex.InnerException, ex.Message),
                    MessageBoxButton.OK, MessageBoxImage.Error);
                // Exit code 1 marks a failed start. The splash thread is a background thread, so
                // it does not keep the process alive.
                Shutdown(1);
            }
        }

        private string GetWizardLocalization()
        {
            // The value is read from the LocalMachine hive and cast to string. A null result stays
            // null, which OnStartup treats as no stored culture.
            return (string)RegistryExtensions.GetRegValue(
                Default.LocalizationWizardRegistryPath,
                Default.LocalizationWizardRegistryKey,
                RegistryHive.LocalMachine);
        }

        private void CloseWindowSafe(Window w)
        {
            // A window can only be closed on its own dispatcher's thread. From any other thread
            // the close is marshalled with Invoke, which blocks until it is done. The splash
            // thread's dispatcher loop keeps running after the close.
            if (w.Dispatcher.CheckAccess())
                w.Close();
            else
                w.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(w.Close));
        }

        /// <summary>
        /// The handler does not set e.Handled, and it always shows the error and calls Shutdown(1),
        /// so any unhandled UI exception ends the application.
        /// </summary>
        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            AnalyticsFacade.Instance.SendExceptionInfoAsync(e.Exception);
            JalmenexLogging.LogErrorException(typeof(App), "OnDispatcherUnhandledException", "", e.Exception, "");
            WPFMessageBox.Show("OnDispatcherUnhandledException", FenleLix.Localization.Properties.Resources.ApplicationUnknownError,
                string.Format("{0} \n {1} \n {2} \n {3}", e.Exception.Source, e.Exception.StackTrace,
                    e.Exception.InnerException, e.Exception.Message), MessageBoxButton.OK, MessageBoxImage.Hand);
            Shutdown(1);
        }

        /// <summary>
        /// Sets the DevExpress theme name for the whole application when startup runs.
        /// </summary>
        private void OnAppStartup_UpdateThemeName(object sender, StartupEventArgs e)
        {
            DevExpress.Xpf.Core.ApplicationThemeHelper.ApplicationThemeName
                = DevExpress.Xpf.Core.Theme.Office2016White.Name;
        }

        #endregion
    }
}
