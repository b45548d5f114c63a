using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Jalmenex.MxProtocolCommon.Connections;
using Modbus.Device;
using ReplicationUtilite.ApplicationLayer.ContainersVer2;
using ReplicationUtilite.DomainLayer;
using ReplicationUtilite.Properties;
using TransportLevel;
using Wintellect.Threading.AsyncProgModel;

namespace ReplicationUtilite.ApplicationLayer
{
    public sealed class VerifyDeviceService : IVerifyDeviceService
    {
        private readonly IResourcesRepository _resourcesRepository;
        private readonly IReadDeviceIdentificationService _readDeviceIdentification;
        private readonly IReadJalmenexDeviceIdentificationService _readJalmenexDeviceIdentification;

        public VerifyDeviceService(IResourcesRepository resourcesRepository, IReadDeviceIdentificationService readDeviceIdentification,
            IReadJalmenexDeviceIdentificationService readJalmenexDeviceIdentification)
        {
            _resourcesRepository = resourcesRepository;
            _readDeviceIdentification = readDeviceIdentification;
            _readJalmenexDeviceIdentification = readJalmenexDeviceIdentification;
        }

        /// <summary>The project the device is checked against.</summary>
        internal IResourcesRepository ResourcesRepository
        {
            get { return _resourcesRepository; }
        }

        public Task VerifyByJalmenex(Device device, JalmenexProtocol jalmenexProtocol, ITransmitter transmitter,
            IJalmenexParametersController parametersController, CancellationToken token)
        {
            var ae = new AsyncEnumerator();
            return Task.Factory.FromAsync(ae.BeginExecute, ae.EndExecute,
                VerifyByJalmenex(ae, device, jalmenexProtocol, transmitter, parametersController, token), null);
        }

        public Task VerifyByModbus(Device device, IModbusMaster master, IModbusConnection connection,
            ICheckDevicePasswordService checkDevicePasswordService, IPortSettingsPresenter portSettingsPresenter, CancellationToken token)
        {
            var ae = new AsyncEnumerator();
            return Task.Factory.FromAsync(ae.BeginExecute, ae.EndExecute,
                VerifyByModbus(ae, device, master, connection, checkDevicePasswordService, portSettingsPresenter, token), null);
        }

        private IEnumerator<int> VerifyByJalmenex(AsyncEnumerator ae, Device device, JalmenexProtocol jalmenexProtocol, ITransmitter transmitter,
            IJalmenexParametersController parametersController, CancellationToken token)
        {
            yield return _readJalmenexDeviceIdentification.Read(jalmenexProtocol, transmitter, parametersController, token).WithAwaiter(ae);
            device.Identification = ae.GetTaskResult<DeviceIdentification>();
            device.Identification.CheckVersion(_resourcesRepository.GetFirmwareVersion());
        }

        private IEnumerator<int> VerifyByModbus(AsyncEnumerator ae, Device device, IModbusMaster master, IModbusConnection connection,
            ICheckDevicePasswordService checkDevicePasswordService, IPortSettingsPresenter portSettingsPresenter, CancellationToken token)
        {
            yield return _readDeviceIdentification.ReadByModbus(master, connection, token).WithAwaiter(ae);
            device.Identification = ae.GetTaskResult<DeviceIdentification>();

            yield return checkDevicePasswordService.IsPasswordAccess(connection, master, token).WithAwaiter(ae);
            var password = string.Empty;
            if (ae.GetTaskResult<bool>())
            {
                password = portSettingsPresenter.Password ?? string.Empty;
                yield return checkDevicePasswordService.CheckPassword(password, connection, master, token).WithAwaiter(ae);
                if (!ae.GetTaskResult<bool>())
                    throw new EnteredWrongPasswordException(Resources.EnteredWrongPassword);
            }

            device.Password = password;
            device.Identification.CheckVersion(_resourcesRepository.GetFirmwareVersion());
        }
    }
}
