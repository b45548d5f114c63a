/*
 * Runs device view models and services against simulated devices, checking both what the device
 * received and what the user was notified of. Two tests start socat to link two pseudo terminals,
 * then attach the simulated device to one end and the configurer's communication to the other.
 * They kill socat in finally. Devices are built from their files into a per-test folder. The
 * communication map test needs no working line, because it only reads the device description.
 */
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommonFileConfigurationCommunication.Communications;
using DevExpress.Mvvm.POCO;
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
        public async Task ZeroAdjustmentAndRebootOfAHartDevice()
        {
            // A fresh folder per test keeps the links, the device file and any exported files
            // apart from other runs.
            var folder = Path.Combine("/tmp/DeviceServices.Tests", System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var line = Path.Combine(folder, "hart");
            // socat links two raw pseudo terminals with echo off and names their ends line and
            // line.device.
            var socat = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={line} pty,raw,echo=0,link={line}.device") {UseShellExecute = false});
            try
            {
                // socat creates the links asynchronously; this waits up to 50 × 100 ms = 5 s for
                // both, then goes on anyway.
                for (var i = 0; i < 50 && !(File.Exists(line) && File.Exists(line + ".device")); i++)
                    Thread.Sleep(100);
                // Key-value lines the HART device loads at start; the trailing empty string ends
                // the file with a newline.
                File.WriteAllText(Path.Combine(folder, "hart.txt"), string.Join("\n", "polling 0", "manufacturer 0x26", "devicetype 0xE2", "deviceid 0A0B0C",
                    "unit 32", "pv 12.5", "current 4", "upper 100", "lower 0", "damping 0.5", "transfer 0", "alarm 0", ""));
                var hart = new HartDeviceStandIn(Path.Combine(folder, "hart.txt"));
                // The simulated device serves the .device end while the configurer talks on the
                // other.
                hart.StartSerial(line + ".device");
                var device = new DeviceViewModel(FileDevices.Build(FileDevices.Hart(), folder,
                    new SerialPortDeviceCommunicationSettings("0", 1200, Parity.Odd, 8, StopBits.One, line)));
                // Connects once before the commands run; the result is not asserted.
                await device.Device.DeviceCommunication.CheckIsOnline();
                var ui = new UiServices();

                // Zero adjustment must move the device's pv from 12.5 to 0.
                await ZeroAdjustmentViewModel.Create(new[] {device}, ui).ZeroAdjust();
                Assert.Equal("0", hart["pv"]);
                // The count is taken before the reboot, so the assert holds whatever the device
                // counted at start.
                var resets = hart.Resets;
                await RebootViewModel.Create(new[] {device}, ui).Reboot();
                Assert.Equal(resets + 1, hart.Resets);
                // One positive notification each for zero adjustment and reboot, in that order.
                Assert.Equal(new[] {true, true}, ui.Notifications.Select(n => n.IsPositive));

                // With the device disposed, nothing answers on the line, so a third zero
                // adjustment must end in a negative notification.
                hart.Dispose();
                await ZeroAdjustmentViewModel.Create(new[] {device}, ui).ZeroAdjust();
                Assert.False(ui.Notifications.Last().IsPositive);
            }
            finally
            {
                // Killing socat removes the pseudo terminals even when an assert fails.
                socat.Kill();
            }
        }

        /// <summary>
        /// The communication map of a device built from its file: the protocol's table of the
        /// parameters, shown by DeviceCommunicationViewModel as its ribbon button makes it and
        /// exported where the user saves it, the save dialog registered as its view registers it;
        /// a cancelled dialog writes nothing.
        /// </summary>
        [Fact]
        public void CommunicationMapIsShownAndExported()
        {
            var folder = Path.Combine("/tmp/DeviceServices.Tests", System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The line names a path that does not exist; building and showing the map read only
            // the device file.
            var device = FileDevices.Build(FileDevices.Jalmenex(), folder, FileDevices.JalmenexLine(Path.Combine(folder, "none")));
            var ui = new UiServices();
            // ViewModelSource.Create makes the DevExpress POCO subclass, which implements
            // ISupportServices, so the save dialog can be registered on it.
            var map = ViewModelSource.Create(() => new DeviceCommunicationViewModel(device, ui));
            ((DevExpress.Mvvm.ISupportServices) map).ServiceContainer.RegisterService(ui);

            // ResultPath is still unset, so the dialog gives back no folder.
            map.SaveCommunications();
            Assert.False(File.Exists(Path.Combine(folder, ui.Name)));
            ui.ResultPath = folder;
            map.SaveCommunications();

            // There is one row per device parameter that has communication parameters; parameters
            // without them are left out of the table.
            Assert.Equal(device.AllDeviceParameters.Count(p => p.CommunicationParameters != null), map.ParamatersCommunications.Rows.Count);
            var lines = File.ReadAllLines(Path.Combine(folder, ui.Name));
            // The export must hold the device name, the last protocol information entry and the
            // first cell of the first row.
            Assert.Contains(lines, l => l.Contains(device.DeviceName));
            Assert.Contains(lines, l => l.Contains(map.DeviceProtocolInformation.Last().Item1));
            Assert.Contains(lines, l => l.Contains((string) map.ParamatersCommunications.Rows[0][0]));
            // An empty notification list means the export reported no error.
            Assert.Empty(ui.Notifications);
        }

        /// <summary>
        /// Device information of a Jalmenex device against its stand-in, as DeviceViewModel.ShowDeviceInfo
        /// hands it to DeviceInfoViewModel (shown in a WPF dialog), refreshed by the window's command;
        /// and the device clock read and the PC's time written through its time service.
        /// </summary>
        [Fact]
        public async Task DeviceInfoAndClockOfAJalmenexDevice()
        {
            var folder = Path.Combine("/tmp/DeviceServices.Tests", System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var line = Path.Combine(folder, "jalmenex");
            var socat = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={line} pty,raw,echo=0,link={line}.device") {UseShellExecute = false});
            try
            {
                for (var i = 0; i < 50 && !(File.Exists(line) && File.Exists(line + ".device")); i++)
                    Thread.Sleep(100);
                // Hex-coded values the device loads; the asserts below read back the model,
                // version and clock the device reports from them.
                File.WriteAllText(Path.Combine(folder, "jalmenex.txt"), string.Join("\n", "dev 4D4B3131302D3232", "ver 56312E3035",
                    "r.oe 00", "t.in 42C80000", "a.in:2 01F4", "clk 14061A0A1E00", "apl 00", ""));
                var standIn = new JalmenexDevice.JalmenexDeviceStandIn(Path.Combine(folder, "jalmenex.txt"), 16);
                standIn.StartSerial(line + ".device");
                var device = FileDevices.Build(FileDevices.Jalmenex(), folder, FileDevices.JalmenexLine(line));
                // The info service comes from the device's communication; the view model gets the
                // first reading plus a delegate for refreshes.
                var service = device.DeviceCommunication.GetService<Configurer.CommonObjects.Services.IInfoService>();

                var first = await service.GetDeviceInfo();
                // UpdateCommand calls this delegate, so every refresh asks the device again.
                System.Func<Task<Configurer.CommonObjects.Services.DeviceInfo>> update = async () => await service.GetDeviceInfo();
                var info = ViewModelSource.Create(() => new DeviceInfoViewModel(first, update, device.DeviceCommunication.Address));
                Assert.Contains(info.MainInfo, row => row.Item2 == "MK110-22");
                Assert.Contains(info.MainInfo, row => row.Item2 == "V1.05");
                // A refresh replaces MainInfo, and the model row must still be there afterwards.
                await ((DevExpress.Mvvm.AsyncCommand) info.UpdateCommand).ExecuteAsync();
                Assert.Contains(info.MainInfo, row => row.Item2 == "MK110-22");

                var clock = device.DeviceCommunication.GetService<Configurer.CommonObjects.Services.ITimeService>();
                // The clock read back must equal the value loaded from the file.
                Assert.Equal(new System.DateTime(2020, 6, 26, 10, 30, 0), (await clock.GetTimeInfo()).DateTime);
                var now = new System.DateTime(2026, 12, 13, 12, 40, 5);
                // A fixed time keeps the assert exact; writing it and reading it back checks the
                // round trip through the device.
                await clock.SetTime(new Configurer.CommonObjects.Services.DeviceTimeInfo(now, System.TimeZoneInfo.Local));
                Assert.Equal(now, (await clock.GetTimeInfo()).DateTime);
            }
            finally
            {
                socat.Kill();
            }
        }
    }
}
