using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Jalmenex.MxProtocolCommon.Connections;
using Modbus.Device;

namespace ReplicationUtilite.ApplicationLayer.Temp
{
    /// <summary>
    /// Запись файлов проекта в прибор ContainersVer2: the user program is file 1 (the one the
    /// password check reads), the firmware file 2.
    /// </summary>
    public sealed class WriteFileByModbusService : IWriteFileByModbusService
    {
        public const ushort UserProgramFile = 1;
        public const ushort FirmwareFile = 2;

        private readonly IResourcesRepository _resourcesRepository;

        public WriteFileByModbusService(IResourcesRepository resourcesRepository)
        {
            _resourcesRepository = resourcesRepository;
        }

        public Task WriteFirmware(IModbusMaster master, IModbusConnection connection, string password, IMainPresenter mainPresenter, CancellationToken token)
        {
            using (var stream = _resourcesRepository.GetFirmwareStream())
            using (var firmware = new MemoryStream())
            {
                stream.CopyTo(firmware);
                return Write(firmware.ToArray(), FirmwareFile, master, connection, password, mainPresenter, token);
            }
        }

        public Task WriteUserProgram(IModbusMaster master, IModbusConnection connection, string password, IMainPresenter mainPresenter, CancellationToken token)
        {
            return Write(_resourcesRepository.GetUserProgramStream(), UserProgramFile, master, connection, password, mainPresenter, token);
        }

        private static Task Write(byte[] file, ushort number, IModbusMaster master, IModbusConnection connection, string password,
            IMainPresenter mainPresenter, CancellationToken token)
        {
            mainPresenter.ProgressMaxValue = 100;
            mainPresenter.ProgressCurrentValue = 0;
            return connection.WriteFile(file, master, number, password, token, percent => mainPresenter.ProgressCurrentValue = percent);
        }
    }
}
