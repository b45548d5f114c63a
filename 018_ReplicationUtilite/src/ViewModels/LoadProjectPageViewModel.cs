using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;
using Jalmenex.MxProtocolCommon.Connections;
using Jalmenex.MxProtocolCommon.Cryptography;
using ReplicationUtilite.ApplicationLayer;
using ReplicationUtilite.ApplicationLayer.ContainersVer2;
using ReplicationUtilite.ApplicationLayer.Series200;
using ReplicationUtilite.ApplicationLayer.Temp;
using ReplicationUtilite.Domain_Layer;
using ReplicationUtilite.InfrastructureLayer.ContainersVer2;
using ReplicationUtilite.InfrastructureLayer.Details;
using ReplicationUtilite.Properties;
using ReplicationUtilite.Views;
using TransportLevel;

namespace ReplicationUtilite.ViewModels
{
    /// <summary>
    /// Запись проекта в прибор, one device after another: Series200 over the Jalmenex protocol,
    /// ContainersVer2 over Modbus (RTU on the serial port or TCP).
    /// </summary>
    public sealed class LoadProjectPageViewModel : PageViewModel
    {
        private readonly IResourcesRepository _resourcesRepository;
        private readonly ITransmitter _transmitter;
        private readonly Device _device;
        private readonly IVerifyDeviceService _verificationDevice;
        private readonly SerialPort _serialPort;
        private CancellationTokenSource _writeCancellation;
        private bool _isWriting;
        private string _state;

        public LoadProjectPageViewModel(IResourcesRepository resourcesRepository, ITransmitter transmitter, Device device,
            IVerifyDeviceService verificationDevice, SerialPort serialPort) : base(null)
        {
            _resourcesRepository = resourcesRepository;
            _transmitter = transmitter;
            _device = device;
            _verificationDevice = verificationDevice;
            _serialPort = serialPort;
        }

        public override string Title
        {
            get { return "Write the project"; }
        }

        public bool IsWriting
        {
            get { return _isWriting; }
            private set { Set(ref _isWriting, value); }
        }

        /// <summary>The outcome of the last write.</summary>
        public string State
        {
            get { return _state; }
            private set { Set(ref _state, value); }
        }

        public override void Activate(IMainPresenter mainPresenter)
        {
            base.Activate(mainPresenter);
            mainPresenter.NextButtonEnabled = false;
        }

        public override void Deactivate()
        {
            if (_writeCancellation != null)
                _writeCancellation.Cancel();
        }

        /// <summary>Writes the project into the connected device.</summary>
        public Task Write()
        {
            IsWriting = true;
            State = null;
            _writeCancellation = new CancellationTokenSource();
            var token = _writeCancellation.Token;
            var write = _resourcesRepository.GetDeviceContainersVersion() < DeviceVersion.Version2
                ? new StoreProjectToDeviceService(_resourcesRepository, _device, MainPresenter,
                    SynchronizationContext.Current ?? new SynchronizationContext()).StoreByJalmenex(_transmitter, token)
                : WriteByModbus(token);
            return write.ContinueWith(t =>
            {
                IsWriting = false;
                State = t.IsFaulted ? t.Exception.GetBaseInnerException().Message : t.IsCanceled ? null : Resources.ProjectWritten;
                t.GetAwaiter().GetResult();
            }, TaskContinuationOptions.ExecuteSynchronously);
        }

        private async Task WriteByModbus(CancellationToken token)
        {
            var masterFactory = new ModbusMasterFactory(_serialPort);
            var taskDelay = new TaskDelayService();
            var writeFiles = new WriteFileByModbusService(_resourcesRepository);
            IReadDeviceIdentificationService readIdentification = new ReadDeviceIdentificationService();
            IModbusConnection connection = new ModbusConnection((byte) _device.Address, new MxDesCrypter());
            if (_device.ConnectionType == ConnectionType.SerialPort)
            {
                // Over the serial line the port is opened only around each exchange.
                readIdentification = new ReadDeviceIdentificationBySerialPortService(readIdentification, _transmitter);
                connection = new SerialPortConnection(connection, _serialPort);
            }

            var writeUserProgram = new WriteUserProgramProcessor(writeFiles, MainPresenter);
            var processor = new CheckDeviceAfterWritingProcessor(readIdentification, taskDelay, masterFactory,
                new WriteFirmwareProcessor(_resourcesRepository, masterFactory, writeFiles, MainPresenter,
                    new WaitForDeviceThenWriteProcessor(masterFactory, readIdentification, taskDelay, writeUserProgram), writeUserProgram));
            // The device now connected may be the next one of a series: its firmware version is read anew.
            using (var master = await masterFactory.CreateByDevice(_device, token))
                _device.Identification = await readIdentification.ReadByModbus(master, connection, token);
            await processor.Handle(new WriteProgramCommand(connection, _device, _device.Password ?? string.Empty, null, _device.Identification), token);
        }
    }
}
