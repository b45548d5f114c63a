/*
 * A gateway device service with UART and Ethernet master masks. It sets the master mode and reads
 * or writes routing table records as strings by index.
 */
using System.Threading.Tasks;
using Configurer.CommonObjects.CommunicationClasses;

namespace Configurer.CommonObjects.Services
{
    public interface IUniversalGatewayService : IDeviceService
    {
        int UartMasterMask { get; }
        int EthernetMasterMask { get; }

        Task SetMasterConfiguration(ushort mode);

        Task WriteRoutingTableRecord(string record, int recordIndex);
        Task<string> ReadRoutingTableRecord(int recordIndex);
    }
}
