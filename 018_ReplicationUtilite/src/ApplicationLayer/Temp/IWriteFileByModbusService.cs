using System.Threading;
using System.Threading.Tasks;
using Jalmenex.MxProtocolCommon.Connections;
using Modbus.Device;

namespace ReplicationUtilite.ApplicationLayer.Temp
{
    public interface IWriteFileByModbusService
    {
        Task WriteFirmware(IModbusMaster master, IModbusConnection connection, string password, IMainPresenter mainPresenter, CancellationToken token);

        Task WriteUserProgram(IModbusMaster master, IModbusConnection connection, string password, IMainPresenter mainPresenter, CancellationToken token);
    }
}
