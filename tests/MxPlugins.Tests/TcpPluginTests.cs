using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using CommonMxCommunication.Communications;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ProjectClasses;
using MxCommunicationTcp;
using MxCommunicationTcp.ViewModels;
using Xunit;
using Resources = FenleLix.Localization.Properties.Resources;

namespace MxPlugins.Tests
{
    [Collection(MxDevices.Collection)]
    public class TcpPluginTests
    {
        private readonly MxDevices _devices;

        public TcpPluginTests(MxDevices devices)
        {
            _devices = devices;
        }

        private static MainCommunication Plugin(string ip, string port)
        {
            var tcp = Host.Get<MainCommunication>();
            Host.ViewModel<FindDeviceViewModel>(tcp, "_findDeviceViewModel").IpAddressString = ip;
            Host.ViewModel<PortViewModel>(tcp, "_portViewModel").IpPortString = port;
            return tcp;
        }

        [Fact]
        public async Task ScanFindsTheDeviceAndSkipsAddressesWithNothingBehind()
        {
            var tcp = Plugin("127.0.0.1", MxDevices.TcpPort.ToString());
            var range = Host.ViewModel<ScanNetworkViewModel>(tcp, "_scanNetworkViewModel");
            range.IpAddressEndString = "127.0.0.3";
            range.IpAddressStartString = "127.0.0.1";
            var progress = new Recorder<ScanNetworkAsyncProgress>();

            var devices = await tcp.ScanNetworkAsync(null, "", progress, CancellationToken.None);

            var device = Assert.Single(devices);
            Assert.Same(device, Assert.Single(progress.Reports).Device);
            Assert.Equal("MX-210", device.DeviceName);
            Assert.Equal(new[] {"Network", "Measure"}, device.RootParameterCatalogue.SubCatalogues.Select(c => c.Name));
            var communication = Assert.IsType<MxTcpDeviceCommunication>(device.DeviceCommunication);
            Assert.Equal("127.0.0.1:" + MxDevices.TcpPort, communication.Address);
            Assert.Equal("1234567", communication.Id);
        }

        [Fact]
        public async Task FindsTheDeviceAtItsAddressAndPortAndAWrongPortFails()
        {
            var tcp = Plugin("127.0.0.1", MxDevices.TcpPort.ToString());
            var device = await tcp.FindDeviceAsync(null, "", CancellationToken.None);
            Assert.Equal("MX-210", device.DeviceName);
            Assert.Equal(7UL, (await device.DeviceCommunication.ReadParametersValues(device.AllDeviceParameters))
                .Single(p => p.Key.Name == "Address").Value);

            var port = Host.ViewModel<PortViewModel>(tcp, "_portViewModel");
            port.IpPortString = (MxDevices.TcpPort + 1).ToString();
            await Assert.ThrowsAsync<TimeoutException>(() => tcp.FindDeviceAsync(null, "", CancellationToken.None));
            port.IpPortString = "70000";
            Assert.Equal(Resources.IpPortError, port.Error);
            Assert.False(tcp.CanSearchDevice);
        }

        [Fact]
        public async Task RebindsADeviceToTheNewAddressAndPort()
        {
            var tcp = Plugin("127.0.0.1", (MxDevices.TcpPort + 1).ToString());
            Host.ViewModel<PortViewModel>(tcp, "_portReplaceViewModel").IpPortString = MxDevices.TcpPort.ToString();
            Assert.True(tcp.CanReplaceCommunication);
            var offline = await tcp.ReadConfiguration(tcp.DeviceConfigurations.Single(c => c.Name == Host.PackageName));
            var services = offline.DeviceCommunication.GetServices();

            var rebound = (MxTcpDeviceCommunication) tcp.UpdateCommunication(offline.DeviceCommunication, null);
            var fromOffline = (MxTcpDeviceCommunication) tcp.UpdateCommunication(new DeviceOfflineCommunication(services), null);

            Assert.Equal("1:1", offline.DeviceCommunication.Address);
            Assert.All(new[] {rebound, fromOffline}, c => Assert.Equal("127.0.0.1:" + MxDevices.TcpPort, c.Address));
            Assert.All(new[] {rebound, fromOffline}, c => Assert.Equal(services.Keys, c.CommunicationServices.Keys));
            // The configurer puts the new link on the device and checks it: the device answers
            // there with the offline configuration's parameter tree, so it is the same device.
            offline.DeviceCommunication = rebound;
            Assert.Equal(DeviceOnlineStatus.Online, await rebound.CheckIsOnline());
            Host.ViewModel<PortViewModel>(tcp, "_portReplaceViewModel").IpPortString = (MxDevices.TcpPort + 1).ToString();
            offline.DeviceCommunication = tcp.UpdateCommunication(rebound, null);
            Assert.Equal(DeviceOnlineStatus.Offline, await offline.DeviceCommunication.CheckIsOnline());
        }

        [Fact]
        public async Task PingAnswersWhenTheDeviceIsThereAndGivesUpWhenCancelled()
        {
            Assert.True(await new MxTcpDeviceCommunication("127.0.0.1", MxDevices.TcpPort.ToString()).Ping(CancellationToken.None));

            var cancel = new CancellationTokenSource(TimeSpan.FromSeconds(1));
            Assert.False(await new MxTcpDeviceCommunication("127.0.0.1", (MxDevices.TcpPort + 1).ToString()).Ping(cancel.Token));
        }

        [Fact]
        public void ScanRangeRefusesAnEndBeforeTheStart()
        {
            var tcp = Host.Get<MainCommunication>();
            Host.ViewModel<FindDeviceViewModel>(tcp, "_findDeviceViewModel").IpAddressString = "127.0.0.1";
            var range = Host.ViewModel<ScanNetworkViewModel>(tcp, "_scanNetworkViewModel");

            range.IpAddressStartString = "127.0.0.9";
            range.IpAddressEndString = "127.0.0.2";
            Assert.Equal(Resources.IpEndSmaller, range.Error);
            Assert.False(tcp.CanSearchDevice);

            range.IpAddressEndString = "127.0.0.20";
            Assert.Equal("", range.Error);
            Assert.True(tcp.CanSearchDevice);

            range.IpAddressStartString = "127.0.0.300";
            Assert.Equal(Resources.IpValueError, range.Error);
            Assert.Equal(IPAddress.Parse("127.0.0.9"), range.IpAddressStart);
            range.IpAddressStartString = "127.0.0.21";
            Assert.Equal(Resources.IpStartBigger, range.Error);
            range.IpAddressStartString = "127.0.0.001";
            Assert.Equal("127.0.0.1", range.IpAddressStartString);
            Assert.Equal("", range.Error);
        }

        [Fact]
        public void DhcpDefaultsComeFromThisMachinesInterfaces()
        {
            var tcp = Host.Get<MainCommunication>();
            Assert.Equal(new[]
            {
                Resources.ConfigurationProtocol_DHCPToolTipTitle, Resources.ConfigurationProtocol_DHCPTooltip1,
                Resources.ConfigurationProtocol_DHCPTooltip2, Resources.ConfigurationProtocol_DHCPTooltip3,
                Resources.ConfigurationProtocol_DHCPTooltip4, Resources.ConfigurationProtocol_DHCPTooltip5,
                Resources.ConfigurationProtocol_DHCPToolTipFooter
            }, tcp.Tips);
            Assert.All(tcp.Tips, tip => Assert.False(string.IsNullOrEmpty(tip)));

            foreach (var channel in tcp.DhcpChannels)
            {
                var addresses = NetworkInterface.GetAllNetworkInterfaces().Single(n => n.Id == (string) channel.Id)
                    .GetIPProperties().UnicastAddresses.Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork).ToList();
                Assert.Contains(tcp.GetDefaultIp(channel), addresses.Select(a => a.Address));
                Assert.Equal(addresses.First().IPv4Mask, tcp.GetDefaultMask(channel));
            }

            var missing = new CommunicationChannel("Ethernet", "no such interface");
            Assert.Throws<InvalidOperationException>(() => tcp.GetDefaultIp(missing));
            Assert.Equal(IPAddress.None, tcp.GetDefaultRouter(missing));
            Assert.Equal(IPAddress.Parse("255.255.255.0"), tcp.GetDefaultMask(missing));
            Assert.Equal(IPAddress.None, tcp.GetDefaultDns(missing));
        }
    }
}
