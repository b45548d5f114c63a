/*
 * Composes the offline communication plug-in with MEF from the built Communications folder, along
 * with the protocol plug-ins built beside it. The configuration picker is driven through the view
 * model the plug-in holds privately. The static constructor runs once, before any instance. It
 * starts Bench's static set-up, points the auto-detection path at a temp folder and writes two
 * package versions there, so every container built later sees them. Each test gets its own
 * container and offline plug-in, then checks listing, version choice, device creation, re-wrapping
 * a live communication, refresh and clean-up.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.Interfaces;
using FileConfig.Tests;
using Jalmenex.CommonConfiguration;
using MxPlugins.Tests;
using OfflineCommunication;
using OfflineCommunication.InfrastructureLayer.Adapters.ViewModels;
using Xunit;
using Resources = FenleLix.Localization.Properties.Resources;

namespace Offline.Tests
{
    /// <summary>
    /// The offline plug-in as the configurer composes it: MEF over the Communications folder, where
    /// the build puts it beside the Mx plug-ins (021, 022, 027) and the file-configuration one (034,
    /// over the descriptions of FileConfig.Tests' Bench). Mx packages
    /// (MX-210 1.03 and 1.04) are written to the auto-detection folder, descriptions (MV110, PD100)
    /// to the Modbus configurations folder.
    /// </summary>
    public class OfflineTests
    {
        /// <summary>
        /// A GUID path per run keeps packages from other runs out of the listing.
        /// </summary>
        private static readonly string AutoDetection = Path.Combine("/tmp/Offline.Tests", Guid.NewGuid().ToString("N"), "AutoDetection");
        private static readonly string FileProtocol = Resources.FileConfiguration_ProtocolName;
        private static readonly string HddProtocol = Resources.ConfigurationProtocol_HDD_Title;

        static OfflineTests()
        {
            // Forces Bench's static constructor to run now, so its descriptions exist before any
            // plug-in is composed.
            RuntimeHelpers.RunClassConstructor(typeof(Bench).TypeHandle);
            // AutoDetectionDevicesConfigurationPath is a static field, set by reflection here,
            // before the instance constructor builds any container.
            typeof(Jalmenex.Configuration.Default).GetField(nameof(Jalmenex.Configuration.Default.AutoDetectionDevicesConfigurationPath))
                .SetValue(null, AutoDetection);
            foreach (var version in new[] {"1.03", "1.04"})
            {
                var folder = Path.Combine(AutoDetection, "ModulesAI", "MX-210", version);
                Directory.CreateDirectory(folder);
                // Each version folder gets program.bin and a package file whose Path points to it.
                // Hash names the device and version, and a fresh UniqueId keeps the two packages
                // distinct.
                File.WriteAllBytes(Path.Combine(folder, "program.bin"), MxDevices.Image("Device").Program(0x0301));
                File.WriteAllLines(Path.Combine(folder, "MX-210.owencfg"), new[]
                {
                    "<?xml version=\"1.0\" encoding=\"utf-8\"?>",
                    $"<Package UniqueId=\"{Guid.NewGuid()}\" Name=\"MX-210\" Version=\"{version}\" Path=\"program.bin\" Hash=\"MX-210 {version}\" />"
                });
            }
        }

        private readonly CompositionContainer _container;
        private readonly MainOfflineCommunication _offline;

        public OfflineTests()
        {
            // The three catalogs limit composition to the Mx plug-ins, the file-configuration
            // plug-in and the offline one. The cast with Single then throws unless exactly one
            // IOfflineCommunication export is found.
            _container = new CompositionContainer(new AggregateCatalog(
                new DirectoryCatalog(CommunicationsFolder, "MxCommunication*.dll"),
                new DirectoryCatalog(CommunicationsFolder, "FileConfigurationCommunication.dll"),
                new DirectoryCatalog(CommunicationsFolder, "OfflineCommunication.dll")));
            // 013's MainApplicationModel imports the offline plug-ins under this contract.
            _offline = (MainOfflineCommunication) _container.GetExportedValues<IOfflineCommunication>().Single();
        }

        private static string CommunicationsFolder
        {
            get
            {
                // TrimEnd drops a trailing separator so that DirectoryInfo names the output folder
                // itself and Parent names the folder above it.
                var output = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
                var root = output;
                // Walks upward to the folder holding the solution file; if none exists, root ends
                // up null and the loop throws NullReferenceException.
                while (!File.Exists(Path.Combine(root.FullName, "FenleLix.slnx")))
                    root = root.Parent;
                // The test output's last two folder names are reused under the main project's bin.
                // For example, a test run from bin/Debug/net48 looks in
                // 013_FenleLix/bin/Debug/net48, so both projects must be built with the same
                // configuration and target.
                return Path.Combine(root.FullName, "013_FenleLix", "bin", output.Parent.Name, output.Name,
                    Jalmenex.Configuration.Default.CommunicationFolderPath);
            }
        }

        /// <summary>
        /// Takes the first exported plug-in with that title and throws if none has it.
        /// </summary>
        private ICommunication Plugin(string title) => _container.GetExportedValues<ICommunication>().First(c => c.Title == title);

        /// <summary>What the picker's list and combo box bind to (the view is WPF's).</summary>
        private OfflineViewModel Picker => (OfflineViewModel) typeof(MainOfflineCommunication)
            .GetField("_offlineViewModel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_offline);

        /// <summary>
        /// Setting SelectedConfiguration is what a click on the list does; Single requires exactly
        /// one displayed configuration of that name.
        /// </summary>
        private void Choose(string name) => Picker.SelectedConfiguration = Picker.DisplayedDeviceConfigs.Single(c => c.Name == name);

        /// <summary>MX-210 versions in the order 027 lists its folders (sorted on Windows: newest last).</summary>
        private string[] ListedVersions => Plugin(HddProtocol).DeviceConfigurations.Where(c => c.Name == "MX-210").Select(c => c.Version).ToArray();

        [Fact]
        public void ListsTheConfigurationsOfEveryPluginThatOffersThemSkippingAutoDetection()
        {
            // Two exports report the auto-detection protocol and both offer configurations, yet
            // the picker shows only file-configuration and HDD entries, and the versioned device
            // appears once.
            var mx = _container.GetExportedValues<ICommunication>().Where(c => c.ProtocolName == "Auto Detection Protocol").ToList();
            Assert.Equal(2, mx.Count);
            Assert.All(mx, c => Assert.NotEmpty(c.DeviceConfigurations));

            // Ordering by name, and by Id below, makes the checks independent of the order in
            // which plug-ins are composed.
            Assert.Equal(new[] {(FileProtocol, "MV110"), (HddProtocol, "MX-210"), (FileProtocol, "PD100")},
                Picker.DisplayedDeviceConfigs.Select(c => (c.Protocol, c.Name)).OrderBy(c => c.Name));
            Assert.Equal(Plugin(FileProtocol).DeviceConfigurations.Concat(Plugin(HddProtocol).DeviceConfigurations).OrderBy(c => c.Id),
                _offline.DeviceConfigurations.OrderBy(c => c.Id));
            // Nothing is chosen yet, so search stays off.
            Assert.False(_offline.CanSearchDevice);
        }

        [Fact]
        public void ADeviceWhoseNameHoldsAParenthesisIsListed()
        {
            // The dictionary maps a protocol title to its configurations, the shape SelectConfigs
            // takes; the name holds a parenthesis.
            var configurations = new Dictionary<string, IReadOnlyList<IDeviceConfiguration>>
            {
                [HddProtocol] = new IDeviceConfiguration[]
                {
                    new Configurer.CommonObjects.ConfigurationClasses.FileDeviceConfiguration("1", "MX-110 (AI)", "ModulesAI", "1.0", "h1", "mx110.owencfg"),
                },
            };

            // SelectConfigs is called directly, for one protocol, without the container.
            var listed = OfflineCommunication.InfrastructureLayer.Adapters.Presenters.ConfigurationsManager.SelectConfigs(HddProtocol, configurations);

            Assert.Equal(new[] {"MX-110 (AI)"}, listed.Select(c => c.Name));
        }

        [Fact]
        public void VersionedConfigurationOffersItsVersionsNewestFirstAndAnUnversionedOneIsSetDirectly()
        {
            Choose("MX-210");

            // Several versions make the version combo visible.
            Assert.True(Picker.IsDeviceVersionVisible);
            // Versions are listed in folder order with the newest last. The combo reverses them so
            // the newest comes first, and the configuration to add starts as the newest.
            Assert.Equal(Enumerable.Reverse(ListedVersions), Picker.DeviceVersions.PossibleValues.Select(v => v.Title));
            Assert.Equal((HddProtocol, ListedVersions.Last()), (Picker.SelectedConfigurationToAdd.Protocol, Picker.SelectedConfigurationToAdd.Version));
            // The combo's last entry is the oldest version, so choosing it switches the
            // configuration to add to the first listed one and enables search.
            Picker.DeviceVersions.SelectedValue = Picker.DeviceVersions.PossibleValues.Last();
            Assert.Equal(ListedVersions.First(), Picker.SelectedConfigurationToAdd.Version);
            Assert.True(_offline.CanSearchDevice);

            // This configuration has no versions, so no combo is shown and the selected
            // configuration itself becomes the one to add.
            Choose("PD100");

            Assert.False(Picker.IsDeviceVersionVisible);
            Assert.Same(Picker.SelectedConfiguration, Picker.SelectedConfigurationToAdd);
        }

        [Fact]
        public async Task CreatesTheDeviceThroughTheOwningPlugin()
        {
            Choose("MX-210");
            // 1.03 is chosen explicitly because the default would be the newest, 1.04.
            Picker.DeviceVersions.SelectedValue = Picker.DeviceVersions.PossibleValues.Single(v => v.Title == "1.03");

            // With a configuration chosen, FindDeviceAsync takes the single channel and an empty
            // string and creates the device through the plug-in that owns the configuration.
            var mx = await _offline.FindDeviceAsync(_offline.Channels.Single(), "", CancellationToken.None);

            Assert.Equal(("MX-210", "1.03"), (mx.DeviceName, mx.DeviceCommunication.Version));
            Assert.Equal(new[] {"Address", "Setpoint"}, mx.AllDeviceParameters.Select(p => p.Name));

            Choose("MV110");
            var mv110 = await _offline.FindDeviceAsync(_offline.Channels.Single(), "", CancellationToken.None);

            Assert.Equal("MV110", mv110.DeviceName);
            // A file-described device comes back wrapped in DeviceOfflineCommunication.
            Assert.IsType<DeviceOfflineCommunication>(mv110.DeviceCommunication);
            Assert.Contains("Setpoint", mv110.AllDeviceParameters.Select(p => p.Name));
        }

        [Fact]
        public async Task RewrapsADevicesCommunicationAsOffline()
        {
            // A device read from the first HDD configuration supplies a live communication to
            // wrap.
            var device = await Plugin(HddProtocol).ReadConfiguration(Plugin(HddProtocol).DeviceConfigurations.First());
            var online = device.DeviceCommunication;

            // Two distinct bitmaps show that each lands in the right slot: the first as the online
            // image, the second as the offline one.
            var images = (new Bitmap(1, 1), new Bitmap(1, 1));

            // UpdateCommunication wraps the live communication, carrying over its protocol name,
            // version and every service key.
            var offline = _offline.UpdateCommunication(online, _offline.Channels.Single(), images.Item1, images.Item2, "");

            var wrapped = Assert.IsType<DeviceOfflineCommunication>(offline);
            Assert.Equal((online.ProtocolName, online.Version), (wrapped.ProtocolName, wrapped.Version));
            Assert.Equal(online.GetServices().OrderBy(s => s.Key), wrapped.GetServices().OrderBy(s => s.Key));
            Assert.Equal(images, (wrapped.OnlineImage, wrapped.OfflineImage));
        }

        [Fact]
        public void RefreshListsDownloadedConfigurationsOnceAndDropsTheSelection()
        {
            Choose("MX-210");
            // The new description goes under Bench.Root, where the file plug-in reads
            // descriptions, in a Regulators/TRM201/1.0 folder.
            var folder = Path.Combine(Bench.Root, "Regulators", "TRM201", "1.0");
            Directory.CreateDirectory(folder);
            try
            {
                DeviceConfiguration.Serialize(new DeviceConfiguration
                {
                    UniqueId = Guid.NewGuid(), Name = "TRM201", Version = "1.0", Hash = "TRM201", Protocol = new Protocol {Name = "Modbus RTU"}
                }, Path.Combine(folder, "TRM201.owencfg"));
                // The downloaders refresh the file-configuration plug-in, then the offline one, with
                // the configurer's whole list: the protocol plug-ins and the offline plug-in itself.
                var communications = _container.GetExportedValues<ICommunication>().Append(_offline).ToList();
                // The file plug-in refreshes first, so the offline refresh finds the new
                // description already in that plug-in's list.
                Plugin(FileProtocol).RefreshConfigurations(communications);

                _offline.RefreshConfigurations(communications);
            }
            finally
            {
                // Two GetDirectoryName calls climb from .../Regulators/TRM201/1.0 to
                // .../Regulators, so the whole added tree is removed even if a refresh throws. The
                // assertions below check lists built before the deletion.
                Directory.Delete(Path.GetDirectoryName(Path.GetDirectoryName(folder)), true);
            }

            // The new name is listed once, even though the offline plug-in is itself in the
            // refreshed list. The selection is dropped, and there are six configurations in all.
            Assert.Equal(new[] {"MV110", "MX-210", "PD100", "TRM201"}, Picker.DisplayedDeviceConfigs.Select(c => c.Name).OrderBy(n => n));
            Assert.Null(Picker.SelectedConfigurationToAdd);
            Assert.Equal(6, _offline.DeviceConfigurations.Count);
            Choose("MX-210");
            // After the refresh, the versioned device still offers its versions newest first.
            Assert.Equal(Enumerable.Reverse(ListedVersions), Picker.DeviceVersions.PossibleValues.Select(v => v.Title));
        }

        [Fact]
        public void CleanUpStopsFollowingTheVersionChoice()
        {
            Choose("MX-210");
            var chosen = Picker.SelectedConfigurationToAdd;

            // CleanUp stops the view model from following the version combo, so a later version
            // change leaves the configuration to add as it was.
            _offline.CleanUp();
            Picker.DeviceVersions.SelectedValue = Picker.DeviceVersions.PossibleValues.Last();

            Assert.Same(chosen, Picker.SelectedConfigurationToAdd);
        }
    }
}
