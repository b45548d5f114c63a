/*
 * Loads every MxCommunication plug-in from the communications folder through MEF and, with no
 * device connected, opens the same configuration package with each one. All three plug-ins must
 * give the same device tree and the package's default values, and a missing program file must fail
 * with FileNotFoundException.
 */
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Xunit;

namespace MxPlugins.Tests
{
    public class OfflineTests
    {
        [Fact]
        public async Task EachPluginOpensAConfigurationPackageOffline()
        {
            // The catalog takes only assemblies matching MxCommunication*.dll, so the export list
            // holds just the Mx plug-ins.
            var container = new CompositionContainer(new DirectoryCatalog(Host.CommunicationsFolder, "MxCommunication*.dll"));
            var communications = container.GetExportedValues<ICommunication>().ToList();
            // Sorting by full type name keeps the check independent of the order in which MEF
            // returns the exports.
            Assert.Equal(new[] {typeof(MxCommunicationHdd.MainCommunication), typeof(MxCommunicationRS.MainCommunication), typeof(MxCommunicationTcp.MainCommunication)},
                communications.Select(c => c.GetType()).OrderBy(t => t.FullName));

            foreach (var communication in communications)
            {
                var device = await communication.ReadConfiguration(communication.DeviceConfigurations.Single(c => c.Name == Host.PackageName));

                Assert.Equal(Host.PackageName, device.DeviceName);
                Assert.Equal(new[] {"Network", "Measure"}, device.RootParameterCatalogue.SubCatalogues.Select(c => c.Name));
                Assert.Equal(12.5m, device.AllDeviceParameters.Single(p => p.Name == "Setpoint").Value);
                Assert.Contains(device.DeviceCommunication.GetType(), communication.KnownTypes);
            }

            var missing = new FileDeviceConfiguration("id", "Missing", "", "1.0", "", Host.PackageProgram + ".missing");
            // Any one plug-in will do, because all of them are expected to read package files the
            // same way.
            await Assert.ThrowsAsync<FileNotFoundException>(() => communications[0].ReadConfiguration(missing));
        }
    }
}
