using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.ProjectClasses;
using Mono.Cecil;
using Xunit;

namespace FileConfig.Tests
{
    public class FileConfigTests : IClassFixture<Bench>
    {
        private readonly Bench _bench;

        public FileConfigTests(Bench bench)
        {
            _bench = bench;
        }

        private static string[] Names(Device device) => device.AllDeviceParameters.Select(p => p.Name).ToArray();

        private static object ValueOf(Device device, string name) => device.AllDeviceParameters.Single(p => p.Name == name).Value;

        /// <summary>Manual mode with the description of the given version chosen in the settings panel.</summary>
        private static Protocol Manual(string version, string address = "5")
        {
            var plugin = Bench.Plugin();
            plugin.CommonViewModel.IsManualSetMode = true;
            plugin.CommonViewModel.SelectedConfigurationToAdd = plugin.CommonViewModel.DeviceConfigs.Single(c => c.Name == "MV110" && c.Version == version);
            plugin.FindViewModel.DeviceAddress = address;
            return plugin;
        }

        [Fact]
        public void J034_1_TheConfigurersCommunicationsFolderHoldsExactlyOneExportOfTheProtocol()
        {
            var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../013_FenleLix/bin/Debug/net48/Communications/FileConfigurationCommunication.dll");

            // MEF's catalogue loads each exported class, and MainCommunication (its views are WPF
            // controls) does not load under Mono: the export attributes are read from the metadata.
            using (var module = ModuleDefinition.ReadModule(file))
            {
                var exports = module.Types.Where(t => t.CustomAttributes.Any(a => a.AttributeType.FullName == typeof(ExportAttribute).FullName &&
                                                                                  ((TypeReference) a.ConstructorArguments.Single().Value).FullName == typeof(ICommunication).FullName));

                Assert.Equal("FileConfigurationCommunication.MainCommunication", Assert.Single(exports).FullName);
            }
        }

        [Fact]
        public void J034_2_ListsEachDescriptionWithTheNameOfItsCatalogue()
        {
            var plugin = Bench.Plugin();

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
        public async Task J034_3_FindsTheDeviceWithTheChosenDescriptionAndLineSettingsAndNothingWhereNothingAnswers()
        {
            var plugin = Manual("2.0");
            var speed = plugin.CommonViewModel.SpeedSettings;
            speed.SelectedValue = speed.PossibleValues.Single(v => Equals(v.Value, 9600));

            var device = await plugin.FindDeviceAsync(_bench.Channel, CancellationToken.None);

            Assert.Equal("MV110", device.DeviceName);
            Assert.True(device.IsDeviceOnline);
            Assert.False(device.IsDeviceConflict);
            Assert.Equal((2UL, 110UL, 3UL), (ValueOf(device, "Firmware"), ValueOf(device, "Device type"), ValueOf(device, "Hysteresis")));
            Assert.Equal(9600, ((SerialCommunicationSettings) device.DeviceCommunication.GetCommunicationSettings()).BaudRate);

            plugin.FindViewModel.DeviceAddress = "7";
            Assert.Null(await plugin.FindDeviceAsync(_bench.Channel, CancellationToken.None));
        }

        [Fact]
        public async Task J034_4_AutoModeTriesEveryDescription()
        {
            var plugin = Bench.Plugin();
            plugin.FindViewModel.DeviceAddress = "5";

            var device = await plugin.FindDeviceAsync(_bench.Channel, CancellationToken.None);

            Assert.Equal("MV110", device.DeviceName);
            Assert.Contains("Hysteresis", Names(device));
        }

        [Fact]
        public async Task J034_6_TakesTheDescriptionVersionThatMatchesTheFirmware()
        {
            var plugin = Manual("1.0");

            var device = await plugin.FindDeviceAsync(_bench.Channel, CancellationToken.None);

            Assert.Equal(new[] {"Firmware", "Device type", "Setpoint", "Hysteresis"}, Names(device));
            Assert.Equal(3UL, ValueOf(device, "Hysteresis"));
        }
    }
}
