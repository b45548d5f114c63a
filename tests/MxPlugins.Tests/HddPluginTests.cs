/*
 * Exercises the HDD communication plug-in, loaded through Host's MEF container, with the
 * configuration packages Host writes under the auto-detection folder. The tests build a device
 * from a program file and get a failed device for a missing one. They list the packages found, and
 * rebind a communication before rereading it over Modbus TCP from the MxDevices device.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommonMxCommunication.Communications;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.DeviceInfoClasses;
using MxCommunicationHdd;
using MxCommunicationHdd.ViewModels;
using Xunit;
using Resources = FenleLix.Localization.Properties.Resources;

namespace MxPlugins.Tests
{
    /// <summary>
    /// Belongs to the MxDevices collection, whose tests share its fixture and do not run in
    /// parallel.
    /// </summary>
    [Collection(MxDevices.Collection)]
    public class HddPluginTests
    {
        [Fact]
        public async Task BuildsADeviceFromAProgramFileAndAMissingFileGivesTheFailedDevice()
        {
            var hdd = Host.Get<MainCommunication>();
            // The plug-in's private view model takes the program path as the user would enter it.
            var find = Host.ViewModel<FindDeviceViewModel>(hdd, "_findDeviceViewModel");

            find.ProgramPath = Host.PackageProgram;
            Assert.True(hdd.CanSearchDevice);
            // The device is named by the plug-in's localized title, not by the model in the image,
            // and keeps the program path as its address.
            var device = await hdd.FindDeviceAsync(hdd.Channels.Single(), "", CancellationToken.None);
            Assert.Equal(Resources.ConfigurationProtocol_HDD_Title, device.DeviceName);
            Assert.Equal(new[] {"Network", "Measure"}, device.RootParameterCatalogue.SubCatalogues.Select(c => c.Name));
            Assert.Equal(12.5m, device.AllDeviceParameters.Single(p => p.Name == "Setpoint").Value);
            Assert.Equal(Host.PackageProgram, Assert.IsType<MxHddDeviceCommunication>(device.DeviceCommunication).Address);

            // With the file gone the search is not offered, yet FindDeviceAsync still returns a
            // device: named FailedHdd, with one Free status and no parameters.
            find.ProgramPath = Host.PackageProgram + ".missing";
            Assert.False(hdd.CanSearchDevice);
            var failed = await hdd.FindDeviceAsync(hdd.Channels.Single(), "", CancellationToken.None);
            Assert.Equal("FailedHdd", failed.DeviceName);
            Assert.Equal(ErrorLevel.Free, Assert.Single(failed.Statuses).ErrorLevel);
            Assert.Empty(failed.AllDeviceParameters);
        }

        [Fact]
        public void DiscoversThePackagesUnderTheAutoDetectionFolder()
        {
            var broken = Path.GetDirectoryName(Host.AddPackage("Timers", "MX-110", "2.0", "Broken", Guid.Empty, new byte[16]));
            // A package with a non-Guid id next to an all-zero program; the test expects it to be
            // skipped, so only Host's own package is listed.
            File.WriteAllText(Path.Combine(broken, "Broken.owencfg"), "<?xml?>\n<Package UniqueId=\"not a guid\" />");

            var configurations = Host.Get<MainCommunication>().DeviceConfigurations;

            var configuration = Assert.Single(configurations);
            // Category is the localized name of the group folder, IdentityHash the package's Hash
            // attribute and Bundle the program file's full path.
            Assert.Equal(new[] {Host.PackageId.ToString(), Host.PackageName, "1.04", Resources.GroupNameModulesAI, "hash-" + Host.PackageName, Host.PackageProgram},
                new[] {configuration.Id, configuration.Name, configuration.Version, configuration.Category, configuration.IdentityHash, configuration.Bundle});
        }

        [Fact]
        public async Task RebindKeepsAddressVersionAndAlgorithmAndRereadGoesToTheAddress()
        {
            var hdd = Host.Get<MainCommunication>();
            var communication = new MxHddDeviceCommunication("127.0.0.1:" + MxDevices.TcpPort, "1.04", new AlgorithmParameters("PID", "Control", "3"));

            // Rebinding returns a new communication with address, version and algorithm copied
            // over; an offline communication is refused with ArgumentException.
            var rebound = (MxHddDeviceCommunication) hdd.UpdateCommunication(communication, null);

            Assert.NotSame(communication, rebound);
            Assert.Equal(new[] {communication.Address, "1.04", "PID", "Control", "3"},
                new[] {rebound.Address, rebound.Version, rebound.AlgorithmName, rebound.AlgorithmGroup, rebound.AlgorithmNumber});
            Assert.Throws<ArgumentException>(() => hdd.UpdateCommunication(new DeviceOfflineCommunication(rebound.GetServices()), null));
            // The reread reads "ip:port" over Modbus TCP; a program file's path is no such address.
            Assert.Equal("MX-210", (await rebound.RereadDevice("", CancellationToken.None)).DeviceName);
            await Assert.ThrowsAsync<FormatException>(() => new MxHddDeviceCommunication(Host.PackageProgram).RereadDevice("", CancellationToken.None));
        }
    }
}
