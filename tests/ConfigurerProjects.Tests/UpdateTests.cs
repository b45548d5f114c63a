using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using FenleLix;
using FenleLix.Classes;
using FenleLix.ViewModels;
using Jalmenex.Common.Tools.Serialization;
using Jalmenex.Updater;
using UpdateServer;
using Xunit;

namespace ConfigurerProjects.Tests
{
    public class UpdateTests
    {
        private static readonly Version Version = AppInformation.AppVersion;
        private static readonly string Line = $"{Version.Major}.{Version.Minor}";

        /// <summary>
        /// The update server's folder: 9.9.0.0 as the new release (FenleLix.exe and a new Plugins/Notes.txt)
        /// and &lt;line&gt;.99.0 in the running major.minor line.
        /// </summary>
        private static string ServerFolder()
        {
            var folder = Path.Combine("/tmp/s17b", Guid.NewGuid().ToString("N"));
            foreach (var (release, offered) in new[] {(AppInformation.NewReleasePath, "9.9.0.0"), (Line, Line + ".99.0")})
            {
                var dir = Directory.CreateDirectory(Path.Combine(folder, AppInformation.AppUpdatePath, release, "Plugins")).Parent.FullName;
                File.WriteAllText(Path.Combine(dir, "FenleLix.exe"), offered);
                File.WriteAllText(Path.Combine(dir, "Plugins", "Notes.txt"), "notes of " + offered);
                File.WriteAllText(Path.Combine(dir, Constants.ConfigFileName),
                    $"File: FenleLix.exe {Hash.ComputeMD5Checksum(Path.Combine(dir, "FenleLix.exe"))} PostExecutable; Version: {offered}" + Environment.NewLine +
                    $"File: Plugins/Notes.txt {Hash.ComputeMD5Checksum(Path.Combine(dir, "Plugins", "Notes.txt"))}" + Environment.NewLine);
            }
            return folder;
        }

        /// <summary>The configurer, its update address setting pointed at the update server stand-in serving the folder.</summary>
        private static async Task<T> Served<T>(string folder, Func<Configurer, Task<T>> job)
        {
            using (var server = new UpdateFileServer(folder, 16290))
            {
                var configurer = new Configurer();
                Configurer.UserSettings["UpdateUrl"] = server.BaseAddress.TrimEnd('/');
                try
                {
                    return await job(configurer);
                }
                finally
                {
                    Configurer.UserSettings["UpdateUrl"] = "http://updates.example";
                }
            }
        }

        /// <summary>
        /// The check the main window starts when it is shown (MainWindowView -> MainWindowViewModel.StartUpdateRoutine
        /// -> its UpdaterViewModel), with the updater's on/off switch given. Returns the notices shown to the user.
        /// </summary>
        private static async Task<NotificationViewModel[]> Check(bool enabled)
        {
            // The folder the installer makes for the program's data, where the updater keeps the switch.
            Directory.CreateDirectory(Path.GetDirectoryName(AppInformation.IsUpdateChackeEnabledFilePath));
            File.WriteAllText(AppInformation.IsUpdateChackeEnabledFilePath,
                Serialization.SerializeJson(new UpdateInfo {IsAutoCheckEnabled = enabled}, typeof(UpdateInfo)));
            try
            {
                return await Served(ServerFolder(), async configurer =>
                {
                    // MainWindowViewModel.StartUpdateRoutine starts its updater's routine without awaiting it.
                    var updater = (UpdaterViewModel) typeof(MainWindowViewModel).GetField("_updaterVm", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(configurer.ViewModel);
                    await updater.StartUpdateRoutine();
                    return configurer.User.Notifications.Cast<NotificationViewModel>().ToArray();
                });
            }
            finally
            {
                File.Delete(AppInformation.IsUpdateChackeEnabledFilePath);
            }
        }

        [Fact]
        public async Task TheUpdateCheckOffersTheVersionsTheUpdateServerServes()
        {
            var notice = Assert.Single(await Check(true));

            Assert.Equal(FenleLix.Localization.Properties.Resources.UpdateAvailableTitle, notice.Header);
            Assert.Equal(new[] {"- 9.9.0.0", $"- {Line}.99.0"}, notice.Message.Split(new[] {Environment.NewLine}, StringSplitOptions.RemoveEmptyEntries).Skip(1));
        }

        [Fact]
        public async Task TheUpdateCheckTurnedOffInTheUpdaterOffersNothing()
        {
            Assert.Empty(await Check(false));
        }

        /// <summary>
        /// The ribbon's "Update application" (UpdateApplicationButtonViewModel -> UpdaterViewModel.StartUpdater) starts
        /// Updater.exe (the updater's stand-in) from the program's folder, here a copy of the build output, the current
        /// folder as App's start makes it; the updater installs the new release there.
        /// </summary>
        [Fact]
        public async Task TheUpdateCommandInstallsTheNewReleaseIntoTheProgramsFolder()
        {
            var served = ServerFolder();
            var release = Path.Combine(served, AppInformation.AppUpdatePath, AppInformation.NewReleasePath);
            var program = Path.Combine(served, "program");
            foreach (var file in Directory.GetFiles(Configurer.ExeFolder, "*", SearchOption.AllDirectories))
            {
                var copy = program + file.Substring(Configurer.ExeFolder.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            bool Installed(string file)
            {
                try { return File.ReadAllText(Path.Combine(program, file)) == File.ReadAllText(Path.Combine(release, file)); }
                catch (IOException) { return false; }
            }

            await Served(served, configurer =>
            {
                Directory.SetCurrentDirectory(program);
                // StartUpdater parses the program's command line with CommandLineParser, whose help for
                // this test host's arguments wraps at the console's width: 0 under Mono without a terminal,
                // on which it never ends. A program without a console on Windows gets 80.
                CommandLine.Parser.Default.Settings.MaximumDisplayWidth = 80;
                try
                {
                    ProjectTests.Press(configurer.ViewModel.ToolbarFileItems.Single(button => button.Title == FenleLix.Localization.Properties.Resources.UpdateSoftwareTitle));
                    Assert.True(SpinWait.SpinUntil(() => Installed("FenleLix.exe") && Installed("Plugins/Notes.txt"), 30000));
                }
                finally
                {
                    Directory.SetCurrentDirectory(Configurer.ExeFolder);
                }
                return Task.FromResult(true);
            });
        }
    }
}
