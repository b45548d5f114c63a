using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using CommonFileConfigurationCommunication.Communications;
using CommonFileConfigurationCommunication.Factories;
using CommonFileConfigurationCommunication.Services.Firmware;
using Configurer.CommonObjects.DeviceInfoClasses;
using Configurer.CommonObjects.Services;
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
    }
}
