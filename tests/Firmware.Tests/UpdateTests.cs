using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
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
        /// wizard's steps are driven as their views drive them.
        /// </summary>
        private static async Task<FirmwareUpdaterViewModel> OpenWizard(Configurer configurer)
        {
            var main = configurer.Main;
            foreach (var device in main.DevicesWithoutGroup)
                await device.CheckIsOnline();
            main.SelectedDevices = new ObservableCollection<DeviceViewModel>(main.DevicesWithoutGroup);
            var button = main.ServicesDeviceItems.Single(item => item.Title == Resources.UpdateDeviceTxt);
            Assert.True(button.Command.CanExecute(null));
            await ((AsyncCommand) button.Command).ExecuteAsync();
            return (FirmwareUpdaterViewModel) Assert.Single(configurer.Ui.Dialogs);
        }

        /// <summary>The firmware version the device reports when the TCP plug-in reads it.</summary>
        private static async Task<string> Version(MxStandIn standIn) =>
            ((MxDeviceCommunication) (await standIn.Read()).DeviceCommunication).Ver;

        private static async Task<FirmwareDevicesProgressViewModel> Flash(FirmwareUpdaterViewModel wizard)
        {
            ((FirmwareDevicesSelectionViewModel) wizard.FirmwareUpdateContentControl).Load();
            var progress = (FirmwareDevicesProgressViewModel) wizard.FirmwareUpdateContentControl;
            await progress.Load();
            return progress;
        }

        /// <summary>
        /// J36: a manual update of one device from a file picked in the open-file dialog: the Mx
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
    }
}
