using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommonFileConfigurationCommunication.Communications;
using FenleLix.ViewModels;
using HartDevice;
using JalmenexHart.Tests;
using Xunit;
using Resources = FenleLix.Localization.Properties.Resources;

namespace DeviceServices.Tests
{
    public class HartTests
    {
        /// <summary>
        /// The zero adjustment and reboot buttons' view models on a HART device built from its
        /// file, against the HART device stand-in on a serial line; each notifies the result.
        /// </summary>
        [Fact]
        public async Task J29_J30_ZeroAdjustmentAndRebootOfAHartDevice()
        {
            var folder = Path.Combine("/tmp/issue18", System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var line = Path.Combine(folder, "hart");
            var socat = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={line} pty,raw,echo=0,link={line}.device") {UseShellExecute = false});
            try
            {
                for (var i = 0; i < 50 && !(File.Exists(line) && File.Exists(line + ".device")); i++)
                    Thread.Sleep(100);
                File.WriteAllText(Path.Combine(folder, "hart.txt"), string.Join("\n", "polling 0", "manufacturer 0x26", "devicetype 0xE2", "deviceid 0A0B0C",
                    "unit 32", "pv 12.5", "current 4", "upper 100", "lower 0", "damping 0.5", "transfer 0", "alarm 0", ""));
                var hart = new HartDeviceStandIn(Path.Combine(folder, "hart.txt"));
                hart.StartSerial(line + ".device");
                var device = new DeviceViewModel(FileDevices.Build(FileDevices.Hart(), folder,
                    new SerialPortDeviceCommunicationSettings("0", 1200, Parity.Odd, 8, StopBits.One, line)));
                await device.Device.DeviceCommunication.CheckIsOnline();
                var ui = new UiServices();

                await ZeroAdjustmentViewModel.Create(new[] {device}, ui).ZeroAdjust();
                Assert.Equal("0", hart["pv"]);
                var resets = hart.Resets;
                await RebootViewModel.Create(new[] {device}, ui).Reboot();
                Assert.Equal(resets + 1, hart.Resets);
                Assert.Equal(new[] {true, true}, ui.Notifications.Select(n => n.IsPositive));

                hart.Dispose();
                await ZeroAdjustmentViewModel.Create(new[] {device}, ui).ZeroAdjust();
                Assert.False(ui.Notifications.Last().IsPositive);
            }
            finally
            {
                socat.Kill();
            }
        }

        /// <summary>
        /// The communication map of a device built from its file: the protocol's table of the
        /// parameters, shown by DeviceCommunicationViewModel and exported where the user saves it.
        /// </summary>
        [Fact]
        public void J32_CommunicationMapIsShownAndExported()
        {
            var folder = Path.Combine("/tmp/issue18", System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var device = FileDevices.Build(FileDevices.Jalmenex(), folder, FileDevices.JalmenexLine(Path.Combine(folder, "none")));
            var ui = new UiServices {ResultPath = folder};
            var map = new DeviceCommunicationViewModel(device, ui);
            map.ServiceContainer.RegisterService(ui);

            map.SaveCommunications();

            Assert.Equal(device.AllDeviceParameters.Count(p => p.CommunicationParameters != null), map.ParamatersCommunications.Rows.Count);
            var lines = File.ReadAllLines(Path.Combine(folder, ui.Name));
            Assert.Contains(lines, l => l.Contains(device.DeviceName));
            Assert.Contains(lines, l => l.Contains((string) map.ParamatersCommunications.Rows[0][0]));
            Assert.Empty(ui.Notifications);
        }
    }
}
