using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ProjectClasses;
using Jalmenex.Common.Tools.Serialization;
using Xunit;

namespace MxPlugins.Tests
{
    [Collection(MxDevices.Collection)]
    public class ProjectTests
    {
        private readonly MxDevices _devices;

        public ProjectTests(MxDevices devices)
        {
            _devices = devices;
        }

        [Fact]
        public async Task AProjectWithTheirDevicesIsSavedWithThePluginsKnownTypesAndOpenedBack()
        {
            var tcp = Host.Get<MxCommunicationTcp.MainCommunication>();
            var rs = Host.Get<MxCommunicationRS.MainCommunication>();
            // The plug-ins' known types are registered before saving, so that the project's
            // known-type list includes each plug-in's link classes.
            foreach (var communication in new ICommunication[] {tcp, rs})
                Project.AddKnownTypes(communication.KnownTypes);
            // TCP searches go to the address and port typed into the plug-in's view models. RS
            // searches use automatic port settings and the fixture's Modbus address.
            Host.ViewModel<MxCommunicationTcp.ViewModels.FindDeviceViewModel>(tcp, "_findDeviceViewModel").IpAddressString = "127.0.0.1";
            Host.ViewModel<MxCommunicationTcp.ViewModels.PortViewModel>(tcp, "_portViewModel").IpPortString = MxDevices.TcpPort.ToString();
            rs.IsAuto = true;
            rs.FindAddress = MxDevices.RtuAddress;
            var project = new Project();
            project.AddDevice(await tcp.FindDeviceAsync(null, "", CancellationToken.None));
            project.AddDevice(await rs.FindDeviceAsync(MxDevices.Channel(_devices.RtuPort), "", CancellationToken.None));

            // The same known-type list is passed to both serialize and deserialize, so each saved
            // link type can be read back.
            var file = FileZipping.Zip(Serialization.Serialize(project, project.GetKnownTypes().ToArray()));
            var opened = (Project) Serialization.Deserialize(FileZipping.Unzip(file), typeof(Project), project.GetKnownTypes().ToArray());

            var devices = opened.Devices.ToList();
            Assert.Equal(new[] {typeof(MxCommunicationTcp.MxTcpDeviceCommunication), typeof(MxCommunicationRS.Communications.MxRsDeviceCommunication)},
                devices.Select(d => d.DeviceCommunication.GetType()));
            // The RS link shows its address as the Modbus address followed by the port in
            // parentheses, for example "2 (" + RtuPort + ")".
            Assert.Equal(new[] {"127.0.0.1:" + MxDevices.TcpPort, MxDevices.RtuAddress + " (" + _devices.RtuPort + ")"},
                devices.Select(d => d.DeviceCommunication.Address));
            foreach (var device in devices)
            {
                Assert.Equal(new[] {"Network", "Measure"}, device.RootParameterCatalogue.SubCatalogues.Select(c => c.Name));
                // These checks go over the reopened links, which shows that the links survive the
                // round trip and are not just copied objects that were never used.
                Assert.Equal(DeviceOnlineStatus.Online, await device.DeviceCommunication.CheckIsOnline());
                Assert.Equal(7UL, (await device.DeviceCommunication.ReadParametersValues(device.AllDeviceParameters))
                    .Single(p => p.Key.Name == "Address").Value);
            }
        }
    }
}
