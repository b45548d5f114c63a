using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CommonMxCommunication.Communications;
using DevExpress.Mvvm;
using FenleLix.Localization.Properties;
using FenleLix.ViewModels;
using FenleLix.ViewModels.UpdateFirmwareViewModels;
using Xunit;

namespace Firmware.Tests
{
    public class UpdateTests
    {
        /// <summary>
        /// The ribbon's update button on the selected, online devices opens the update wizard; the
        /// wizard's steps are driven as their views drive them (its views are not written).
        /// </summary>
        internal static async Task<FirmwareUpdaterViewModel> OpenWizard(Configurer configurer)
        {
            var main = configurer.Main;
            foreach (var device in main.DevicesWithoutGroup)
                await device.CheckIsOnline();
            // The selection as the device list sets it, less the main region's view that its change
            // handler builds for the selected devices (a WPF view of their trees).
            Configurer.Set(main, "<SelectedDevices>k__BackingField", new ObservableCollection<DeviceViewModel>(main.DevicesWithoutGroup));
            var button = main.ServicesDeviceItems.Single(item => item.Title == Resources.UpdateDeviceTxt);
            Assert.True(button.Command.CanExecute(null));
            await ((AsyncCommand) button.Command).ExecuteAsync();
            return (FirmwareUpdaterViewModel) Assert.Single(configurer.Ui.Dialogs);
        }

        /// <summary>The firmware version the device reports when the TCP plug-in reads it.</summary>
        private static async Task<string> Version(MxStandIn standIn) =>
            ((MxDeviceCommunication) (await standIn.Read()).DeviceCommunication).Ver;

        internal static Task<FirmwareDevicesProgressViewModel> Flash(FirmwareUpdaterViewModel wizard) => UiThread.Run(async () =>
        {
            ((FirmwareDevicesSelectionViewModel) wizard.FirmwareUpdateContentControl).Load();
            var progress = (FirmwareDevicesProgressViewModel) wizard.FirmwareUpdateContentControl;
            await progress.Load();
            return progress;
        });

        /// <summary>
        /// A manual update of one device from a file picked in the open-file dialog: the Mx
        /// plug-in's firmware service writes the file to the device, the device restarts with it and
        /// answers the ping; read again by the plug-in, it reports the file's version.
        /// </summary>
        [Fact]
        public async Task ADeviceIsUpdatedFromAPickedFile()
        {
            using (var standIn = new MxStandIn())
            {
                var configurer = new Configurer(await standIn.Read());
                var wizard = await OpenWizard(configurer);
                var selection = (FirmwareSelectionViewModel) wizard.FirmwareUpdateContentControl;
                Assert.True(selection.IsFromFile);
                configurer.Ui.PickedFile = MxStandIn.FirmwareFile("1.05");

                await selection.SelectFirmware();
                var progress = await Flash(wizard);

                var updated = Assert.Single(progress.DevicesInUpdate);
                Assert.True(updated.IsUpdatingSuccess, updated.UpdatingResult);
                Assert.Equal(File.ReadAllBytes(configurer.Ui.PickedFile), standIn.Device.Firmware);
                Assert.Equal("1.05", await Version(standIn));
            }
        }
    
        /// <summary>
        /// After the project loads (its devices checked online), the main view model asks each
        /// device's auto-update service for a newer package on the feed.
        /// </summary>
        private static async Task ProjectLoaded(Configurer configurer)
        {
            foreach (var device in configurer.Main.DevicesWithoutGroup)
                await device.CheckIsOnline();
            typeof(MainWindowViewModel).GetMethod("UpdateAvailableFirmware", BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null)
                .Invoke(configurer.Main, null);
            await Configurer.Until(() => configurer.Ui.Notifications.Any());
        }

        private static string FirmwarePackage(string version)
        {
            var feed = Feed.New();
            Feed.Add(feed, "AutoDetection", "ModulesAI", "MX-210", version, "MX-210 v" + version,
                new Dictionary<string, byte[]> {["mx210.fw"] = File.ReadAllBytes(MxStandIn.FirmwareFile(version))});
            return feed;
        }

        /// <summary>
        /// After a project loads: the device on 1.04 is found to need the feed's 1.05 and is
        /// notified, the device already on 1.05 is not.
        /// </summary>
        [Fact]
        public async Task NewFirmwareForAProjectDeviceIsNotifiedAndNoneForACurrentOne()
        {
            // The user's choice of the project's devices only: the other one, which the download and
            // start tests leave set, makes the start's check of the whole feed notify the package too.
            Configurer.Setting("IsNeedToShowProjectDevicesOnly", true);
            FirmwarePackage("1.05");
            using (var old = new MxStandIn())
            using (var current = new MxStandIn("1.05"))
            {
                var configurer = new Configurer(await old.Read(), await current.Read());
                await ProjectLoaded(configurer);

                var main = configurer.Main;
                var toDownload = Assert.Single(main.DevicesToDownload);
                Assert.Same(main.DevicesWithoutGroup[0], toDownload);
                Assert.Equal("1.05", toDownload.PackageToDownload.Version.ToString());
                Assert.Null(main.DevicesWithoutGroup[1].PackageToDownload);
                var notice = Assert.Single(configurer.Ui.Notifications);
                Assert.Equal(("New firmware available", "New firmware is available for these devices:" + Environment.NewLine + "- MX-210" + Environment.NewLine),
                    (notice.Header, notice.Message));
            }
        }

        /// <summary>
        /// Two selected devices on 1.04 with 1.05 on the feed: the wizard offers the newest
        /// version, downloads it and flashes both; both report 1.05, and the wizard ends each with
        /// success: the device answers as the same device and replaces the project's one, online.
        /// </summary>
        [Fact]
        public async Task TwoSelectedDevicesAreUpdatedToTheNewestVersion()
        {
            FirmwarePackage("1.05");
            using (var first = new MxStandIn())
            using (var second = new MxStandIn())
            {
                var configurer = new Configurer(await first.Read(), await second.Read());
                await ProjectLoaded(configurer);
                var wizard = await OpenWizard(configurer);
                var selection = (FirmwareSelectionViewModel) wizard.FirmwareUpdateContentControl;
                Assert.True(selection.IsHighestVersion);

                await selection.SelectFirmware();
                var progress = await Flash(wizard);

                Assert.All(progress.DevicesInUpdate, device =>
                {
                    Assert.False(device.IsUpdatingError, device.UpdatingResult + " " + device.TextOnError);
                    Assert.Equal(Resources.FirmwareAutoUpdate_UpdatingCompleted, device.UpdatingResult);
                    Assert.True(device.DeviceViewModel.Device.IsDeviceOnline);
                });
                Assert.Equal(new[] {"1.05", "1.05"}, configurer.Main.DevicesWithoutGroup.Select(device => ((MxDeviceCommunication) device.Device.DeviceCommunication).Ver));
                Assert.Equal("1.05", await Version(first));
                Assert.Equal("1.05", await Version(second));
            }
        }
    
        /// <summary>
        /// A device whose firmware was changed behind the project (1.04 recorded, 1.03 running,
        /// whose parameters lie elsewhere) is in conflict; the conflict popup's default choice, flashing, opens the wizard on it with
        /// the newest firmware downloaded for it (1.04) selected; after the flash the device is
        /// online and no longer in conflict.
        /// </summary>
        [Fact]
        public async Task AConflictIsResolvedByFlashingTheDownloadedFirmware()
        {
            var feed = FirmwarePackage("1.04");
            new CommonFileConfigurationCommunication.Services.Firmware.FirmwareAutoDownloader()
                .DownloadAutoDetectionPackages(NuGet.PackageRepositoryFactory.Default.CreateRepository(feed).GetPackages().ToList());
            using (var standIn = new MxStandIn())
            {
                var configurer = new Configurer(await standIn.Read());
                standIn.Device.SetMxString(0xF010, "1.03");
                standIn.Device.SetMxProgram(MxStandIn.Program(0x22));
                var main = configurer.Main;
                var device = main.DevicesWithoutGroup.Single();
                Assert.False(await device.CheckIsOnline());
                Assert.True(device.IsConflicted);
                Configurer.Set(main, "<SelectedDevices>k__BackingField", new ObservableCollection<DeviceViewModel> {device});
                main.IsConflictPopupOpen = true;

                await ((AsyncCommand) main.ConflictPopupOkCommand).ExecuteAsync();
                var progress = await Flash((FirmwareUpdaterViewModel) Assert.Single(configurer.Ui.Dialogs));

                Assert.Equal(Resources.FirmwareAutoUpdate_UpdatingCompleted, Assert.Single(progress.DevicesInUpdate).UpdatingResult);
                Assert.Equal(File.ReadAllBytes(MxStandIn.FirmwareFile("1.04")), standIn.Device.Firmware);
                device = main.DevicesWithoutGroup.Single();
                Assert.True(await device.CheckIsOnline());
                Assert.False(device.IsConflicted);
            }
        }
    }
}
