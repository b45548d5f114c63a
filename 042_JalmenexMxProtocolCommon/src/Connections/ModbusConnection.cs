/*
 * Implements IModbusConnection on holding registers, packing bytes two to a register with the high
 * byte first. Files are encrypted by the crypter and moved through the transfer block in 240-byte
 * windows. A write stores each window, then a control block naming the file, offset and command,
 * and finally sends a commit carrying the total length. A read asks for the window at the current
 * offset, then reads the length and the window together, and repeats until the reported length is
 * reached. Every step awaits the previous one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Jalmenex.MxProtocolCommon.Cryptography;
using Jalmenex.MxProtocolCommon.DataConverters;
using Modbus;
using Modbus.Device;

namespace Jalmenex.MxProtocolCommon.Connections
{
    /// <summary>
    /// Соединение с прибором по Modbus (holding registers, big-endian words).
    /// Files go through a transfer block: control registers 0xE000 (file number), 0xE001-0xE002
    /// (offset), 0xE003 (command: 1 take the window at the offset, 2 put the file at the offset
    /// into the window, 3 commit the written file, offset = its length), 0xE004-0xE005 (file
    /// length, read), then the 120-register window at 0xE006. Files travel encrypted with the
    /// device password; the device refuses a commit it cannot decrypt (exception code 4).
    /// </summary>
    public class ModbusConnection : IModbusConnection
    {
        public const ushort FileControlRegister = 0xE000;
        public const ushort FileLengthRegister = 0xE004;
        public const ushort FileWindowRegister = 0xE006;
        public const ushort FileWindowLength = 120;
        public const ushort WriteChunkCommand = 1;
        public const ushort ReadChunkCommand = 2;
        public const ushort CommitCommand = 3;
        private const byte WrongPasswordCode = 4;

        private readonly byte _slaveAddress;
        private readonly MxDesCrypter _crypter;

        /// <summary>
        /// The slave address is sent with every request this connection makes.
        /// </summary>
        public ModbusConnection(byte slaveAddress, MxDesCrypter crypter)
        {
            if (crypter == null)
                throw new ArgumentNullException(nameof(crypter));
            _slaveAddress = slaveAddress;
            _crypter = crypter;
        }

        public Task WriteParameter(byte[] data, IModbusMaster master, ushort register, CancellationToken token = default(CancellationToken))
        {
            // Cancellation is checked only before the request is sent, because the Modbus call
            // itself is not given the token.
            token.ThrowIfCancellationRequested();
            return master.WriteMultipleRegistersAsync(_slaveAddress, register, ToRegisters(data));
        }

        public Task WriteParameter<T>(T data, IModbusMaster master, ushort register, IModbusValueConverter<T> converter,
            CancellationToken token = default(CancellationToken))
        {
            return WriteParameter(converter.ConvertBack(data), master, register, token);
        }

        public async Task<byte[]> ReadParameter(IModbusMaster master, ushort register, ushort dataLength,
            CancellationToken token = default(CancellationToken))
        {
            token.ThrowIfCancellationRequested();
            return ToBytes(await master.ReadHoldingRegistersAsync(_slaveAddress, register, dataLength).ConfigureAwait(false));
        }

        public async Task<T> ReadParameter<T>(IModbusMaster master, ushort register, ushort dataLength, IModbusValueConverter<T> converter,
            CancellationToken token = default(CancellationToken))
        {
            return converter.Convert(await ReadParameter(master, register, dataLength, token).ConfigureAwait(false));
        }

        /// <summary>
        /// The register argument is the file number placed in 0xE000, not the address the data is
        /// written to.
        /// </summary>
        public async Task WriteFile(byte[] file, IModbusMaster master, ushort register, string password = null,
            CancellationToken token = default(CancellationToken), Action<int> progressReporter = null)
        {
            // The encrypted length, not the file length, sets how many windows are sent and the
            // offset of the commit.
            var data = _crypter.Encrypt(file, password);
            // Each window holds 240 bytes, so 500 encrypted bytes go at offsets 0, 240 and 480,
            // the last window carrying 20 bytes in 10 registers. An empty result skips the loop
            // and goes straight to the commit.
            for (var offset = 0; offset < data.Length; offset += FileWindowLength * 2)
            {
                token.ThrowIfCancellationRequested();
                var chunk = data.Skip(offset).Take(FileWindowLength * 2).ToArray();
                await master.WriteMultipleRegistersAsync(_slaveAddress, FileWindowRegister, ToRegisters(chunk)).ConfigureAwait(false);
                // The control block follows the window so that the device takes data that is
                // already in place.
                await master.WriteMultipleRegistersAsync(_slaveAddress, FileControlRegister, Control(register, offset, WriteChunkCommand))
                    .ConfigureAwait(false);
                // Progress is a whole percentage of the encrypted bytes; for 500 bytes it reports
                // 48, 96 and 100.
                progressReporter?.Invoke((offset + chunk.Length) * 100 / data.Length);
            }

            try
            {
                await master.WriteMultipleRegistersAsync(_slaveAddress, FileControlRegister, Control(register, data.Length, CommitCommand))
                    .ConfigureAwait(false);
            }
            catch (SlaveException e) when (e.SlaveExceptionCode == WrongPasswordCode)
            {
                // Only code 4 from the commit is turned into this exception; any other
                // SlaveException, or one from a window write, propagates unchanged.
                throw new CryptographicException("The device refused the file: wrong password.", e);
            }
        }

        public async Task<byte[]> ReadFile(IModbusMaster master, ushort register, string password = null,
            CancellationToken token = default(CancellationToken))
        {
            var data = new List<byte>();
            // The length is read again from the device on every pass, and the loop ends once the
            // gathered bytes reach the latest reported length.
            var length = 0;
            do
            {
                token.ThrowIfCancellationRequested();
                await master.WriteMultipleRegistersAsync(_slaveAddress, FileControlRegister, Control(register, data.Count, ReadChunkCommand))
                    .ConfigureAwait(false);
                // One request reads the two length registers and the 120-register window together,
                // 122 registers in all.
                var answer = await master.ReadHoldingRegistersAsync(_slaveAddress, FileLengthRegister, FileWindowLength + 2).ConfigureAwait(false);
                // The length spans two registers, high word first, so 0x0000 and 0x01F4 give 500.
                length = (answer[0] << 16) | answer[1];
                // Only the bytes still missing are kept, so 500 bytes arrive as 240, 240 and 20,
                // and the rest of the last window is dropped. A reported length of 0 ends the loop
                // after one pass with no data.
                data.AddRange(ToBytes(answer.Skip(2).ToArray()).Take(length - data.Count));
            } while (data.Count < length);

            return _crypter.Decrypt(data.ToArray(), password);
        }

        private static ushort[] Control(ushort file, int offset, ushort command)
        {
            // The offset is split into a high and a low word, so 500 becomes 0x0000 and 0x01F4,
            // and offsets past 65535 can still be addressed.
            return new[] {file, (ushort) (offset >> 16), (ushort) offset, command};
        }

        private static ushort[] ToRegisters(byte[] data)
        {
            // An odd byte count leaves the low byte of the last register as zero, so {0x12, 0x34,
            // 0x56} becomes 0x1234 and 0x5600.
            var registers = new ushort[(data.Length + 1) / 2];
            for (var i = 0; i < data.Length; i++)
                registers[i / 2] |= (ushort) (i % 2 == 0 ? data[i] << 8 : data[i]);
            return registers;
        }

        private static byte[] ToBytes(ushort[] registers)
        {
            // Unpacks each register high byte first, the reverse of ToRegisters; a zero pad byte
            // added on writing comes back as a byte.
            return registers.SelectMany(r => new[] {(byte) (r >> 8), (byte) r}).ToArray();
        }
    }
}
