/*
 * A communication whose devices can also be found by IP address. For each channel it supplies
 * default IP, router, mask and DNS values, and it also lists user tips and the channels that
 * support DHCP.
 */
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ProjectClasses;

namespace Configurer.CommonObjects.Interfaces
{
    public interface IDhcpConfigurableCommunication: ICommunication
    {
        IReadOnlyList<string> Tips { get; }

        IEnumerable<CommunicationChannel> DhcpChannels { get; } 

        /// <summary>
        /// An overload of the inherited channel-based FindDeviceAsync that targets an explicit IP
        /// address and port instead of a channel.
        /// </summary>
        Task<Device> FindDeviceAsync(IPAddress address, int ipPort, string password, CancellationToken cancellationToken);

        IPAddress GetDefaultIp(CommunicationChannel channel);
        IPAddress GetDefaultRouter(CommunicationChannel channel);
        IPAddress GetDefaultMask(CommunicationChannel channel);
        IPAddress GetDefaultDns(CommunicationChannel channel);
    }
}
