/*
 * Tests two rules of the file-configuration plug-in: how a description with several versions maps
 * a firmware version to a description version, and when a device search may start. The first test
 * builds DeviceVersionsProcessor from a description path and checks the mapping, and checks that a
 * description with one version has no version list. The second test reaches the plug-in's private
 * scan view model by reflection and edits its address text. It then checks CanSearchDevice as the
 * addresses, manual mode and the chosen description change.
 */
using System.Reflection;
using FenleLix.Localization.Properties;
using FileConfigurationCommunication;
using FileConfigurationCommunication.InfrastructureLayer.ConfigurationVersions;
using FileConfigurationCommunication.InfrastructureLayer.ViewModels;
using Xunit;

namespace FileConfig.Tests
{
    public class RuleTests
    {
        [Fact]
        public void VersionMapGivesTheLastDescriptionVersionTheFirmwareReaches()
        {
            var versions = new DeviceVersionsProcessor(Descriptions.PathOf("ModulesAI", "MV110", "1.0"));

            Assert.True(versions.AreManyVersions);
            // Firmware below every listed version gets "base". "1" and "v1.9 beta" get 1.0, the
            // highest version they reach, and 2.7 gets 2.0.
            Assert.Equal(("base", "1.0", "1.0", "2.0"), (versions.GetConfigurationVersion("base", "0.5"), versions.GetConfigurationVersion("base", "1"),
                versions.GetConfigurationVersion("base", "v1.9 beta"), versions.GetConfigurationVersion("base", "2.7")));
            // Parts are compared in order: firmware 2.0 reaches a mapping for 1.5.
            Assert.True(Configurer.CommonObjects.Firmware.VersionChecker.IsCurrentVersionEqualOrHigher(new System.Version(1, 5), new System.Version(2, 0)));
            var single = new DeviceVersionsProcessor(Descriptions.PathOf("Sensors", "PD100", "1.0"));
            Assert.False(single.AreManyVersions);
            Assert.Null(single.Versions);
        }

        [Fact]
        public void SearchNeedsValidAddressesAndInManualModeAChosenDescription()
        {
            var plugin = Bench.Plugin();
            // The scan view model sits in a private field. Edits made to it show in the plug-in's
            // AddressStart and AddressEnd.
            var scan = (ScanNetworkViewModel) typeof(MainCommunication).GetField("_scanNetworkViewModel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(plugin);
            Assert.True(plugin.CanSearchDevice);

            scan.AddressEnd = "300";
            // 300 is outside 1–247, so the error text names that range and AddressEnd stays at
            // 247.
            Assert.Equal((string.Format(Resources.WrongAddress, 1, 247), 247), (scan["AddressEnd"], plugin.AddressEnd));
            Assert.False(plugin.CanSearchDevice);

            scan.AddressStart = "10";
            Assert.Equal((10, ""), (plugin.AddressStart, scan.Error));
            // An end below the start of 10 is refused with its own message.
            scan.AddressEnd = "5";
            Assert.Equal(Resources.ConfigurationProtocol_RS_AddressMaxLesserThenMinError, scan["AddressEnd"]);
            scan.AddressEnd = "20";
            Assert.Equal((10, 20, ""), (plugin.AddressStart, plugin.AddressEnd, scan.Error));
            Assert.True(plugin.CanSearchDevice);

            // In manual mode a search also needs a chosen description. An empty device address
            // blocks it again.
            plugin.CommonViewModel.IsManualSetMode = true;
            Assert.False(plugin.CanSearchDevice);
            plugin.CommonViewModel.SelectedConfigurationToAdd = plugin.CommonViewModel.DeviceConfigs[0];
            Assert.True(plugin.CanSearchDevice);
            plugin.FindViewModel.DeviceAddress = "";
            Assert.False(plugin.CanSearchDevice);
        }
    }
}
