using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using FenleLix;
using FenleLix.ViewModels;
using Jalmenex.Updater;
using UpdateServer;
using Xunit;

namespace ConfigurerProjects.Tests
{
    public class UpdateTests
    {
        private static object Field<T>(T owner, string name) =>
            typeof(T).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);

        /// <summary>
        /// The check the main window starts when it is shown (MainWindowView -> MainWindowViewModel.StartUpdateRoutine
        /// -> its UpdaterViewModel), against the update server stand-in that the setting points at. Its
        /// notice is built on the WPF dispatcher (Dispatcher.Invoke(Action), which Mono's WindowsBase
        /// lacks), so the versions are read from the check's two loaders, which the notice lists.
        /// </summary>
        [Fact]
        public async Task J3_TheUpdateCheckFindsTheVersionsTheUpdateServerOffers()
        {
            var folder = Path.Combine("/tmp/s17b", Guid.NewGuid().ToString("N"));
            var version = AppInformation.AppVersion;
            var line = $"{version.Major}.{version.Minor}";
            // The server's folders: the new release and the running major.minor line, each with its config.cfg.
            foreach (var (release, offered) in new[] {("NewRelease", "9.9.0.0"), (line, line + ".99.0")})
            {
                var dir = Directory.CreateDirectory(Path.Combine(folder, AppInformation.AppUpdatePath, release)).FullName;
                File.WriteAllText(Path.Combine(dir, "FenleLix.exe"), offered);
                File.WriteAllText(Path.Combine(dir, Constants.ConfigFileName),
                    $"File: FenleLix.exe {Hash.ComputeMD5Checksum(Path.Combine(dir, "FenleLix.exe"))} PostExecutable; Version: {offered}" + Environment.NewLine);
            }
            // The folder the installer makes for the program's data, where the check keeps its on/off switch.
            Directory.CreateDirectory(Path.GetDirectoryName(AppInformation.IsUpdateChackeEnabledFilePath));

            using (var server = new UpdateFileServer(folder, 16290))
            {
                var configurer = new Configurer();
                Configurer.UserSettings["UpdateUrl"] = server.BaseAddress.TrimEnd('/');
                try
                {
                    var updater = (UpdaterViewModel) Field<MainWindowViewModel>(configurer.ViewModel, "_updaterVm");
                    await updater.StartUpdateRoutine();

                    Assert.Equal("9.9.0.0", ((LoaderOfUpdates) Field(updater, "_updater")).GetExecutableParameters().Single().Version);
                    Assert.Equal(line + ".99.0", ((LoaderOfUpdates) Field(updater, "_updaterCurrentVersion")).GetExecutableParameters().Single().Version);
                }
                finally
                {
                    Configurer.UserSettings["UpdateUrl"] = "http://updates.example";
                }
            }
        }
    }
}
