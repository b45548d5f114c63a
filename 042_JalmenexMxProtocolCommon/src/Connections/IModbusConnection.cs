/*
 * Declares asynchronous access to a device through a Modbus master: register reads and writes as
 * raw bytes or through a value converter, and whole-file transfers under an optional password.
 * Each operation accepts a cancellation token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Jalmenex.MxProtocolCommon.DataConverters;
using Modbus.Device;

namespace Jalmenex.MxProtocolCommon.Connections
{
    /// <summary>
    /// Доступ к регистрам и защищённым паролем файлам прибора через мастер Modbus.
    /// </summary>
    public interface IModbusConnection
    {
        Task WriteParameter(byte[] data, IModbusMaster master, ushort register, CancellationToken token = default(CancellationToken));

        Task WriteParameter<T>(T data, IModbusMaster master, ushort register, IModbusValueConverter<T> converter,
            CancellationToken token = default(CancellationToken));

        /// <summary>
        /// In ModbusConnection, dataLength is a count of registers, so the bytes returned number
        /// twice as many.
        /// </summary>
        Task<byte[]> ReadParameter(IModbusMaster master, ushort register, ushort dataLength, CancellationToken token = default(CancellationToken));

        /// <summary>
        /// In ModbusConnection, this overload reads the raw bytes first and then passes them
        /// through the converter.
        /// </summary>
        Task<T> ReadParameter<T>(IModbusMaster master, ushort register, ushort dataLength, IModbusValueConverter<T> converter,
            CancellationToken token = default(CancellationToken));

        /// <summary>
        /// In ModbusConnection, register is the file number written to the control block, and
        /// progressReporter receives the whole percentage sent so far.
        /// </summary>
        Task WriteFile(byte[] file, IModbusMaster master, ushort register, string password = null,
            CancellationToken token = default(CancellationToken), Action<int> progressReporter = null);

        /// <summary>
        /// In ModbusConnection, the file is read until the length the device reports is reached,
        /// then decrypted with the password.
        /// </summary>
        Task<byte[]> ReadFile(IModbusMaster master, ushort register, string password = null, CancellationToken token = default(CancellationToken));
    }
}
