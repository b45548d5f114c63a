/*
 * Keeps checking the connection to a device until the caller's token is cancelled, and shows each
 * result on the port settings and main presenters. Start and Restart run Wintellect
 * AsyncEnumerator iterators as Tasks. Start's loop either waits while the port settings have
 * errors or runs one PollDevice pass, which picks the Jalmenex or Modbus path by the containers
 * version. Restart shares _devicePollingCancellation with the loop: after a one-second quiet
 * period it cancels the pass in progress, so the next pass rereads the settings.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;
using Modbus.Device;
using Jalmenex.MxProtocolCommon.Connections;
using Jalmenex.MxProtocolCommon.Cryptography;
using ReplicationUtilite.ApplicationLayer.ContainersVer2;
using ReplicationUtilite.DomainLayer;
using ReplicationUtilite.Properties;
using TransportLevel;
using Task = System.Threading.Tasks.Task;
using Wintellect.Threading.AsyncProgModel;
using JalmenexProtocol = TransportLevel.JalmenexProtocol;

namespace ReplicationUtilite.ApplicationLayer
{
    /// <summary>
    /// Отвечает за циклический опрос связи с прибором.
    /// Под циклом подразумевается одна итерация обращения к прибору и чтения его Id.
    /// </summary>
    public class StartPollingDeviceService
    {
        private readonly ITransmitter _transmitter;
        private readonly SerialPort _serialPort;
        private readonly IVerifyDeviceService _verificationDevice;
        private readonly IPortSettingsPresenter _portSettingsPresenter;
        private readonly IResourcesRepository _resourcesRepository;
        private readonly IModbusMasterFactory _modbusMasterFactory;
        private readonly IDelayTimer _delayTimer;
        /// <summary>
        /// Source for the pass now running. Start creates and disposes one per pass, and
        /// RestartAsync cancels it, possibly after it has been disposed.
        /// </summary>
        CancellationTokenSource _devicePollingCancellation;
        /// <summary>
        /// Source for the most recent pending Restart delay. Each new Restart swaps in its own
        /// source and cancels the one before it.
        /// </summary>
        private CancellationTokenSource _delayTimeCancellation;

		internal StartPollingDeviceService(ITransmitter transmitter, SerialPort serialPort, IVerifyDeviceService verificationDevice, IPortSettingsPresenter portSettingsPresenter, IResourcesRepository resourcesRepository, IModbusMasterFactory modbusMasterFactory, IDelayTimer delayTimer)
        {
            _transmitter = transmitter;
            _serialPort = serialPort;
            _verificationDevice = verificationDevice;
            _portSettingsPresenter = portSettingsPresenter;
            _resourcesRepository = resourcesRepository;
            _modbusMasterFactory = modbusMasterFactory;
            _delayTimer = delayTimer;
        }

        public Task Start(Device device, IMainPresenter mainPresenter, CancellationToken cancellationToken)
        {
            var ae = new AsyncEnumerator();
            return Task.Factory.FromAsync(
                ae.BeginExecute, 
                ae.EndExecute, 
                Start(ae, device, _serialPort, mainPresenter, cancellationToken), 
                null);
        }

        public Task Restart()
        {
            var ae = new AsyncEnumerator();
            return Task.Factory.FromAsync(
                ae.BeginExecute,
                ae.EndExecute,
                RestartAsync(ae),
                null);
        }

        /// <summary>
        /// Debounces restarts: if Restart is called three times within a second, the later
        /// exchanges cancel the first two delays, and only the third cancels polling after its full
        /// 1000 ms.
        /// </summary>
        private IEnumerator<int> RestartAsync(AsyncEnumerator ae) 
        {
            using (var cts = new CancellationTokenSource())
            {
                try
                {
                    // Exchange publishes this call's source atomically and returns the one it
                    // replaces. That source may already be disposed by its own using block, hence
                    // the catch.
                    var oldCancellate = Interlocked.Exchange(ref _delayTimeCancellation, cts);
                    if (oldCancellate != null)
                        oldCancellate.Cancel();
                }
                catch (ObjectDisposedException)
                { }
                yield return _delayTimer.Delay(1000, cts.Token).WithAwaiter(ae);

                try
                {
                    ae.GetTaskResult();
                }
                catch (OperationCanceledException)
                {
                    // A newer Restart cancelled this delay, so that call takes over and this one
                    // does nothing more.
                    yield break;
                }

                try
                {
                    // Cancelling the pass makes Start show ConnectionInProgress and begin a new
                    // pass with the current port name. If the pass has already finished, its
                    // source may be disposed.
                    if (_devicePollingCancellation != null)
                        _devicePollingCancellation.Cancel();
                }
                catch (ObjectDisposedException)
                { }
            }
        }
        
        private IEnumerator<int> Start(AsyncEnumerator ae, Device device, SerialPort serialPort, IMainPresenter mainPresenter, CancellationToken cancellationToken)
        {
            DeviceIdentification currentDevice;
            do
            {
                // While the port settings have errors, no connection is attempted. Next stays
                // disabled, the settings error is shown as the connecting error, and the loop
                // checks again after one second.
                if (_portSettingsPresenter.ContainsPortSettingsErrors())
                {
                    mainPresenter.NextButtonEnabled = false;
            
                    _portSettingsPresenter.ErrorMessage = null;
                    _portSettingsPresenter.ConnectingError = _portSettingsPresenter.Error;
                    _portSettingsPresenter.DeviceState = Resources.DeviceNotConnected;
                    yield return _delayTimer.Delay(1000, cancellationToken).WithAwaiter(ae);
                    ae.GetTaskResult();
                }
                else
                {
                    // Assigned on every pass, so a port chosen since the last pass is used.
                    serialPort.PortName = _portSettingsPresenter.PortName;
                    // The field gets a new source each pass, and that source is disposed when the
                    // pass completes, before its result is examined below.
                    using (_devicePollingCancellation = new CancellationTokenSource())
                    {
                        Func<AsyncEnumerator, IEnumerator<int>> pollDeviceFunc = null;

                        // The linked source ends the pass when either the caller cancels or
                        // Restart cancels the field's source.
                        using (var devicePollingCancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, _devicePollingCancellation.Token))
                        {
                            yield return ae.FromAsyncEnumerator(pollDeviceFunc ?? (pollDeviceFunc = enumerator => PollDevice(enumerator, device, devicePollingCancellation.Token))).WithAwaiter(ae);
                        }
                    }
                    try
                    {
                        // The pass's failure surfaces at GetTaskResult. On success the connecting
                        // error is cleared and Next is enabled.
                        ae.GetTaskResult();
                        _portSettingsPresenter.ConnectingError = null;
                        mainPresenter.NextButtonEnabled = true;
                    }
                    catch (ObjectDisposedException)
                    {
                        // An ObjectDisposedException ends the loop without changing the connecting
                        // error or the Next button.
                        yield break;
                    }
                    catch (Exception exc)
                    {
                        device.Identification = null;
                        // Cancellation, including by Restart, is shown as ConnectionInProgress.
                        // Any other failure shows its own message, and the identification is
                        // cleared.
                        _portSettingsPresenter.ConnectingError = exc is OperationCanceledException ? Resources.ConnectionInProgress : exc.Message;
                        mainPresenter.NextButtonEnabled = false;
                    }
                    finally
                    {
                        currentDevice = device.Identification;
                        // DeviceState follows device.Identification: Resources.String14 formatted
                        // with DevValue and VerValue, or DeviceNotConnected when it is null.
                        _portSettingsPresenter.DeviceState = currentDevice != null ? string.Format(Resources.String14, currentDevice.DevValue, currentDevice.VerValue) : Resources.DeviceNotConnected;
                    }
                    // A half-second pause separates passes. The loop condition then checks the
                    // caller's token between passes.
                    yield return _delayTimer.Delay(500, cancellationToken).WithAwaiter(ae);
                    ae.GetTaskResult();
                }
            } while (!cancellationToken.IsCancellationRequested);
        }

        /// <summary>
        /// Picks the protocol by device generation: older generations use the Jalmenex protocol,
        /// Version2 uses Modbus.
        /// </summary>
        private IEnumerator<int> PollDevice(AsyncEnumerator ae, Device device, CancellationToken token)
        {
            // These are set only for their matching exceptions and written in the finally block. A
            // pass without those errors writes null and so clears the earlier messages.
            string passwordCheckError = null;
            string deviceVersionError = null;
            var version = _resourcesRepository.GetDeviceContainersVersion();
            // Versions below Version2 use Jalmenex and Version2 uses Modbus; any later version
            // throws before any I/O.
            if (version < DeviceVersion.Version2)
                yield return ae.FromAsyncEnumerator(enumerator => PollDeviceByJalmenex(enumerator, device, token)).WithAwaiter(ae);
            else if (version == DeviceVersion.Version2)
                yield return ae.FromAsyncEnumerator(enumerator => PollDeviceByModbus(enumerator, device, token)).WithAwaiter(ae);
            else
                throw new NotSupportedException();

            try
            {
                ae.GetTaskResult();
            }
            catch (DeviceVersionException exc)
            {
                // A version mismatch is not rethrown: it is shown only through
                // UpdatePortDescription, and Start treats the pass as successful.
                deviceVersionError = exc.Message;
            }
            catch (EnteredWrongPasswordException exc)
            {
                passwordCheckError = exc.Message;
                // A wrong password is recorded for the presenter and rethrown, so Start treats the
                // pass as failed.
                throw;
            }
            finally
            {
                _portSettingsPresenter.UpdatePortDescription(deviceVersionError);
                _portSettingsPresenter.ErrorMessage = passwordCheckError;
            }
        }

        private IEnumerator<int> PollDeviceByJalmenex(AsyncEnumerator ae, Device device, CancellationToken token)
        {
            // The Jalmenex protocol runs only over the serial port.
            if (device.ConnectionType != ConnectionType.SerialPort)
                throw new NotSupportedException();

			// The port is opened before verification and closed in finally, so it is released
			// whether verification succeeds, fails or is cancelled.
			_transmitter.OpenPort();
            yield return _verificationDevice.VerifyByJalmenex(device, new JalmenexProtocol(), _transmitter, new JalmenexParametersController(device), token).WithAwaiter(ae);
            try
            {
                ae.GetTaskResult();
            }
            finally
            {
                _transmitter.ClosePort();
            }
        }

		private IEnumerator<int> PollDeviceByModbus(AsyncEnumerator ae, Device device, CancellationToken token)
		{
            yield return _modbusMasterFactory.CreateByDevice(device, token).WithAwaiter(ae);
            // The master made for this pass is disposed when the using block is left, on success
            // or failure.
            using (var master = ae.GetTaskResult<IModbusMaster>())
			{
			    // Each pass builds a new connection, with the device address narrowed to a byte
			    // and an MxDesCrypter, plus a new password service.
			    var connection = new ModbusConnection((byte)device.Address, new MxDesCrypter());
                var getPasswordService = new CheckDevicePasswordService();
                switch (device.ConnectionType)
                {
                    case ConnectionType.SerialPort:
                        // Over the serial port, the shared transmitter is opened and closed around
                        // verification, as on the Jalmenex path.
                        _transmitter.OpenPort();
                        yield return _verificationDevice.VerifyByModbus(device, master, connection, getPasswordService, _portSettingsPresenter, token).WithAwaiter(ae);
                        try
                        {
                            ae.GetTaskResult();
                        }
                        finally
                        {
                            _transmitter.ClosePort();
                        }
                        break;
                    case ConnectionType.Ethernet:
                        // The Ethernet path does not use the transmitter, so no port is opened or
                        // closed.
                        yield return _verificationDevice.VerifyByModbus(device, master, connection, getPasswordService, _portSettingsPresenter, token).WithAwaiter(ae);
                        ae.GetTaskResult();
                        break;
                    default:
                        throw new NotSupportedException();
                }
			}
		}
	}
}
