using System.Threading;
using System.Threading.Tasks;
using Modbus.Device;

namespace ReplicationUtilite.ApplicationLayer
{
    public interface IModbusMasterFactory
    {
        Task<IModbusMaster> CreateByDevice(Device device, CancellationToken token);
    }
}
