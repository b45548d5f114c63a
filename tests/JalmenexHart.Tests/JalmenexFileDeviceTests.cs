/*
 * Exercises a device built by FileDevices from a file description, talking over the serial line
 * that the shared Lines fixture serves. The tests cover parameter reads and writes, the info and
 * time services, online and conflict checks, and the save-config follow-up. Every test builds its
 * own device on the same fixture, so whatever a test writes into the answering device's memory
 * stays there for later tests. For that reason the clock and save-config tests put back the values
 * they change. Poke sets a value on the answering side without going through the device under
 * test.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;
using CommonFileConfigurationCommunication.Communications;
using CommonFileConfigurationCommunication.Services;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.Services;
using Configurer.CommonObjects.ValueTypes;
using Xunit;

namespace JalmenexHart.Tests
{
    /// <summary>
    /// IClassFixture makes xUnit create one Lines for all tests in this class and dispose it after
    /// the last one.
    /// </summary>
    public class JalmenexFileDeviceTests : IClassFixture<Lines>
    {
        private readonly Lines _lines;

        public JalmenexFileDeviceTests(Lines lines)
        {
            _lines = lines;
        }

        /// <summary>Stores a value in the device stand-in directly, as a write packet to it.</summary>
        private void Poke(string name, byte value)
        {
            // The packet is 0x00, address 16 (the address the save-config test reads back), the
            // 16-bit hash high byte first then low byte, then 1 and the single value byte.
            var hash = JalmenexDevice.JalmenexDeviceStandIn.Hash(name);
            _lines.Jalmenex.Answer(new byte[] {0x00, 16, (byte) (hash >> 8), (byte) hash, 1, value});
        }

        /// <summary>
        /// Single throws if the root catalogue has no parameter of that name, or more than one.
        /// </summary>
        private static Parameter Named(Configurer.CommonObjects.ProjectClasses.Device device, string name) =>
            device.RootParameterCatalogue.Parameters.Single(p => p.Name == name);

        // The device reads its parameters and writes a changed one; a parameter the device
        // does not know comes back failed.
        [Fact]
        public async Task ReadsAndWritesJalmenexParameters()
        {
            // The read covers every parameter. The one the device does not know, "x.un", fails on
            // its own, so the overall status is PartialSuccess rather than a failed read.
            var device = FileDevices.Build(FileDevices.Jalmenex(), _lines.Folder, FileDevices.JalmenexLine(_lines.JalmenexPort));
            var result = await device.ReadParameters();

            Assert.Equal(ReadWriteStatus.PartialSuccess, result.Status);
            Assert.Equal(new[] {"x.un"}, result.FailedParameters.Select(p => p.Name));
            Assert.Equal("MK110-22", Named(device, "dev").Value);
            Assert.Equal(100f, Named(device, "t.in").Value);
            Assert.Equal(500L, Named(device, "a.in").Value);
            Assert.Equal("off", ((EnumValue) Named(device, "r.oe").Value).SelectedValue.Title);
            Assert.Equal(new DateTime(2020, 6, 26, 10, 30, 0), Named(device, "clk").Value);
            var communication = Named(device, "t.in").CommunicationParameters;
            // The communication object on the parameter and the one looked up by its Id must be
            // the same instance.
            Assert.Same(communication, device.GetParameterCommunicationById(((JalmenexParameterCommunication) communication).Id));

            Named(device, "t.in").Value = 25.5f;
            Named(device, "a.in").Value = -3L;
            // Worked numbers: 25.5f is 0x41CC0000 in IEEE 754 single precision, and the device
            // holds it high byte first. -3 as a two-byte signed value is 0xFFFD.
            var written = await device.WriteParameters(new[] {Named(device, "t.in"), Named(device, "a.in")});
            Assert.Equal(ReadWriteStatus.Success, written.Status);
            Assert.Equal(new byte[] {0x41, 0xCC, 0, 0}, _lines.Jalmenex.Value("t.in"));
            Assert.Equal(new byte[] {0xFF, 0xFD}, _lines.Jalmenex.Value("a.in", 2));
        }
    
        // Device information read by the info service the file asks for.
        [Fact]
        public async Task ReadsDeviceInformation()
        {
            var device = FileDevices.Build(FileDevices.Jalmenex(), _lines.Folder, FileDevices.JalmenexLine(_lines.JalmenexPort));
            var info = await device.DeviceCommunication.GetService<IInfoService>().GetDeviceInfo();
            Assert.Equal(new[] {"dev=MK110-22", "ver=V1.05"}, info.MainInfo.Select(i => i.Item1 + "=" + i.Item2));
        }

        // The device clock is read and set through the time service.
        [Fact]
        public async Task ReadsAndSetsTheDeviceClock()
        {
            var device = FileDevices.Build(FileDevices.Jalmenex(), _lines.Folder, FileDevices.JalmenexLine(_lines.JalmenexPort));
            var time = device.DeviceCommunication.GetService<ITimeService>();
            // The clock bytes are saved first so the final SetTime can be checked against them,
            // leaving the clock as the other tests expect.
            var before = _lines.Jalmenex.Value("clk");
            Assert.Equal(new DateTime(2020, 6, 26, 10, 30, 0), (await time.GetTimeInfo()).DateTime);
            await time.SetTime(new DeviceTimeInfo(new DateTime(2021, 1, 2, 3, 4, 5), TimeZoneInfo.Local));
            // The clock is stored as year within the century, month, day, hour, minute, second:
            // 2021-01-02 03:04:05 becomes 21, 1, 2, 3, 4, 5.
            Assert.Equal(new byte[] {21, 1, 2, 3, 4, 5}, _lines.Jalmenex.Value("clk"));
            await time.SetTime(new DeviceTimeInfo(new DateTime(2020, 6, 26, 10, 30, 0), TimeZoneInfo.Local));
            Assert.Equal(before, _lines.Jalmenex.Value("clk"));
        }

        // The online check reads the version, the conflict check tells another device at
        // the address, a silent address is offline, and a write is followed by the save-config
        // parameters. Plain serial settings handed to a service's loader keep it working.
        [Fact]
        public async Task RunsOnlineConflictAndSaveConfigChecks()
        {
            var device = FileDevices.Build(FileDevices.Jalmenex(), _lines.Folder, FileDevices.JalmenexLine(_lines.JalmenexPort));
            // CheckIsOnline also fills Version from the device's reply.
            Assert.Equal(DeviceOnlineStatus.Online, await device.DeviceCommunication.CheckIsOnline());
            Assert.Equal("V1.05", device.DeviceCommunication.Version);

            // Same line and address, but the description names another device, so the answer does
            // not match and the status is OnlineTreeMismatch.
            var other = FileDevices.Build(FileDevices.Jalmenex("TRM-200"), _lines.Folder, FileDevices.JalmenexLine(_lines.JalmenexPort));
            Assert.Equal(DeviceOnlineStatus.OnlineTreeMismatch, await other.DeviceCommunication.CheckIsOnline());
            // Nothing answers at address 17, so the device is Offline.
            var silent = FileDevices.Build(FileDevices.Jalmenex(), _lines.Folder, FileDevices.JalmenexLine(_lines.JalmenexPort, 17));
            Assert.Equal(DeviceOnlineStatus.Offline, await silent.DeviceCommunication.CheckIsOnline());

            var jalmenex = (DeviceJalmenexCommunication) device.DeviceCommunication;
            Assert.Equal(16, jalmenex.GetAddress());
            // "apl" is cleared first so that finding it at 1 after the write proves the write set
            // it.
            Poke("apl", 0);
            // Selects the second possible value; the device stores its index, 1.
            Named(device, "r.oe").Value = new EnumValue(((EnumValue) Named(device, "r.oe").Value).ElementPossibleValues,
                ((EnumValue) Named(device, "r.oe").Value).ElementPossibleValues[1]);
            Assert.Equal(ReadWriteStatus.Success, (await device.WriteParameters(new[] {Named(device, "r.oe")})).Status);
            Assert.Equal(new byte[] {1}, _lines.Jalmenex.Value("r.oe"));
            Assert.Equal(new byte[] {1}, _lines.Jalmenex.Value("apl"));
            // r.oe is returned to 0 so tests that read it as "off" still pass.
            Poke("r.oe", 0);

            // The loader's settings are replaced by plain serial settings for address "16" on the
            // same port, and the info service must still read the device name.
            var info = (ICommunicationRequiredService) jalmenex.GetService<IInfoService>();
            info.Loader.CommunicationSettings = new SerialPortDeviceCommunicationSettings("16", 9600, Parity.None, 8, StopBits.One, _lines.JalmenexPort);
            Assert.Equal("MK110-22", (await ((IInfoService) info).GetDeviceInfo()).MainInfo[0].Item2);
        }
    }
}
