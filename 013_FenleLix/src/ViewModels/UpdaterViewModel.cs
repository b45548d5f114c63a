/*
 * Checks for application updates and launches an external updater tool. StartUpdateRoutine probes
 * the update host over plain and secure URLs, builds two loaders (one for a new-release folder,
 * one for the running major.minor folder), reads a config file through each, and shows a
 * notification listing any versions found. Accepting that notification runs StartUpdater, which
 * starts the updater process with a quoted argument string. The loader fields are set only by
 * StartUpdateRoutine, so CheckUpdates depends on it having run first. A JSON settings file,
 * created on first use, can turn the automatic check off.
 */
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using Jalmenex.Common.Tools.Logging;
using Jalmenex.Common.Tools.Serialization;
using FenleLix.Brand.Properties;
using Jalmenex.Updater;
using FenleLix.Classes;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using CommandLine;
using CommandLine.Text;
using DevExpress.Mvvm;

namespace FenleLix.ViewModels
{
    [POCOViewModel]
    public class UpdaterViewModel : ISupportParentViewModel
    {
        /// <summary>
        /// The parent is stored as given, so ParentViewModel holds it until the POCO infrastructure
        /// or a caller replaces it.
        /// </summary>
        public UpdaterViewModel(object parentVm)
        {
            ParentViewModel = parentVm;
        }

        public async Task StartUpdateRoutine()
        {
            // The result is keyed by reachability, and the http form is probed before the https
            // form, so it wins when both answer. With no reachable host First throws, and because
            // this runs before the try block the exception reaches the caller.
            var a = await CheckForAddresses();

            var updatePath = a[true].First();

            // Both loaders download into the system temp folder. For a running version 3.2, the
            // second loader points at "{host}/{AppUpdatePath}/3.2/", so it finds patches within
            // the same minor line.
            _updater = new LoaderOfUpdates(updatePath + "/" + AppInformation.AppUpdatePath + "/" + AppInformation.NewReleasePath + "/",
                                           Path.GetTempPath());

            _updaterCurrentVersion = new LoaderOfUpdates(string.Format("{0}/{1}/{2}.{3}/",
                                                                       updatePath,
                                                                       AppInformation.AppUpdatePath,
                                                                       AppInformation.AppVersion.Major,
                                                                       AppInformation.AppVersion.Minor),
                                                         Path.GetTempPath());

            try
            {
                // The loaders are built before this test, so a disabled check still leaves the
                // fields set.
                if (!CheckIfUpdateEnabled())
                    return;

                // OnlyOnRanToCompletion skips the notification when either check faulted. The
                // skipped continuation is then canceled, so the await throws
                // TaskCanceledException, which falls to the general catch and is logged.
                await CheckUpdates()
                    .ContinueWith(
                        t =>
                        {
                            // Result index 0 is the new-release loader and index 1 is the
                            // current-version loader, in the order passed to WhenAll.
                            if (t.Result.All(res => !res))
                                return;

                            // The notification is created on the UI thread because this
                            // continuation may run on a pool thread.
                            Application.Current.Dispatcher.Invoke(() =>
                                                                  {
                                                                      var sb = new StringBuilder();
                                                                      sb.AppendLine(FenleLix.Localization.Properties.Resources.UpdateVersionsAvailableTxt + " "
                                                                                    + Resources.AppName + @":");

                                                                      // A version line is added only when its loader has
                                                                      // an executable entry and its own flag is true. For
                                                                      // example, Result [false, true] lists only the
                                                                      // current-version line.
                                                                      if (_updater.GetExecutableParameters().FirstOrDefault() != null
                                                                          && t.Result[0])
                                                                      {
                                                                          sb.AppendLine("- " + _updater.GetExecutableParameters().First().Version);
                                                                      }

                                                                      if (_updaterCurrentVersion.GetExecutableParameters().FirstOrDefault() != null
                                                                          && t.Result[1])
                                                                      {
                                                                          sb.AppendLine("- " +
                                                                                        _updaterCurrentVersion.GetExecutableParameters().First().Version);
                                                                      }

                                                                      // ShowAsync is not awaited. The user's answer
                                                                      // reaches OnUpdateCheckComplete, and Accepted starts
                                                                      // the updater.
                                                                      NotificationService.CreateCustomNotification(
                                                                          new NotificationViewModel(
                                                                              FenleLix.Localization.Properties.Resources.UpdateAvailableTitle,
                                                                              sb.ToString(), true))
                                                                                         .ShowAsync()
                                                                                         .ContinueWith(OnUpdateCheckComplete);
                                                                  });
                        }
                        , CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.Current);
            }
            catch (UpdaterException)
            {
                // UpdaterException ends the routine without logging; every other exception is
                // logged.
                return;
            }
            catch (Exception ex)
            {
                JalmenexLogging.LogErrorException(typeof(UpdaterViewModel), "StartUpdateRoutine", "", ex);
            }
        }

        /// <summary>
        /// The host is probed again, so the argument comes from the same reachability order as
        /// StartUpdateRoutine.
        /// </summary>
        public async Task StartUpdater()
        {
            var a = await CheckForAddresses();

            var updatePath = a[true].First();

            try
            {
                var args = Environment.GetCommandLineArgs();
                ParserResult<ConsoleOptions> result = Parser.Default.ParseArguments<ConsoleOptions>(args);

                // The test flag is only overwritten on a successful parse; otherwise it keeps its
                // value from earlier calls.
                if (result is Parsed<ConsoleOptions> parsed)
                    _isTestUpdate = parsed.Value.IsStestUpdate;

                var arguments = "-a " + "\"" + updatePath + "\" " +
                                 "-p " + "\"" + AppInformation.AppUpdatePath + "\" " +
                                 string.Format("-i {0} ", Process.GetCurrentProcess().Id) +
                                 string.Format("-v \"{0}\" ", AppInformation.AppVersion) +
                                 "-n " + "\"" + Resources.AppName + "\" " +
                                 "-h " + "\"" + AppInformation.AppUpdateInfoUrl + "\"" +
                                 " -l " + Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName + " " +
                                 "-c " + "\"" + AppInformation.IsUpdateChackeEnabledFilePath + "\"";

                if (_isTestUpdate)
                    arguments += " -t";

                // Disposing releases only this process handle; the updater keeps running on its
                // own and receives this process id through -i.
                using (Process.Start(AppInformation.UpdaterToolName, arguments))
                {
                }
            }
            catch (Exception)
            {
                // Any failure in parsing or starting shows an error notification. Its result also
                // goes to OnUpdateCheckComplete, so accepting it calls StartUpdater again.
                Application.Current.Dispatcher.Invoke<Task>(() =>
                    NotificationService.CreateCustomNotification(
                        new NotificationViewModel(FenleLix.Localization.Properties.Resources.UpdateLaunchError, string.Empty, false))
                                       .ShowAsync()
                                       .ContinueWith(OnUpdateCheckComplete)
                );
            }
        }

        public object ParentViewModel { get; set; }

        /// <summary>
        /// The container is created once, on first access, and reused for every service lookup.
        /// </summary>
        public IServiceContainer ServiceContainer
        {
            get
            {
                return _serviceContainer ?? (_serviceContainer = new ServiceContainer(this));
            }
        }

        /// <summary>
        /// The service is looked up on every access, not cached. The property is virtual so the
        /// POCO view model machinery can supply it.
        /// </summary>
        public virtual INotificationService NotificationService
        {
            get { return ServiceContainer.GetService<INotificationService>(); }
        }

        /// <summary>
        /// On first run this writes a default UpdateInfo and returns true, whatever that default's
        /// IsAutoCheckEnabled holds. A file that fails to deserialize throws into
        /// StartUpdateRoutine's handlers.
        /// </summary>
        private bool CheckIfUpdateEnabled()
        {
            if (!File.Exists(AppInformation.IsUpdateChackeEnabledFilePath))
            {
                var versionInfo = new UpdateInfo();

                File.WriteAllText(AppInformation.IsUpdateChackeEnabledFilePath,
                                  Serialization.SerializeJson(versionInfo, typeof(UpdateInfo)));
                return true;
            }

            var setting = (UpdateInfo)Serialization.DeserializeJson(File.ReadAllText(AppInformation.IsUpdateChackeEnabledFilePath),
                                                                    typeof(UpdateInfo), typeof(UpdateInfo));
            return setting.IsAutoCheckEnabled;
        }

        private Task<bool[]> CheckUpdates()
        {
            // FromAsync wraps the loader's Begin/End open pair and fetches the file named like the
            // local config file. In this chain a failed open or analysis faults the task and,
            // through WhenAll, the whole check.
            var checkOpenConfig = Task.Factory.FromAsync<string, Stream>(_updater.BeginOpenFile, _updater.EndOpenFile,
                                                               Path.GetFileName(AppInformation.LowLevelConfigFilePath), null)
                .ContinueWith(t => _updater.AnalyzeConfigFile(t.Result))
                .ContinueWith(t => _updater.ExistUpdates(AppDomain.CurrentDomain.BaseDirectory));

            var checkOpenConfigCurVers = Task.Factory.FromAsync<string, Stream>(_updaterCurrentVersion.BeginOpenFile,
                                                                      _updaterCurrentVersion.EndOpenFile,
                                                                      Path.GetFileName(AppInformation.LowLevelConfigFilePath), null)
                .ContinueWith(t =>
                              {
                                  try
                                  {
                                      _updaterCurrentVersion.AnalyzeConfigFile(t.Result);
                                  }
                                  catch (Exception ex)
                                  {
                                      Console.WriteLine(ex);
                                  }
                              }
                )
                .ContinueWith(t => _updaterCurrentVersion.ExistUpdates(AppDomain.CurrentDomain.BaseDirectory));

            return Task.WhenAll(checkOpenConfig, checkOpenConfigCurVers);
        }

        /// <summary>
        /// Accepted starts the updater without awaiting it. The other listed results do nothing. A
        /// faulted notification task makes Result throw AggregateException, which is swallowed. An
        /// unlisted enum value throws ArgumentOutOfRangeException, which the catch does not stop.
        /// </summary>
        private void OnUpdateCheckComplete(Task<NotificationResult> task)
        {
            try
            {
                switch (task.Result)
                {
                    case NotificationResult.Accepted:
                        StartUpdater();
                        break;

                    case NotificationResult.Rejected:
                    case NotificationResult.TimedOut:
                    case NotificationResult.Dropped:
                    case NotificationResult.Unknown:
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (AggregateException)
            {
            }
        }

        private async Task<Dictionary<bool, List<string>>> CheckForAddresses()
        {
            // Replacing "http:" only changes an http URL. If UpdateUrl does not contain "http:",
            // both entries are the same string and it is probed twice.
            string[] hosts = { AppInformation.UpdateUrl, AppInformation.UpdateUrl.Replace("http:", "https:") };

            // Both keys exist up front, so callers can index [true] without a missing-key
            // exception even when every probe fails.
            var results = new Dictionary<bool, List<string>>
            {
                { true, new List<string>() },
                { false, new List<string>() }
            };

            using (var httpClient = new HttpClient())
            {
                // Probes run one after another with a 5-second limit each, so two unreachable
                // hosts cost about 10 seconds.
                httpClient.Timeout = TimeSpan.FromSeconds(5);

                foreach (var host in hosts)
                {
                    try
                    {
                        var response = await httpClient.GetAsync(host);

                        // Only 2xx responses count as reachable. Other status codes and exceptions
                        // are recorded as text under false.
                        if (response.IsSuccessStatusCode)
                        {
                            results[true].Add(host);
                            continue;
                        }

                        results[false].Add($"{host} - Error: {response.StatusCode}");
                    }
                    catch (Exception ex)
                    {
                        results[false].Add($"{host} - Exception: {ex.Message}");
                    }
                }

                return results;
            }
        }

        /// <summary>
        /// The test flag persists across StartUpdater calls.
        /// </summary>
        private bool _isTestUpdate;
        /// <summary>
        /// The loaders are null until StartUpdateRoutine assigns them, and CheckUpdates
        /// dereferences them.
        /// </summary>
        private LoaderOfUpdates _updater;
        private LoaderOfUpdates _updaterCurrentVersion;
        private IServiceContainer _serviceContainer;
    }
}
