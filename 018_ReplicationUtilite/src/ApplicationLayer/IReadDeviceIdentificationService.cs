using System.Threading;
using System.Threading.Tasks;
using Jalmenex.MxProtocolCommon.Connections;
using Modbus.Device;
using ReplicationUtilite.DomainLayer;

namespace ReplicationUtilite.ApplicationLayer
{
    public interface IReadDeviceIdentificationService
    {
        Task<DeviceIdentification> ReadByModbus(IModbusMaster master, IModbusConnection connection, CancellationToken token);
    }
}
