using System.Threading;
using System.Threading.Tasks;
using ReplicationUtilite.DomainLayer;
using TransportLevel;

namespace ReplicationUtilite.ApplicationLayer
{
    public interface IReadJalmenexDeviceIdentificationService
    {
        Task<DeviceIdentification> Read(JalmenexProtocol jalmenexProtocol, ITransmitter transmitter,
            IJalmenexParametersController parametersController, CancellationToken token);
    }
}
