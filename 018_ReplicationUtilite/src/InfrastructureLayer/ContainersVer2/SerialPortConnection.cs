/*
 * Wraps an existing Modbus connection and forwards the four parameter read and write calls to it
 * unchanged. For file transfers it opens the serial port first, runs the inner transfer, and
 * closes the port in a continuation. Parameter calls leave the port's state alone, so the port
 * must be open at that point by some other means. The port must be closed before WriteFile or
 * ReadFile is called, because SerialPort.Open throws on a port that is already open.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Modbus.Device;
using Jalmenex.MxProtocolCommon.Connections;
using Jalmenex.MxProtocolCommon.DataConverters;

namespace ReplicationUtilite.InfrastructureLayer.ContainersVer2
{
    internal sealed class SerialPortConnection : IModbusConnection
    {
        private readonly IModbusConnection _connection;
        private readonly System.IO.Ports.SerialPort _serialPort;

        /// <summary>
        /// Only the inner connection is null-checked; the port is used only by the two file
        /// methods.
        /// </summary>
        public SerialPortConnection(IModbusConnection connection, System.IO.Ports.SerialPort serialPort)
        {
            if (connection == null)
                throw new ArgumentNullException(nameof(connection));

            _connection = connection;
            _serialPort = serialPort;
        }

        public Task WriteParameter(byte[] data, IModbusMaster master, ushort register, CancellationToken token = default(CancellationToken))
        {
            return _connection.WriteParameter(data, master, register, token);
        }

        public Task WriteParameter<T>(T data, IModbusMaster master, ushort register, IModbusValueConverter<T> converter,
            CancellationToken token = default(CancellationToken))
        {
            return _connection.WriteParameter(data, master, register, converter, token);
        }

        public Task<byte[]> ReadParameter(IModbusMaster master, ushort register, ushort dataLength,
            CancellationToken token = default(CancellationToken))
        {
            return _connection.ReadParameter(master, register, dataLength, token);
        }

        public Task<T> ReadParameter<T>(IModbusMaster master, ushort register, ushort dataLength, IModbusValueConverter<T> converter, CancellationToken token = default(CancellationToken))
        {
            return _connection.ReadParameter(master, register, dataLength, converter, token);
        }

        public Task WriteFile(byte[] file, IModbusMaster master, ushort register, string password = null, CancellationToken token = default(CancellationToken), Action<int> progressReporter = null)
        {
            // If Open throws, the exception is raised from this call directly rather than as a
            // faulted task, and nothing is sent.
            _serialPort.Open();
            var contTask = _connection.WriteFile(file, master, register, password, token, progressReporter);
            // The close runs on the caller's synchronization context, so this must be called where
            // one exists, such as the UI thread. Otherwise FromCurrentSynchronizationContext
            // throws.
            // The close is not tied to the token, so a cancelled transfer closes the port too; a
            // failed transfer is rethrown after the close.
            return contTask.ContinueWith(t =>
            {
                _serialPort.Close();
                // GetResult rethrows the transfer's own exception, not an AggregateException, so
                // callers see the original error type.
                t.GetAwaiter().GetResult();
            }, CancellationToken.None, TaskContinuationOptions.None,
            TaskScheduler.FromCurrentSynchronizationContext());
        }

        public Task<byte[]> ReadFile(IModbusMaster master, ushort register, string password = null, CancellationToken token = default(CancellationToken))
        {
            // Uses the same pattern as WriteFile: the port is closed on the current
            // synchronization context whether the read succeeds, fails or is cancelled.
            _serialPort.Open();
            var contTask = _connection.ReadFile(master, register, password, token);
            return contTask.ContinueWith(t =>
            {
                _serialPort.Close();
                // The downloaded bytes are passed on only after the close, and a failed read is
                // rethrown after the port has been released.
                return t.GetAwaiter().GetResult();
            }, CancellationToken.None,
            TaskContinuationOptions.None,
            TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
