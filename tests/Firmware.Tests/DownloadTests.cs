/*
 * Exercises the firmware download flow of the configurer without a window. A package feed is
 * prepared, a Configurer is built, the ribbon's firmware button opens the download dialog, the
 * loading page is started by hand, and the table page's Load installs the packages. Each test then
 * checks the files under the Default configuration and firmware paths and that the protocol
 * plug-ins list the new configurations. The steps must run in this order: the dialog's content
 * control is replaced once the feed check ends, and the table page exists only after that.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FenleLix.Localization.Properties;
using FenleLix.ViewModels.UpdateFirmwareViewModels.FirmwareDownloadViewModels;
using FenleLix.ViewModels.UpdateFirmwareViewModels.FirmwareDownloadViewModels.AvailableFirmwareContentViewModels;
using Jalmenex.Configuration;
using Xunit;

namespace Firmware.Tests
{
    public class DownloadTests
    {
        /// <summary>
        /// After the check at start, the ribbon's firmware download button opens the download dialog; its loading page
        /// (OnLoaded, as the view calls it) checks the feed and lists the new package; Load installs
        /// it into the Mx configuration and firmware folders, marks it installed, drops it from the
        /// pending lists, and the Mx plug-in lists the new configuration after its refresh.
        /// </summary>
        [Fact]
        public async Task NewPackageIsDownloadedIntoTheConfigurationFoldersAndListedByThePlugin()
        {
            var id = Guid.NewGuid();
            var feed = Feed.New();
            // One package with two files; its category and folder name decide where the files land
            // on disk.
            Feed.Add(feed, "AutoDetection", "ModulesDO", id, "1.2.0", "MU-110 v1.2", new Dictionary<string, byte[]>
            {
                ["program.bin"] = new byte[] {1, 2, 3},
                ["mu110.fw"] = new byte[] {4, 5, 6}
            });
            // Written before the Configurer is created, so the new instance starts with it.
            Configurer.Setting("IsNeedToShowProjectDevicesOnly", false);
            var configurer = new Configurer();
            var main = configurer.Main;
            var mx = configurer.Plugins.Single(plugin => plugin.Title == FenleLix.Brand.Properties.Resources.MxProtocolName);
            // Proves the package is not listed yet, so its listing at the end can only come from
            // the download.
            Assert.DoesNotContain(mx.DeviceConfigurations, configuration => configuration.Id == id.ToString());

            // Waits for the start-up check to post its notification before the button is used.
            await Configurer.Until(() => configurer.Ui.Notifications.Any());

            var button = main.ServicesDeviceItems.Single(item => item.Title == Resources.FirmwareAutoUpdate_BtnTxt);
            // Cast to DevExpress AsyncCommand so the test can await ExecuteAsync instead of firing
            // Execute and moving on.
            await ((DevExpress.Mvvm.AsyncCommand) button.Command).ExecuteAsync();
            // Exactly one dialog must have been shown, and it must be the firmware downloader.
            Assert.Same(main.FirmwareDownloader, Assert.Single(configurer.Ui.Dialogs));
            var dialog = (AvailableFirmwareViewModel) main.FirmwareDownloader.FirmwareDownloaderContentControl;
            ((LoadingContentViewModel) dialog.AvailableFirmwareContentControl).OnLoaded();
            // The loading page replaces the content control when the feed check is done, so the
            // wait compares references.
            await Configurer.Until(() => main.FirmwareDownloader.FirmwareDownloaderContentControl != dialog);

            // Read again, because the earlier reference is the page that was replaced.
            dialog = (AvailableFirmwareViewModel) main.FirmwareDownloader.FirmwareDownloaderContentControl;
            var table = (TableContentViewModel) dialog.AvailableFirmwareContentControl;
            // The table names each package by its id, while the feed's title appears as
            // LocalizedName.
            var firmware = table.Firmwares.Single(info => info.Name == id.ToString());
            Assert.Equal("MU-110 v1.2", firmware.LocalizedName);
            await dialog.Load();

            Assert.True(firmware.IsInstalled);
            // Configuration files go under the category, then id.version, then version.
            var configuration = Path.Combine(Default.AutoDetectionDevicesConfigurationPath, "ModulesDO", $"{id}.1.2.0", "1.2.0");
            Assert.Equal(new byte[] {1, 2, 3}, File.ReadAllBytes(Path.Combine(configuration, "program.bin")));
            // Firmware files go under the category, then the id, then id.version, next to the
            // downloaded nupkg.
            var firmwareFolder = Path.Combine(Default.AutoDetectionFirmwareFilesPath, "ModulesDO", id.ToString(), $"{id}.1.2.0");
            Assert.Equal(new byte[] {4, 5, 6}, File.ReadAllBytes(Path.Combine(firmwareFolder, "mu110.fw")));
            Assert.True(File.Exists(Path.Combine(firmwareFolder, $"{id}.1.2.0.nupkg")));
            var listed = Assert.Single(mx.DeviceConfigurations, listedConfiguration => listedConfiguration.Id == id.ToString());
            Assert.Equal("MU-110 v1.2", listed.Name);
            Assert.Equal("1.2.0", listed.Version);
            // An installed package is no longer pending.
            Assert.Empty(main.FirmwareDownloader.NewPackagesToInstall);
        }

        /// <summary>
        /// For file-configuration devices: a Jalmenex and a Modbus package on the feed are
        /// downloaded by the dialog into their configuration folders; after the downloaders'
        /// refresh the file-configuration plug-in (034) and the offline plug-in (024) list both.
        /// </summary>
        [Fact]
        public async Task FileConfigurationPackagesAreListedByTheFileAndOfflinePluginsAfterTheDownload()
        {
            var jalmenex = Guid.NewGuid();
            var modbus = Guid.NewGuid();
            var feed = Feed.New();
            // The Jalmenex package brings a firmware file; the Modbus package has none.
            Feed.Add(feed, "Jalmenex", "Controllers", jalmenex, "2.1.0", "PR200 v2.1", new Dictionary<string, byte[]> {["pr200.exe"] = new byte[] {7}});
            Feed.Add(feed, "Modbus", "Modules", modbus, "1.1.0", "MV210 v1.1");
            Configurer.Setting("IsNeedToShowProjectDevicesOnly", false);
            var configurer = new Configurer();
            var main = configurer.Main;
            var file = configurer.Plugins.OfType<FileConfigurationCommunication.MainCommunication>().Single();
            // global:: is needed because inside this namespace Configurer resolves to the test's
            // Configurer class, not to the library namespace.
            var offline = configurer.Plugins.OfType<global::Configurer.CommonObjects.CommunicationClasses.IOfflineCommunication>().Single();
            Assert.DoesNotContain(file.DeviceConfigurations, configuration => configuration.Id == jalmenex.ToString());
            await Configurer.Until(() => configurer.Ui.Notifications.Any());

            var button = main.ServicesDeviceItems.Single(item => item.Title == Resources.FirmwareAutoUpdate_BtnTxt);
            await ((DevExpress.Mvvm.AsyncCommand) button.Command).ExecuteAsync();
            var dialog = (AvailableFirmwareViewModel) main.FirmwareDownloader.FirmwareDownloaderContentControl;
            ((LoadingContentViewModel) dialog.AvailableFirmwareContentControl).OnLoaded();
            await Configurer.Until(() => main.FirmwareDownloader.FirmwareDownloaderContentControl != dialog);
            dialog = (AvailableFirmwareViewModel) main.FirmwareDownloader.FirmwareDownloaderContentControl;
            await dialog.Load();

            // The Jalmenex configuration is stored as a file named after the package title.
            Assert.True(File.Exists(Path.Combine(Default.JalmenexDevicesConfigurationPath, "Controllers", $"{jalmenex}.2.1.0", "2.1.0", "PR200 v2.1.owencfg")));
            // Unlike the MU-110 case, this firmware folder has no separate id level: the category,
            // then id.version.
            Assert.True(File.Exists(Path.Combine(Default.JalmenexFirmwareFilesPath, "Controllers", $"{jalmenex}.2.1.0", "pr200.exe")));
            // Both packages must appear exactly once in the file plug-in with the feed's title and
            // version, and also in the offline plug-in.
            foreach (var (id, name, version) in new[] {(jalmenex, "PR200 v2.1", "2.1.0"), (modbus, "MV210 v1.1", "1.1.0")})
            {
                var listed = Assert.Single(file.DeviceConfigurations, configuration => configuration.Id == id.ToString());
                Assert.Equal((name, version), (listed.Name, listed.Version));
                Assert.Contains(offline.DeviceConfigurations, configuration => configuration.Id == id.ToString());
            }
        }
    }
}
