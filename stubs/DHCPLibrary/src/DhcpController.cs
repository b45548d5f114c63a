// Stand-in for DHCPLibrary (a DHCP server that hands addresses to devices on a network): it keeps
// the configuration it is given, reports itself started and stopped, and hands out no address on
// any network, so none of its address or stop events is ever raised.
using System;
using System.Collections.Generic;
using System.Net;

namespace DHCPLibrary
{
    public class DhcpConfig
    {
        public DhcpConfig(IPAddress clientAddress, IPAddress mask, IPAddress router, List<IPAddress> dnsServers, IPAddress serverAddress)
        {
            _clientAddress = clientAddress;
            _mask = mask;
            _router = router;
            _dnsServers = dnsServers;
            _serverAddress = serverAddress;
        }

        private readonly IPAddress _clientAddress, _mask, _router, _serverAddress;
        private readonly List<IPAddress> _dnsServers;
    }

    public class DhcpController
    {
        public event EventHandler<IPAddress> IpAcknowledged;
        public event EventHandler<IPAddress> IpDeclined;
        public event EventHandler DhcpPacketReceived;
        public event EventHandler<IPAddress> ConnectionLost;
        public event EventHandler<string> ServerStoped;

        private DhcpConfig _config;
        private bool _isStarted;

        public void SetConfig(DhcpConfig config)
        {
            _config = config;
        }

        public bool Start(IPAddress listenAddress)
        {
            _isStarted = true;
            return true;
        }

        /// <summary>
        /// A stop on request raises nothing: ServerStoped tells of a server that stopped by itself
        /// (its listeners show it as a conflict with another DHCP server), which never happens here.
        /// </summary>
        public void Stop()
        {
            _isStarted = false;
        }
    }
}
