using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Configurer.CommonObjects.CommunicationClasses;
using MxCommunicationTcp;
using MxCommunicationTcp.ViewModels;
using Xunit;
using Resources = FenleLix.Localization.Properties.Resources;

namespace MxPlugins.Tests
{
    public class TcpPluginTests
    {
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
