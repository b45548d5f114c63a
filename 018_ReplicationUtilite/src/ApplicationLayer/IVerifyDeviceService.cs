using System.Threading;
using System.Threading.Tasks;
using Jalmenex.MxProtocolCommon.Connections;
using Modbus.Device;
using ReplicationUtilite.ApplicationLayer.ContainersVer2;
using TransportLevel;

namespace ReplicationUtilite.ApplicationLayer
{
    /// <summary>
    /// Проверка подключённого прибора: sets Device.Identification, then throws
    /// DeviceVersionException when its firmware differs from the project's.
    /// </summary>
    public interface IVerifyDeviceService
    {
        Task VerifyByJalmenex(Device device, JalmenexProtocol jalmenexProtocol, ITransmitter transmitter,
            IJalmenexParametersController parametersController, CancellationToken token);

        Task VerifyByModbus(Device device, IModbusMaster master, IModbusConnection connection,
            ICheckDevicePasswordService checkDevicePasswordService, IPortSettingsPresenter portSettingsPresenter, CancellationToken token);
    }
}
