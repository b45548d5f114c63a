using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using ReplicationUtilite.ApplicationLayer;
using ReplicationUtilite.DomainLayer;
using ReplicationUtilite.Factories;
using ReplicationUtilite.InfrastructureLayer.Adapters;
using ReplicationUtilite.InfrastructureLayer.Details;
using ReplicationUtilite.Properties;
using ReplicationUtilite.Views;

namespace ReplicationUtilite.ViewModels
{
    /// <summary>
    /// Настройки связи: while the page is shown the device is polled and identified.
    /// </summary>
    public sealed class PortSettingsViewModel : PageViewModel, IPortSettingsPresenter
    {
        private readonly TransmitterLazySingleton _transmitterSingleton;
        private readonly SerialPort _serialPort;
        private readonly Device _device;
        private readonly VerifyDeviceService _verificationDevice;
        private readonly IPortRepository _portRepository = new PortRepository();
        private StartPollingDeviceService _pollingService;
        private CancellationTokenSource _pollingCancellation;
        private string _portName;
        private string _ipAddress;
        private string _ipError;
        private string _password;
        private string _errorMessage;
        private string _connectingError;
        private string _deviceState;
        private string _portDescription;

        public PortSettingsViewModel(TransmitterLazySingleton transmitterSingleton, SerialPort serialPort, Device device,
            VerifyDeviceService verificationDevice, LoadProjectPage nextPage) : base(nextPage)
        {
            _transmitterSingleton = transmitterSingleton;
            _serialPort = serialPort;
            _device = device;
            _verificationDevice = verificationDevice;
            _portName = serialPort.PortName;
            _ipAddress = device.IpAddress;
            // The saved port name is added to the system's list, so a saved port that is not
            // present right now can still be chosen. Empty names are skipped.
            foreach (var name in SerialPort.GetPortNames().Concat(new[] {serialPort.PortName}).Where(n => !string.IsNullOrEmpty(n)))
                _portRepository.Store(new Port(name, name));
            ConnectionTypes = new GetAllowedConnectionTypesService(verificationDevice.ResourcesRepository).GetByContainersVersion().ToList();
        }

        public override string Title
        {
            get { return "Connection"; }
        }

        public IEnumerable<Port> Ports
        {
            get { return _portRepository.GetAll(); }
        }

        public IList<ConnectionType> ConnectionTypes { get; private set; }

        /// <summary>The running poll; it ends when the page is left.</summary>
        public Task Polling { get; private set; }

        public string PortName
        {
            get { return _portName; }
            set { Change(ref _portName, value); }
        }

        public ConnectionType ConnectionType
        {
            get { return _device.ConnectionType; }
            set
            {
                _device.ConnectionType = value;
                Restart();
            }
        }

        /// <summary>Only an address the IP converter accepts reaches the device.</summary>
        public string IpAddress
        {
            get { return _ipAddress; }
            set
            {
                try
                {
                    // The converter is used only for its FormatException. A rejected address
                    // leaves _device.IpAddress at the last accepted value, while _ipAddress keeps
                    // the typed text so the box shows what was typed.
                    new IpConverter().ConvertFrom(value);
                    _device.IpAddress = value;
                    _ipError = null;
                }
                catch (FormatException exception)
                {
                    _ipError = exception.Message;
                }

                // This runs after _ipError is updated, so a listener reading Error sees the new
                // result. It also restarts polling for rejected text.
                Change(ref _ipAddress, value);
            }
        }

        public int Address
        {
            get { return _device.Address; }
            set
            {
                _device.Address = value;
                Restart();
            }
        }

        public string Password
        {
            get { return _password; }
            set { Change(ref _password, value); }
        }

        public string Error
        {
            get
            {
                // For Ethernet, a parse error comes before the empty-address message. For any
                // other connection type, only an empty port name is an error.
                if (_device.ConnectionType == ConnectionType.Ethernet)
                    return _ipError ?? (string.IsNullOrEmpty(_ipAddress) ? Resources.IpValidationError : null);
                return string.IsNullOrEmpty(_portName) ? Resources.DeviceNotConnected : null;
            }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { Set(ref _errorMessage, value); }
        }

        public string ConnectingError
        {
            get { return _connectingError; }
            set { Set(ref _connectingError, value); }
        }

        public string DeviceState
        {
            get { return _deviceState; }
            set { Set(ref _deviceState, value); }
        }

        public string PortDescription
        {
            get { return _portDescription; }
            private set { Set(ref _portDescription, value); }
        }

        public bool ContainsPortSettingsErrors()
        {
            return !string.IsNullOrEmpty(Error);
        }

        public void UpdatePortDescription(string deviceVersionError)
        {
            // A null port name is looked up as an empty string.
            var port = _portRepository.GetByName(_portName ?? string.Empty);
            // A device version error overrides the port description. An unknown port gives null.
            PortDescription = deviceVersionError ?? (port != null ? port.Description : null);
        }

        public override void Activate(IMainPresenter mainPresenter)
        {
            base.Activate(mainPresenter);
            // "Next" is disabled on every activation. After this point only the polling service
            // gets mainPresenter.
            mainPresenter.NextButtonEnabled = false;
            // A new token source is needed on each activation, because Deactivate cancelled the
            // previous one.
            _pollingCancellation = new CancellationTokenSource();
            _pollingService = new StartPollingDeviceService(_transmitterSingleton.GetInstance(), _serialPort, _verificationDevice, this,
                _verificationDevice.ResourcesRepository, new ModbusMasterFactory(_serialPort), new DelayTimer());
            Polling = _pollingService.Start(_device, mainPresenter, _pollingCancellation.Token);
        }

        public override void Deactivate()
        {
            // Deactivate can run before any Activate, when there is nothing to cancel yet.
            // Clearing _pollingService turns later Restart calls into no-ops.
            if (_pollingCancellation != null)
                _pollingCancellation.Cancel();
            _pollingService = null;
        }

        private void Change<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            Set(ref field, value, propertyName);
            // Every settings change restarts polling, so the device is identified again with the
            // new values. This happens even when Set saw no change.
            Restart();
        }

        private void Restart()
        {
            if (_pollingService != null)
                _pollingService.Restart();
        }
    }
}
