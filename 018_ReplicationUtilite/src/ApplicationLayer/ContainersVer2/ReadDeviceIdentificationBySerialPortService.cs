/*
 * Wraps another identification reader and brackets each read with the transmitter's OpenPort and
 * ClosePort. The inner reader's DeviceIdentification is returned unchanged. The iterator runs
 * lazily inside the AsyncEnumerator, so the port is opened only when the task starts executing.
 * The finally block closes the port whether the read succeeds or throws.
 */
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Jalmenex.MxProtocolCommon.Connections;
using ReplicationUtilite.DomainLayer;
using Wintellect.Threading.AsyncProgModel;

namespace ReplicationUtilite.ApplicationLayer.ContainersVer2
{
    public sealed class ReadDeviceIdentificationBySerialPortService : IReadDeviceIdentificationService
    {
        private readonly IReadDeviceIdentificationService _readDeviceIdentification;
        private readonly TransportLevel.ITransmitter _transmitter;

        public ReadDeviceIdentificationBySerialPortService(IReadDeviceIdentificationService readDeviceIdentification, TransportLevel.ITransmitter transmitter)
        {
            _readDeviceIdentification = readDeviceIdentification;
            _transmitter = transmitter;
        }

        #region IReadDeviceIdentificationService Members

        public Task<DeviceIdentification> ReadByModbus(Modbus.Device.IModbusMaster master, Jalmenex.MxProtocolCommon.Connections.IModbusConnection connection, CancellationToken token)
        {
            var ae = new AsyncEnumerator<DeviceIdentification>();

            return Task.Factory.FromAsync(ae.BeginExecute, ar => ae.EndExecute(ar), ReadByModbusAsync(ae, master, connection, token), null);
        }

        #endregion

        private IEnumerator<int> ReadByModbusAsync(AsyncEnumerator<DeviceIdentification> ae, Modbus.Device.IModbusMaster master, Jalmenex.MxProtocolCommon.Connections.IModbusConnection connection, CancellationToken token)
        {
            // OpenPort is called before the try, so if OpenPort itself throws, ClosePort is not
            // called.
            _transmitter.OpenPort();

            try
            {
                yield return _readDeviceIdentification.ReadByModbus(master, connection, token).WithAwaiter(ae);
                // GetTaskResult rethrows a failure of the inner read. The finally block still runs
                // as the iterator unwinds, so the port is closed.
                ae.Result = ae.GetTaskResult<DeviceIdentification>();
            }
            finally
            {
                _transmitter.ClosePort();
            }
        }
    }
}
