/*
 * Drives the file-configuration plug-in MainCommunication end to end against one Bench shared by
 * the class. It covers MEF discovery from the configurer's build output, the list of descriptions,
 * manual and automatic device search, address scans, opening a description offline, and swapping a
 * device's communication for the live line. Most tests start from Bench.Plugin() or Manual and set
 * the settings panel and FindViewModel first. Only then do they call the search or update methods,
 * which read the address, speed and mode from those view models at call time: changing the address
 * between two calls changes the result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.ProjectClasses;
using FileConfigurationCommunication;
using Xunit;

namespace FileConfig.Tests
{
    /// <summary>
    /// IClassFixture gives every test in the class the same Bench instance, so its channel and
    /// ports are created once for the whole class rather than per test.
    /// </summary>
    public class FileConfigTests : IClassFixture<Bench>
    {
        private readonly Bench _bench;

        public FileConfigTests(Bench bench)
        {
            _bench = bench;
        }

        /// <summary>
        /// Parameter names in the device's own order, so comparing with an array also checks that
        /// order.
        /// </summary>
        private static string[] Names(Device device) => device.AllDeviceParameters.Select(p => p.Name).ToArray();

        /// <summary>
        /// Single throws when the name is missing or appears twice, which fails the test instead of
        /// yielding a wrong value.
        /// </summary>
        private static object ValueOf(Device device, string name) => device.AllDeviceParameters.Single(p => p.Name == name).Value;

        /// <summary>Manual mode with the description of the given version chosen in the settings panel.</summary>
        private static MainCommunication Manual(string version, string address = "5")
        {
            var plugin = Bench.Plugin();
            plugin.CommonViewModel.IsManualSetMode = true;
            // Single fails unless exactly one MV110 description of that version is listed; the
            // address defaults to 5, the one that answers in these tests, while 7 does not.
            plugin.CommonViewModel.SelectedConfigurationToAdd = plugin.CommonViewModel.DeviceConfigs.Single(c => c.Name == "MV110" && c.Version == version);
            plugin.FindViewModel.DeviceAddress = address;
            return plugin;
        }

        [Fact]
        public void MefFindsExactlyOneProtocolInTheConfigurersCommunicationsFolder()
        {
            // The path climbs from the test's base directory to the configurer's Debug net48
            // output, so the configurer must be built before this test runs.
            var folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../013_FenleLix/bin/Debug/net48/Communications");
            // The catalog takes only FileConfigurationCommunication.dll, so other assemblies in
            // the folder cannot add exports.
            var container = new CompositionContainer(new DirectoryCatalog(folder, "FileConfigurationCommunication.dll"));

            // Single fails both when no ICommunication export is found and when more than one is.
            Assert.IsType<MainCommunication>(container.GetExportedValues<ICommunication>().Single());
        }

        [Fact]
        public void ListsEachDescriptionWithTheNameOfItsCatalogue()
        {
            var plugin = Bench.Plugin();

            // Sorting by name then version makes the check independent of the order in which the
            // plug-in lists its descriptions.
            var listed = plugin.DeviceConfigurations.Cast<FileDeviceConfiguration>()
                .Select(c => (c.Name, c.Version, c.Category, c.FilePath)).OrderBy(c => c.Name).ThenBy(c => c.Version).ToList();

            Assert.Equal(new[]
            {
                ("MV110", "1.0", "Analog input modules", Descriptions.PathOf("ModulesAI", "MV110", "1.0")),
                ("MV110", "2.0", "Analog input modules", Descriptions.PathOf("ModulesAI", "MV110", "2.0")),
                ("PD100", "1.0", "Sensors", Descriptions.PathOf("Sensors", "PD100", "1.0"))
            }, listed);
        }

        [Fact]
        public async Task FindsTheDeviceWithTheChosenDescriptionAndLineSettingsAndNothingWhereNothingAnswers()
        {
            var plugin = Manual("2.0");
            var speed = plugin.CommonViewModel.SpeedSettings;
            // The 9600 entry is picked from the offered values, and the same baud rate must
            // reappear in the found device's serial settings.
            speed.SelectedValue = speed.PossibleValues.Single(v => Equals(v.Value, 9600));

            var device = await plugin.FindDeviceAsync(_bench.Channel, "", CancellationToken.None);

            Assert.Equal("MV110", device.DeviceName);
            Assert.True(device.IsDeviceOnline);
            Assert.False(device.IsDeviceConflict);
            Assert.Equal((2UL, 110UL, 3UL), (ValueOf(device, "Firmware"), ValueOf(device, "Device type"), ValueOf(device, "Hysteresis")));
            Assert.Equal(9600, ((SerialCommunicationSettings) device.DeviceCommunication.GetCommunicationSettings()).BaudRate);

            // Only the address changes; nothing answers at 7, so the search returns null instead
            // of throwing.
            plugin.FindViewModel.DeviceAddress = "7";
            Assert.Null(await plugin.FindDeviceAsync(_bench.Channel, "", CancellationToken.None));
        }

        [Fact]
        public async Task AutoModeTriesEveryDescription()
        {
            var plugin = Bench.Plugin();
            // IsManualSetMode is left unset, so the search has to try the listed descriptions
            // itself to recognise the device at 5.
            plugin.FindViewModel.DeviceAddress = "5";

            var device = await plugin.FindDeviceAsync(_bench.Channel, "", CancellationToken.None);

            Assert.Equal("MV110", device.DeviceName);
            Assert.Contains("Hysteresis", Names(device));
        }

        [Fact]
        public async Task TakesTheDescriptionVersionThatMatchesTheFirmware()
        {
            var plugin = Manual("1.0");

            var device = await plugin.FindDeviceAsync(_bench.Channel, "", CancellationToken.None);

            // Although 1.0 was chosen, the device reports firmware 2 and the result has the same
            // four parameters as the 2.0 description opened offline.
            Assert.Equal(new[] {"Firmware", "Device type", "Setpoint", "Hysteresis"}, Names(device));
            Assert.Equal(3UL, ValueOf(device, "Hysteresis"));
        }

        [Fact]
        public async Task ScansAnAddressRangeAndReportsEachDeviceFound()
        {
            var plugin = Manual("2.0");
            // The range 4 to 6 holds the answering address 5, so exactly one device is expected.
            plugin.AddressStart = 4;
            plugin.AddressEnd = 6;
            var reported = new List<Device>();

            // SyncProgress records each report on the calling thread; Progress<T> would post
            // through the synchronization context and the list might still be empty at the
            // assertion.
            var devices = await plugin.ScanNetworkAsync(_bench.Channel, "", new SyncProgress(p => reported.Add(p.Device)), CancellationToken.None);

            Assert.Equal("MV110", Assert.Single(devices).DeviceName);
            // Every found device must have been reported, in the same order, and nothing else.
            Assert.Equal(devices, reported);
        }

        [Fact]
        public async Task OpensADeviceOfflineFromItsDescription()
        {
            var plugin = Bench.Plugin();

            // Reading a description with no line gives a device whose communication is
            // DeviceOfflineCommunication.
            var device = await plugin.ReadConfiguration(plugin.DeviceConfigurations.Single(c => c.Name == "MV110" && c.Version == "2.0"));

            Assert.Equal("MV110", device.DeviceName);
            Assert.IsType<DeviceOfflineCommunication>(device.DeviceCommunication);
            Assert.Equal(new[] {"Firmware", "Device type", "Setpoint", "Hysteresis"}, Names(device));
            // A configuration not made by this plug-in is refused with ArgumentException.
            await Assert.ThrowsAsync<ArgumentException>(() => plugin.ReadConfiguration(new OtherConfiguration()));
        }

        [Fact]
        public async Task ReplacesAnOfflineDevicesCommunicationWithTheLine()
        {
            var plugin = Bench.Plugin();
            var device = await plugin.ReadConfiguration(plugin.DeviceConfigurations.Single(c => c.Name == "MV110" && c.Version == "2.0"));
            plugin.FindViewModel.DeviceAddress = "5";

            // UpdateCommunication takes the address from FindViewModel, here 5, so the result
            // answers.
            var online = plugin.UpdateCommunication(device.DeviceCommunication, _bench.Channel);

            Assert.Equal(DeviceOnlineStatus.Online, await online.CheckIsOnline());
            plugin.FindViewModel.DeviceAddress = "7";
            // Passing the already online communication again rebinds it to address 7 on the master
            // port, where nothing answers, so it reports Offline.
            var moved = plugin.UpdateCommunication(online, _bench.Channel);
            Assert.Equal(("7", _bench.MasterPort), (((SerialCommunicationSettings) moved.GetCommunicationSettings()).Address, ((SerialCommunicationSettings) moved.GetCommunicationSettings()).Port));
            Assert.Equal(DeviceOnlineStatus.Offline, await moved.CheckIsOnline());
        }

        [Fact]
        public async Task BringsAnOfflineJalmenexDeviceOnlineOnItsLineAndReportsTheChannelItsServicesUse()
        {
            var plugin = Bench.Plugin();
            var device = await plugin.ReadConfiguration(Descriptions.SavedJalmenexDevice());
            plugin.FindViewModel.DeviceAddress = "5";

            // The Jalmenex device is bound to its own port through Bench.ChannelOf rather than the
            // default channel.
            device.DeviceCommunication = plugin.UpdateCommunication(device.DeviceCommunication, Bench.ChannelOf(_bench.JalmenexPort));

            Assert.Equal(DeviceOnlineStatus.Online, await device.DeviceCommunication.CheckIsOnline());
            Assert.Equal(ReadWriteStatus.Success, (await device.ReadParameters()).Status);
            Assert.Equal(("TC100", 258UL), (ValueOf(device, "Name"), ValueOf(device, "Hardware")));
            Assert.Equal(_bench.JalmenexPort, plugin.GetChannelName(device.DeviceCommunication));
            // A Modbus device of a description has no service that needs the line.
            var modbus = await plugin.ReadConfiguration(plugin.DeviceConfigurations.Single(c => c.Name == "MV110" && c.Version == "2.0"));
            Assert.Equal(string.Empty, plugin.GetChannelName(plugin.UpdateCommunication(modbus.DeviceCommunication, _bench.Channel)));
        }

        /// <summary>
        /// A bare IDeviceConfiguration not produced by the plug-in, used only to check that it is
        /// rejected.
        /// </summary>
        private sealed class OtherConfiguration : Configurer.CommonObjects.Interfaces.IDeviceConfiguration
        {
            public string Id => "1";
            public string Name => "Other";
            public string Version => "1";
            public string Category => "";
            public string IdentityHash => "";
            public object Bundle => null;
        }

        /// <summary>
        /// Calls the callback directly inside Report, with no synchronization context in between.
        /// </summary>
        private sealed class SyncProgress : IProgress<ScanNetworkAsyncProgress>
        {
            private readonly Action<ScanNetworkAsyncProgress> _report;
            public SyncProgress(Action<ScanNetworkAsyncProgress> report) => _report = report;
            public void Report(ScanNetworkAsyncProgress value) => _report(value);
        }
    }
}
