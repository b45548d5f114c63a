using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using CommonFileConfigurationCommunication.Communications;
using CommonFileConfigurationCommunication.Factories;
using CommonFileConfigurationCommunication.Services.Firmware;
using Configurer.CommonObjects.DeviceInfoClasses;
using Configurer.CommonObjects.Services;
using CommonFileConfigurationCommunication.Communications.Timeouts;
using FenleLix.ViewModels.UpdateFirmwareViewModels;
using Jalmenex.CommonConfiguration.NodeOptions;
using JalmenexDevice;
using Jalmenex.CommonConfiguration;
using Jalmenex.CommonConfiguration.Communications.JalmenexDataType;
using Jalmenex.CommonConfiguration.Services;
using OwenioNet.Types;
using Xunit;
using FirmwareLocalUpdateService = CommonFileConfigurationCommunication.Services.Firmware.FirmwareLocalUpdateService;

namespace Firmware.Tests
{
    public class JalmenexUpdateTests
    {
        private sealed class Progress : IProgress<int>
        {
            public readonly List<int> Values = new List<int>();
            public void Report(int value) => Values.Add(value);
        }

        /// <summary>
        /// A Jalmenex device whose file names the PR200 firmware service gets the local update
        /// service from the factory; the picked firmware (the loader program, here a script) is run
        /// by the PR200 loader on the device's port, and its progress reaches the wizard's reporter.
        /// </summary>
        [Fact]
        public async System.Threading.Tasks.Task AJalmenexDeviceIsUpdatedThroughThePr200Loader()
        {
            var folder = Path.Combine(Path.GetTempPath(), "jalmenex-fw-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var config = DeviceConfiguration.CreateJalmenexDevice("PR200");
            config.Nodes.Add(DeviceConfiguration.CreateJalmenexParameter("dev", "dev", new Ascii(8), 1));
            config.Services.Add(new FirmwarePr200Service {Name = "Firmware", FirmwareCategory = "PR200"});
            var device = DeviceFactory.CreateDevice(config,
                new JalmenexSerialPortDeviceCommunicationSettings("16", 115200, Parity.None, 8, StopBits.One, "/dev/ttyPR200", AddressLengthType.Bits8),
                new List<AdditionalStatus>(), "Test");

            var service = Assert.IsType<FirmwareLocalUpdateService>(device.DeviceCommunication.GetService<IFirmwareUpdateService>());
            Assert.Equal("PR200", service.ContentFirmwareUpdate.FirmwareCategory);
            var written = Path.Combine(folder, "written");
            var loader = Path.Combine(folder, "pr200.exe");
            File.WriteAllText(loader, "#!/bin/sh\n[ \"$1 $2\" = \"/silent /portname:/dev/ttyPR200\" ] || { echo \"bad arguments $*\" >&2; exit 1; }\n" +
                                      $"echo progressMaxValue=200\necho progressValue=0\necho progressValue=100\necho progressValue=200\necho \"$2\" > {written}\n");
            Process.Start("chmod", "+x " + loader).WaitForExit();
            service.ContentFirmwareUpdate.SelectedFirmware = new FirmwareContentFile("PR200 v2", loader, true);

            var progress = new Progress();
            Assert.True(await service.UpdateFirmware(progress));
            Assert.Equal(new[] {0, 50, 100}, progress.Values);
            Assert.Equal("/portname:/dev/ttyPR200", File.ReadAllText(written).Trim());
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// A PR200 (firmware 1.0) on a serial line is updated by the wizard from a picked loader
        /// program (here a script writing the Series200 loader's frames to the port it is given):
        /// the device takes firmware 2.0, restarts and answers on the line with it, and the wizard
        /// counts the update a success. (Its last step replaces the project's device by the one the
        /// file-configuration plug-in reads again on the device's port; that plug-in lists the ports
        /// through WMI, which Mono does not implement, so the step is left out of these asserts.)
        /// </summary>
        [Fact]
        public async System.Threading.Tasks.Task AJalmenexDeviceIsUpdatedThroughTheWizard()
        {
            var folder = Path.Combine("/tmp/s19", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var port = Path.Combine(folder, "pr200");
            var socat = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={port} pty,raw,echo=0,link={port}.device") {UseShellExecute = false});
            for (var n = 0; n < 50 && !(File.Exists(port) && File.Exists(port + ".device")); n++)
                Thread.Sleep(100);
            File.WriteAllText(Path.Combine(folder, "pr200.txt"), "dev 5052323030\nver 312E30\n"); // "PR200", "1.0"
            var standIn = new JalmenexDeviceStandIn(Path.Combine(folder, "pr200.txt"));
            standIn.StartSerial(port + ".device", 115200);
            new JalmenexReadWriteTimeout {Value = 1000}.SaveChanges();
            try
            {
                var config = DeviceConfiguration.CreateJalmenexDevice("PR200");
                var dev = DeviceConfiguration.CreateJalmenexParameter("dev", "dev", new Ascii(5), 1);
                dev.Options.AddRange(new NodeOption[] {new OnlineCheckOption(), new ConflictCheckOption()});
                dev.DefaultValue = "PR200";
                var ver = DeviceConfiguration.CreateJalmenexParameter("ver", "ver", new Ascii(3), 2);
                ver.Options.AddRange(new NodeOption[] {new OnlineCheckOption(), new VersionInfoOption()});
                config.Nodes.AddRange(new Jalmenex.CommonConfiguration.TreeNodes.Node[] {dev, ver});
                config.Services.Add(new FirmwarePr200Service {Name = "Firmware", FirmwareCategory = "PR200"});
                var device = DeviceFactory.CreateDevice(config,
                    new JalmenexSerialPortDeviceCommunicationSettings("1", 115200, Parity.None, 8, StopBits.One, port, AddressLengthType.Bits8),
                    new List<AdditionalStatus>(), "Test");
                var configurer = new Configurer(device);
                var wizard = await UpdateTests.OpenWizard(configurer);
                var selection = (FirmwareSelectionViewModel) wizard.FirmwareUpdateContentControl;
                Assert.True(selection.IsFromFile);
                configurer.Ui.PickedFile = Loader(folder, "FIRMWARE 2.0 PR200 build 7 ........");

                await selection.SelectFirmware();
                var progress = await UpdateTests.Flash(wizard);

                var updated = Assert.Single(progress.DevicesInUpdate);
                Assert.True(updated.IsUpdatingSuccess, updated.UpdatingResult);
                Assert.True(progress.IsNextAvailable);
                Assert.StartsWith("FIRMWARE 2.0", Encoding.ASCII.GetString(standIn.Firmware));
                Assert.Equal(1, standIn.FirmwareWrites);
                Assert.True(device.IsDeviceOnline);
                Assert.Equal("2.0", device.DeviceCommunication.Version);
            }
            finally
            {
                standIn.Dispose();
                socat.Kill();
            }
        }

        /// <summary>
        /// The loader program: a script that puts the device into its loader (a write to parameter
        /// 53570), writes the image in loader frames ('#', hex of offset and data with CRC, 'U'),
        /// reading each answer, and reports its progress as the PR200 loader does.
        /// </summary>
        private static string Loader(string folder, string image)
        {
            string Frame(byte[] packet, char end) => JalmenexDeviceStandIn.ToWire(packet).TrimEnd('\r') + end;
            var bytes = Encoding.ASCII.GetBytes(image);
            var script = new StringBuilder($"#!/bin/sh\nport=${{2#/portname:}}\nexec 3<>\"$port\"\necho progressMaxValue={(bytes.Length + 15) / 16}\necho progressValue=0\n");
            script.Append($"printf '%s\\r' '{Frame(new byte[] {0, 1, 0xD1, 0x42, 1, 1}, '\r').TrimEnd('\r')}' >&3\nhead -c 18 <&3 >/dev/null\n");
            for (var offset = 0; offset < bytes.Length; offset += 16)
            {
                var packet = new[] {(byte) 0, (byte) 0, (byte) 0, (byte) offset}.Concat(bytes.Skip(offset).Take(16)).ToArray();
                script.Append($"printf '%s' '{Frame(packet, 'U')}' >&3\nhead -c 16 <&3 >/dev/null\necho progressValue={offset / 16 + 1}\n");
            }
            var path = Path.Combine(folder, "pr200.exe");
            File.WriteAllText(path, script.ToString());
            Process.Start("chmod", "+x " + path).WaitForExit();
            return path;
        }
    }
}
