using System;
using System.IO;
using System.Linq;
using System.Reflection;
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
        /// The check the main window starts when it is shown (MainWindowView -> MainWindowViewModel.StartUpdateRoutine
        /// -> its UpdaterViewModel), against the update server stand-in that the setting points at, with
        /// the updater's on/off switch given. The server offers 9.9.0.0 as the new release and
        /// &lt;line&gt;.99.0 in the running major.minor line. Returns the notices shown to the user.
        /// </summary>
        private static async Task<NotificationViewModel[]> Check(bool enabled)
        {
            var folder = Path.Combine("/tmp/s17b", Guid.NewGuid().ToString("N"));
            foreach (var (release, offered) in new[] {("NewRelease", "9.9.0.0"), (Line, Line + ".99.0")})
            {
                var dir = Directory.CreateDirectory(Path.Combine(folder, AppInformation.AppUpdatePath, release)).FullName;
                File.WriteAllText(Path.Combine(dir, "FenleLix.exe"), offered);
                File.WriteAllText(Path.Combine(dir, Constants.ConfigFileName),
                    $"File: FenleLix.exe {Hash.ComputeMD5Checksum(Path.Combine(dir, "FenleLix.exe"))} PostExecutable; Version: {offered}" + Environment.NewLine);
            }
            // The folder the installer makes for the program's data, where the updater keeps the switch.
            Directory.CreateDirectory(Path.GetDirectoryName(AppInformation.IsUpdateChackeEnabledFilePath));
            File.WriteAllText(AppInformation.IsUpdateChackeEnabledFilePath,
                Serialization.SerializeJson(new UpdateInfo {IsAutoCheckEnabled = enabled}, typeof(UpdateInfo)));

            using (var server = new UpdateFileServer(folder, 16290))
            {
                var configurer = new Configurer();
                Configurer.UserSettings["UpdateUrl"] = server.BaseAddress.TrimEnd('/');
                try
                {
                    // MainWindowViewModel.StartUpdateRoutine starts its updater's routine without awaiting it.
                    var updater = (UpdaterViewModel) typeof(MainWindowViewModel).GetField("_updaterVm", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(configurer.ViewModel);
                    await updater.StartUpdateRoutine();
                    return configurer.User.Notifications.Cast<NotificationViewModel>().ToArray();
                }
                finally
                {
                    Configurer.UserSettings["UpdateUrl"] = "http://updates.example";
                    File.Delete(AppInformation.IsUpdateChackeEnabledFilePath);
                }
            }
        }

        [Fact]
        public async Task J3_TheUpdateCheckOffersTheVersionsTheUpdateServerServes()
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
    }
}
