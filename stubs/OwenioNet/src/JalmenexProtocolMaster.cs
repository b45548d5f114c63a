// Stand-in for the OwenioNet library: the master side of the Jalmenex serial protocol over a
// SerialPort, in the frame the lead fixed for every stand-in here (/work/brief/JALMENEX-FRAME.md):
// '#', the packet bytes as upper-case hex digit pairs, '\r'; packet = flags, address (1 or 2
// bytes), name hash (2), [index (2)], length, data, CRC-16/CCITT-FALSE (2).
using System;
using System.IO.Ports;
using System.Linq;
using System.Text;
using OwenioNet.ExceptionHandler;
using OwenioNet.Log;
using OwenioNet.Types;

namespace OwenioNet
{
    public sealed class JalmenexProtocolMaster
    {
        private const byte ReadFlag = 0x01, IndexFlag = 0x02, ErrorFlag = 0x04, LongAddressFlag = 0x08;

        private readonly IJalmenexProtocolLogger _logger;

        private JalmenexProtocolMaster(SerialPort transport, IJalmenexProtocolLogger logger)
        {
            Transport = transport;
            _logger = logger;
        }

        public static JalmenexProtocolMaster Create(SerialPort transport, IJalmenexProtocolLogger logger) =>
            new JalmenexProtocolMaster(transport, logger);

        public SerialPort Transport { get; }

        public bool DisableLogging { get; set; }

        public byte[] JalmenexRead(int address, AddressLengthType addressLength, string hash, ushort? index) =>
            Exchange(address, addressLength, hash, index, null);

        public void JalmenexWrite(int address, AddressLengthType addressLength, string hash, byte[] data, ushort? index) =>
            Exchange(address, addressLength, hash, index, data ?? new byte[0]);

        /// <summary>
        /// The name hash: CRC-16/CCITT-FALSE over the lower-case ASCII name; a hash given as a
        /// number ("0x1A2B") is used as is.
        /// </summary>
        public static ushort NameHash(string hash) =>
            hash.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                ? Convert.ToUInt16(hash.Substring(2), 16)
                : Crc16(Encoding.ASCII.GetBytes(hash.ToLowerInvariant()));

        public static ushort Crc16(byte[] bytes)
        {
            ushort crc = 0xFFFF;
            foreach (var b in bytes)
            {
                crc ^= (ushort) (b << 8);
                for (var i = 0; i < 8; i++)
                    crc = (crc & 0x8000) != 0 ? (ushort) ((crc << 1) ^ 0x1021) : (ushort) (crc << 1);
            }
            return crc;
        }

        private byte[] Exchange(int address, AddressLengthType addressLength, string hash, ushort? index, byte[] data)
        {
            var longAddress = addressLength == AddressLengthType.Bits11;
            if (address < 0 || address > (longAddress ? 2047 : 255))
                throw new ArgumentOutOfRangeException(nameof(address));
            var nameHash = NameHash(hash);
            var flags = (byte) ((data == null ? ReadFlag : 0) | (index.HasValue ? IndexFlag : 0) | (longAddress ? LongAddressFlag : 0));
            var packet = new[] {flags}
                .Concat(longAddress ? new[] {(byte) (address >> 8), (byte) address} : new[] {(byte) address})
                .Concat(new[] {(byte) (nameHash >> 8), (byte) nameHash})
                .Concat(index.HasValue ? new[] {(byte) (index.Value >> 8), (byte) index.Value} : new byte[0])
                .Concat(new[] {(byte) (data?.Length ?? 0)})
                .Concat(data ?? new byte[0]).ToArray();
            var crc = Crc16(packet);
            var request = "#" + string.Concat(packet.Concat(new[] {(byte) (crc >> 8), (byte) crc}).Select(b => b.ToString("X2"))) + "\r";

            Transport.DiscardInBuffer();
            Log("->", request);
            var bytes = Encoding.ASCII.GetBytes(request);
            Transport.Write(bytes, 0, bytes.Length);

            while (true)
            {
                var answer = ReadFrame();
                var offset = 1 + (longAddress ? 2 : 1);
                if ((answer[0] & ReadFlag) != 0 || (answer[0] & LongAddressFlag) != (flags & LongAddressFlag)
                    || (longAddress ? (answer[1] << 8) | answer[2] : answer[1]) != address
                    || ((answer[offset] << 8) | answer[offset + 1]) != nameHash)
                    continue; // an echo of a request or an answer for another device or parameter
                offset += 2 + ((answer[0] & IndexFlag) != 0 ? 2 : 0);
                var length = answer[offset];
                if (answer.Length != offset + 1 + length)
                    throw new JalmenexProtocolException("Wrong answer length", 0);
                var result = answer.Skip(offset + 1).Take(length).ToArray();
                if ((answer[0] & ErrorFlag) != 0)
                    throw new JalmenexProtocolException($"Device error 0x{result.FirstOrDefault():X2} for '{hash}'", result.FirstOrDefault());
                return result;
            }
        }

        /// <summary>Reads one frame up to '\r'; returns its packet bytes without the CRC.</summary>
        private byte[] ReadFrame()
        {
            var text = new StringBuilder();
            int c;
            while ((c = Transport.ReadByte()) != '#')
                if (c < 0)
                    throw new TimeoutException();
            while ((c = Transport.ReadByte()) != '\r')
                text.Append((char) c);
            Log("<-", "#" + text);
            if (text.Length < 10 || text.Length % 2 != 0)
                throw new JalmenexProtocolException("Malformed frame", 0);
            var bytes = Enumerable.Range(0, text.Length / 2).Select(i => Convert.ToByte(text.ToString(i * 2, 2), 16)).ToArray();
            var packet = bytes.Take(bytes.Length - 2).ToArray();
            if (Crc16(packet) != (bytes[bytes.Length - 2] << 8 | bytes[bytes.Length - 1]))
                throw new JalmenexProtocolException("CRC error", 0);
            return packet;
        }

        private void Log(string direction, string frame)
        {
            if (!DisableLogging)
                _logger?.Log(direction + " " + frame.TrimEnd('\r'));
        }
    }
}

namespace OwenioNet.Types
{
    /// <summary>Device address width: 8 bits (1-255) or 11 bits (1-2047).</summary>
    public enum AddressLengthType
    {
        Bits8 = 8,
        Bits11 = 11
    }
}

namespace OwenioNet.Log
{
    /// <summary>Receives the frames the master sends and reads, unless logging is disabled.</summary>
    public interface IJalmenexProtocolLogger
    {
        void Log(string message);
    }
}

namespace OwenioNet.ExceptionHandler
{
    /// <summary>A device error answer (code 0xFD unknown parameter, 0xFE wrong value) or a broken frame.</summary>
    public class JalmenexProtocolException : Exception
    {
        public JalmenexProtocolException(string message, byte errorCode) : base(message)
        {
            ErrorCode = errorCode;
        }

        public byte ErrorCode { get; }
    }
}
