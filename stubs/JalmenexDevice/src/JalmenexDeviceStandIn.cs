// Stand-in for a device speaking the Jalmenex serial protocol on a serial line, in the frame of
// /work/brief/JALMENEX-FRAME.md: '#', packet bytes as hex pairs, '\r'; packet = flags (bit0 read,
// bit1 index present, bit2 error, bit3 11-bit address), address, name hash, [index], length,
// data, CRC-16/CCITT-FALSE. Its parameters come from a text file, one per line:
//   <name or 0xHASH>[:<index>] <value as hex bytes, or "-" for empty>
// It answers reads with the stored bytes, stores writes and echoes them, and gives an error
// answer for an unknown parameter (0xFD) or a write without data (0xFE). Frames for another
// address get no answer.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;

namespace JalmenexDevice
{
    public sealed partial class JalmenexDeviceStandIn : IDisposable
    {
        public const byte UnknownParameter = 0xFD, WrongValue = 0xFE;
        private const byte ReadFlag = 0x01, IndexFlag = 0x02, ErrorFlag = 0x04, LongAddressFlag = 0x08;

        private readonly Dictionary<(ushort Hash, ushort? Index), byte[]> _parameters = new Dictionary<(ushort, ushort?), byte[]>();
        private SerialPort _port;
        private Thread _thread;
        private volatile bool _stopped;

        public JalmenexDeviceStandIn(string parameterFile, int address = 1)
        {
            Address = address;
            foreach (var line in File.ReadAllLines(parameterFile).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
            {
                var parts = line.Split(new[] {' ', '\t'}, StringSplitOptions.RemoveEmptyEntries);
                var key = parts[0].Split(':');
                _parameters[(Hash(key[0]), key.Length > 1 ? ushort.Parse(key[1]) : (ushort?) null)] = parts[1] == "-" ? new byte[0] : FromHex(parts[1]);
            }
        }

        public int Address { get; }

        /// <summary>The stored bytes of one parameter, e.g. Value("r.oe") or Value("a.in", 2).</summary>
        public byte[] Value(string name, ushort? index = null)
        {
            lock (_parameters)
                return _parameters[(Hash(name), index)];
        }

        public void StartSerial(string portName, int baudRate = 9600, Parity parity = Parity.None, int dataBits = 8, StopBits stopBits = StopBits.One)
        {
            _port = new SerialPort(portName, baudRate, parity, dataBits, stopBits) {ReadTimeout = 200};
            _port.Open();
            _thread = new Thread(Serve) {IsBackground = true};
            _thread.Start();
        }

        /// <summary>Answers one request packet (CRC removed); null when it is not for this device.</summary>
        public byte[] Answer(byte[] packet)
        {
            var longAddress = (packet[0] & LongAddressFlag) != 0;
            var address = longAddress ? (packet[1] << 8) | packet[2] : packet[1];
            if (address != Address || (packet[0] & ErrorFlag) != 0)
                return null;
            var offset = longAddress ? 3 : 2;
            var hash = (ushort) ((packet[offset] << 8) | packet[offset + 1]);
            offset += 2;
            ushort? index = null;
            if ((packet[0] & IndexFlag) != 0)
            {
                index = (ushort) ((packet[offset] << 8) | packet[offset + 1]);
                offset += 2;
            }
            var data = packet.Skip(offset + 1).Take(packet[offset]).ToArray();
            var head = packet.Take(offset).ToArray();
            head[0] &= unchecked((byte) ~ReadFlag);

            byte[] answer = null;
            AnswerOther(packet, ref answer);
            if (answer != null)
                return answer;
            lock (_parameters)
            {
                if (!_parameters.ContainsKey((hash, index)))
                    return Error(head, UnknownParameter);
                if ((packet[0] & ReadFlag) != 0)
                    return Frame(head, _parameters[(hash, index)]);
                if (data.Length == 0)
                    return Error(head, WrongValue);
                _parameters[(hash, index)] = data;
                return Frame(head, data);
            }
        }

        /// <summary>Lets another file of this class answer packets of its own (the loader).</summary>
        partial void AnswerOther(byte[] packet, ref byte[] answer);

        /// <summary>Lets another file of this class answer loader frames, which end with 'U' (0x55).</summary>
        partial void AnswerLoader(byte[] packet, ref byte[] answer);

        private static byte[] Error(byte[] head, byte code)
        {
            head[0] |= ErrorFlag;
            return Frame(head, new[] {code});
        }

        private static byte[] Frame(byte[] head, byte[] data) => head.Concat(new[] {(byte) data.Length}).Concat(data).ToArray();

        /// <summary>The wire form of a packet: '#', hex of packet and CRC, '\r'.</summary>
        public static string ToWire(byte[] packet)
        {
            var crc = Crc16(packet);
            return "#" + string.Concat(packet.Concat(new[] {(byte) (crc >> 8), (byte) crc}).Select(b => b.ToString("X2"))) + "\r";
        }

        /// <summary>The packet of a wire frame (without '#' and '\r'); null when it is malformed or its CRC is wrong.</summary>
        public static byte[] FromWire(string frame)
        {
            if (frame.Length < 10 || frame.Length % 2 != 0 || !frame.All(Uri.IsHexDigit))
                return null;
            var bytes = FromHex(frame);
            var packet = bytes.Take(bytes.Length - 2).ToArray();
            return Crc16(packet) == ((bytes[bytes.Length - 2] << 8) | bytes[bytes.Length - 1]) ? packet : null;
        }

        public static ushort Hash(string name) =>
            name.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                ? Convert.ToUInt16(name.Substring(2), 16)
                : Crc16(Encoding.ASCII.GetBytes(name.ToLowerInvariant()));

        private static ushort Crc16(IEnumerable<byte> bytes)
        {
            var crc = 0xFFFF;
            foreach (var b in bytes)
            {
                crc ^= b << 8;
                for (var bit = 0; bit < 8; bit++)
                    crc = (crc & 0x8000) != 0 ? ((crc << 1) ^ 0x1021) & 0xFFFF : (crc << 1) & 0xFFFF;
            }
            return (ushort) crc;
        }

        private static byte[] FromHex(string hex) => Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();

        private void Serve()
        {
            var frame = new StringBuilder();
            var inFrame = false;
            while (!_stopped)
            {
                int c;
                try
                {
                    c = _port.ReadByte();
                }
                catch (TimeoutException)
                {
                    continue;
                }
                catch (Exception)
                {
                    return;
                }
                if (c == '#')
                {
                    frame.Clear();
                    inFrame = true;
                }
                else if ((c == '\r' || c == LoaderEndByte) && inFrame)
                {
                    inFrame = false;
                    var packet = FromWire(frame.ToString());
                    byte[] answer = null;
                    if (c == LoaderEndByte)
                        AnswerLoader(packet, ref answer);
                    else if (packet != null)
                        answer = Answer(packet);
                    if (answer != null)
                    {
                        // An answer ends as its request did: '\r', or 'U' for a loader frame.
                        var bytes = Encoding.ASCII.GetBytes(ToWire(answer).TrimEnd('\r') + (char) c);
                        _port.Write(bytes, 0, bytes.Length);
                    }
                }
                else if (inFrame)
                    frame.Append((char) c);
            }
        }

        public void Dispose()
        {
            _stopped = true;
            _thread?.Join(1000);
            _port?.Close();
        }
    }
}
