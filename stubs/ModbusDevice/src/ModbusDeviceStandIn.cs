// Stand-in for a Modbus device: answers Modbus TCP on 127.0.0.1 and Modbus RTU on a serial line
// from coils, discrete inputs, holding and input registers held in memory. The registers come
// from a text file, one per line: "<coil|input|holding|inputregister> <address> <value>".
// Requests for another unit id get no answer; an unknown function or address gets an exception
// response (codes 1 and 2).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace ModbusDevice
{
    public sealed partial class ModbusDeviceStandIn : IDisposable
    {
        private readonly Dictionary<string, Dictionary<ushort, ushort>> _tables = new[] {"coil", "input", "holding", "inputregister"}
            .ToDictionary(kind => kind, kind => new Dictionary<ushort, ushort>());
        private readonly List<IDisposable> _resources = new List<IDisposable>();
        private volatile bool _stopped;

        public ModbusDeviceStandIn(string registerFile, byte unitId = 1)
        {
            UnitId = unitId;
            foreach (var line in File.ReadAllLines(registerFile).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
            {
                var parts = line.Split(new[] {' ', '\t'}, StringSplitOptions.RemoveEmptyEntries);
                _tables[parts[0].ToLowerInvariant()][ushort.Parse(parts[1])] = ushort.Parse(parts[2]);
            }
        }

        public byte UnitId { get; }

        /// <summary>Current value of one item, e.g. Value("holding", 10).</summary>
        public ushort Value(string kind, ushort address)
        {
            lock (_tables)
                return _tables[kind][address];
        }

        /// <summary>Listens on 127.0.0.1; port 0 picks a free port. Returns the port.</summary>
        public int StartTcp(int port = 0)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            _resources.Add(new Disposer(listener.Stop));
            Run(() =>
            {
                while (!_stopped)
                {
                    var client = listener.AcceptTcpClient();
                    lock (_resources)
                        _resources.Add(client);
                    Run(() => ServeTcp(client.GetStream()));
                }
            });
            return ((IPEndPoint) listener.LocalEndpoint).Port;
        }

        public void StartSerial(string portName, int baudRate = 9600, Parity parity = Parity.None, int dataBits = 8, StopBits stopBits = StopBits.One)
        {
            var port = new SerialPort(portName, baudRate, parity, dataBits, stopBits) {ReadTimeout = 200};
            port.Open();
            _resources.Add(port);
            Run(() => ServeSerial(port));
        }

        /// <summary>Answers one request frame (unit id, function code, data); null when the request is for another unit.</summary>
        public byte[] Answer(byte[] request)
        {
            if (request[0] != UnitId)
                return null;
            byte[] fileAnswer = null;
            AnswerFile(request, ref fileAnswer);
            AnswerFirmware(request, ref fileAnswer);
            if (fileAnswer != null)
                return fileAnswer.Length > 0 ? fileAnswer : null;
            var function = request[1];
            var start = Word(request, 2);
            var count = Word(request, 4);
            lock (_tables)
            {
                switch (function)
                {
                    case 1:
                    case 2:
                        if (!Exists(function == 1 ? "coil" : "input", start, count))
                            return Error(request, 2);
                        var bits = new byte[(count + 7) / 8];
                        for (var i = 0; i < count; i++)
                            if (_tables[function == 1 ? "coil" : "input"][(ushort) (start + i)] != 0)
                                bits[i / 8] |= (byte) (1 << (i % 8));
                        return Frame(request, new[] {(byte) bits.Length}.Concat(bits));
                    case 3:
                    case 4:
                        var table = function == 3 ? "holding" : "inputregister";
                        if (!Exists(table, start, count))
                            return Error(request, 2);
                        return Frame(request, new[] {(byte) (count * 2)}
                            .Concat(Enumerable.Range(start, count).SelectMany(a => Bytes(_tables[table][(ushort) a]))));
                    case 5:
                    case 6:
                        if (!Exists(function == 5 ? "coil" : "holding", start, 1))
                            return Error(request, 2);
                        if (function == 5 && count != 0 && count != 0xFF00)
                            return Error(request, 3);
                        _tables[function == 5 ? "coil" : "holding"][start] = function == 5 ? (ushort) (count == 0 ? 0 : 1) : count;
                        return Frame(request, request.Skip(2).Take(4));
                    case 15:
                    case 16:
                        if (!Exists(function == 15 ? "coil" : "holding", start, count))
                            return Error(request, 2);
                        for (var i = 0; i < count; i++)
                            if (function == 15)
                                _tables["coil"][(ushort) (start + i)] = (ushort) ((request[7 + i / 8] >> (i % 8)) & 1);
                            else
                                _tables["holding"][(ushort) (start + i)] = Word(request, 7 + i * 2);
                        return Frame(request, request.Skip(2).Take(4));
                    default:
                        return Error(request, 1);
                }
            }
        }

        /// <summary>Lets another file of this class answer requests of its own (file transfer); an empty answer means silence.</summary>
        partial void AnswerFile(byte[] request, ref byte[] answer);

        /// <summary>Lets the Mx firmware transfer (MxFirmware.cs) answer the writes to its window.</summary>
        partial void AnswerFirmware(byte[] request, ref byte[] answer);

        private bool Exists(string kind, ushort start, ushort count) =>
            count > 0 && Enumerable.Range(start, count).All(a => _tables[kind].ContainsKey((ushort) a));

        private static byte[] Error(byte[] request, byte code) => new[] {request[0], (byte) (request[1] | 0x80), code};

        private static byte[] Frame(byte[] request, IEnumerable<byte> data) => new[] {request[0], request[1]}.Concat(data).ToArray();

        private static ushort Word(byte[] frame, int offset) =>
            frame.Length > offset + 1 ? (ushort) ((frame[offset] << 8) | frame[offset + 1]) : (ushort) 0;

        private static byte[] Bytes(ushort value) => new[] {(byte) (value >> 8), (byte) value};

        private void ServeTcp(Stream stream)
        {
            while (!_stopped)
            {
                var header = ReadExactly(stream, 6);
                var request = ReadExactly(stream, (header[4] << 8) | header[5]);
                var answer = Answer(request);
                Intercept(stream, request, answer);
                if (answer == null)
                    continue;
                var reply = header.Take(4).Concat(Bytes((ushort) answer.Length)).Concat(answer).ToArray();
                stream.Write(reply, 0, reply.Length);
            }
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            for (var read = 0; read < count;)
            {
                var n = stream.Read(buffer, read, count - read);
                if (n == 0)
                    throw new EndOfStreamException();
                read += n;
            }

            return buffer;
        }

        private void ServeSerial(SerialPort port)
        {
            var frame = new List<byte>();
            while (!_stopped)
            {
                try
                {
                    frame.Add((byte) port.ReadByte());
                }
                catch (TimeoutException)
                {
                    // A silent line ends a frame that could not be completed, such as an unknown function.
                    if (frame.Count >= 4 && Crc(frame.Take(frame.Count - 2)).SequenceEqual(frame.Skip(frame.Count - 2)))
                        Reply(port, frame.Take(frame.Count - 2).ToArray());
                    frame.Clear();
                    continue;
                }

                if (SnifferPacket(port, frame))
                {
                    frame.Clear();
                    continue;
                }

                var length = RtuRequestLength(frame);
                if (frame.Count < length)
                    continue;
                if (Crc(frame.Take(length - 2)).SequenceEqual(frame.Skip(length - 2)))
                    Reply(port, frame.Take(length - 2).ToArray());
                frame.Clear();
            }
        }

        private void Reply(SerialPort port, byte[] request)
        {
            var answer = Answer(request);
            Intercept(port, request, answer);
            if (answer == null)
                return;
            var bytes = answer.Concat(Crc(answer)).ToArray();
            lock (port)
                port.Write(bytes, 0, bytes.Length);
        }

        /// <summary>Length of an RTU request with its CRC, once enough of it has arrived; int.MaxValue while unknown.</summary>
        private static int RtuRequestLength(List<byte> frame)
        {
            if (frame.Count < 2)
                return int.MaxValue;
            if (frame[1] >= 1 && frame[1] <= 6)
                return 8;
            if (frame[1] == 15 || frame[1] == 16)
                return frame.Count < 7 ? int.MaxValue : 9 + frame[6];
            return int.MaxValue;
        }

        private static byte[] Crc(IEnumerable<byte> data)
        {
            ushort crc = 0xFFFF;
            foreach (var b in data)
            {
                crc ^= b;
                for (var i = 0; i < 8; i++)
                    crc = (crc & 1) != 0 ? (ushort) ((crc >> 1) ^ 0xA001) : (ushort) (crc >> 1);
            }

            return new[] {(byte) crc, (byte) (crc >> 8)};
        }

        private void Run(Action action)
        {
            new Thread(() =>
            {
                try
                {
                    action();
                }
                catch (Exception) when (_stopped)
                {
                }
                catch (IOException)
                {
                }
                catch (ObjectDisposedException)
                {
                }
            }) {IsBackground = true}.Start();
        }

        public void Dispose()
        {
            _stopped = true;
            IDisposable[] resources;
            lock (_resources)
                resources = _resources.ToArray();
            foreach (var resource in resources)
                resource.Dispose();
        }

        private sealed class Disposer : IDisposable
        {
            private readonly Action _dispose;

            public Disposer(Action dispose) => _dispose = dispose;

            public void Dispose() => _dispose();
        }
    }
}
