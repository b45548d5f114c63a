// Stand-in for a HART field device on a serial line. It answers the universal and common
// practice commands the configurer sends: 0 (identity, by polling address), 1 (PV), 2 (loop
// current, percent of range), 15 (output information), 6 (polling address), 34 (damping),
// 35 (range values), 40 (fixed current), 42 (device reset), 43 (set PV zero), 44 (PV unit),
// 47 (transfer function). Its values come from a text file, one "<name> <value>" a line:
//   polling manufacturer devicetype deviceid(hex, 3 bytes) unit pv current upper lower damping
//   transfer alarm
// An unknown command answers response code 64, too few data bytes code 5, a negative damping
// code 4. Frames for another
// address, or with a wrong checksum, get no answer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;

namespace HartDevice
{
    /// <summary>
    /// Keeps the values read from the text file in one dictionary, which Answer reads and
    /// overwrites under a lock shared with the indexer. StartSerial opens the port and runs Serve
    /// on a background thread. Serve skips preambles and stray bytes, sizes each frame from its
    /// delimiter and byte count, checks the XOR checksum and hands the request to Answer. A bad
    /// checksum or a frame Answer refuses gets silence; otherwise Serve writes five 0xFF preambles,
    /// the answer and its checksum. Dispose stops the loop, waits up to a second for the thread and
    /// closes the port.
    /// </summary>
    public sealed class HartDeviceStandIn : IDisposable
    {
        public const byte CommandNotImplemented = 64, TooFewDataBytes = 5, PassedParameterTooSmall = 4;

        private readonly Dictionary<string, string> _values;
        private SerialPort _port;
        private Thread _thread;
        private volatile bool _stopped;

        public HartDeviceStandIn(string valueFile)
        {
            _values = File.ReadAllLines(valueFile).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#"))
                .Select(l => l.Split(new[] {' ', '\t'}, 2, StringSplitOptions.RemoveEmptyEntries))
                .ToDictionary(p => p[0].ToLowerInvariant(), p => p[1].Trim());
        }

        /// <summary>Resets done by command 42.</summary>
        public int Resets { get; private set; }

        public string this[string name]
        {
            get { lock (_values) return _values[name]; }
        }

        public void StartSerial(string portName, int baudRate = 1200, Parity parity = Parity.Odd, int dataBits = 8, StopBits stopBits = StopBits.One)
        {
            _port = new SerialPort(portName, baudRate, parity, dataBits, stopBits) {ReadTimeout = 200};
            _port.Open();
            _thread = new Thread(Serve) {IsBackground = true};
            _thread.Start();
        }

        private byte Byte(string name) => (byte) Number(name);
        private int Number(string name) => _values[name].StartsWith("0x") ? Convert.ToInt32(_values[name].Substring(2), 16) : int.Parse(_values[name]);
        private byte[] Float(string name) => BitConverter.GetBytes(float.Parse(_values[name], CultureInfo.InvariantCulture)).Reverse().ToArray();
        private void SetFloat(string name, byte[] data, int offset) =>
            _values[name] = BitConverter.ToSingle(data.Skip(offset).Take(4).Reverse().ToArray(), 0).ToString("R", CultureInfo.InvariantCulture);
        private byte[] LongAddress() =>
            new[] {(byte) (Byte("manufacturer") & 0x3F), Byte("devicetype")}.Concat(DeviceId()).ToArray();
        private byte[] DeviceId() => Enumerable.Range(0, 3).Select(i => Convert.ToByte(_values["deviceid"].Substring(i * 2, 2), 16)).ToArray();

        /// <summary>
        /// Answers one request frame (delimiter to data, checksum checked by the caller): the answer
        /// frame without preambles and checksum, or null when it is not for this device.
        /// </summary>
        public byte[] Answer(byte[] frame)
        {
            lock (_values)
            {
                var isLong = (frame[0] & 0x80) != 0;
                var address = frame.Skip(1).Take(isLong ? 5 : 1).ToArray();
                if (isLong ? !address.Select((b, i) => i == 0 ? (byte) (b & 0x3F) : b).SequenceEqual(LongAddress())
                        : (address[0] & 0x3F) != Byte("polling"))
                    return null;
                var command = frame[isLong ? 6 : 2];
                var data = frame.Skip(isLong ? 8 : 4).Take(frame[isLong ? 7 : 3]).ToArray();
                if (!isLong && command != 0)
                    return null;
                byte code = 0;
                byte[] reply;
                switch (command)
                {
                    case 0:
                        reply = new byte[] {254, Byte("manufacturer"), Byte("devicetype"), 5, 5, 1, 1, 0x08, 0}.Concat(DeviceId()).ToArray();
                        break;
                    case 1:
                        reply = new[] {Byte("unit")}.Concat(Float("pv")).ToArray();
                        break;
                    case 2:
                        var percent = (float.Parse(_values["pv"], CultureInfo.InvariantCulture) - float.Parse(_values["lower"], CultureInfo.InvariantCulture))
                                      / (float.Parse(_values["upper"], CultureInfo.InvariantCulture) - float.Parse(_values["lower"], CultureInfo.InvariantCulture)) * 100;
                        reply = Float("current").Concat(BitConverter.GetBytes(percent).Reverse()).ToArray();
                        break;
                    case 15:
                        reply = new[] {Byte("alarm"), Byte("transfer"), Byte("unit")}.Concat(Float("upper")).Concat(Float("lower")).Concat(Float("damping")).ToArray();
                        break;
                    case 6 when data.Length >= 1:
                        _values["polling"] = data[0].ToString();
                        reply = data.Take(1).ToArray();
                        break;
                    case 34 when data.Length >= 4 && BitConverter.ToSingle(data.Take(4).Reverse().ToArray(), 0) < 0:
                        code = PassedParameterTooSmall;
                        reply = data.Take(4).ToArray();
                        break;
                    case 34 when data.Length >= 4:
                        SetFloat("damping", data, 0);
                        reply = data.Take(4).ToArray();
                        break;
                    case 35 when data.Length >= 9:
                        _values["unit"] = data[0].ToString();
                        SetFloat("upper", data, 1);
                        SetFloat("lower", data, 5);
                        reply = data.Take(9).ToArray();
                        break;
                    case 40 when data.Length >= 4:
                        SetFloat("current", data, 0);
                        reply = data.Take(4).ToArray();
                        break;
                    // Only counts the reset and answers; the values, port and thread stay as they
                    // were, where a real HART device restarts after answering.
                    case 42:
                        Resets++;
                        reply = new byte[0];
                        break;
                    case 43:
                        _values["pv"] = "0";
                        reply = new byte[0];
                        break;
                    case 44 when data.Length >= 1:
                        _values["unit"] = data[0].ToString();
                        reply = data.Take(1).ToArray();
                        break;
                    case 47 when data.Length >= 1:
                        _values["transfer"] = data[0].ToString();
                        reply = data.Take(1).ToArray();
                        break;
                    case 6:
                    case 34:
                    case 35:
                    case 40:
                    case 44:
                    case 47:
                        code = TooFewDataBytes;
                        reply = new byte[0];
                        break;
                    default:
                        code = CommandNotImplemented;
                        reply = new byte[0];
                        break;
                }
                // The second status byte is always 0, so no device status is ever reported, not
                // even the configuration-changed flag a real HART device raises after a write.
                return new[] {(byte) (isLong ? 0x86 : 0x06)}.Concat(address).Concat(new[] {command, (byte) (reply.Length + 2), code, (byte) 0})
                    .Concat(reply).ToArray();
            }
        }

        private static byte Checksum(IEnumerable<byte> bytes)
        {
            byte sum = 0;
            foreach (var b in bytes)
                sum ^= b;
            return sum;
        }

        private void Serve()
        {
            var frame = new List<byte>();
            var needed = -1;
            while (!_stopped)
            {
                int c;
                try
                {
                    c = _port.ReadByte();
                }
                catch (TimeoutException)
                {
                    frame.Clear();
                    continue;
                }
                catch (Exception)
                {
                    return;
                }
                if (frame.Count == 0 && (c == 0xFF || (c & 0x7F) != 0x02))
                    continue;
                frame.Add((byte) c);
                var addressLength = (frame[0] & 0x80) != 0 ? 5 : 1;
                if (frame.Count == addressLength + 3)
                    needed = addressLength + 3 + frame[addressLength + 2] + 1;
                if (frame.Count != needed)
                    continue;
                var request = frame.Take(frame.Count - 1).ToArray();
                var checksumOk = Checksum(request) == frame[frame.Count - 1];
                frame.Clear();
                needed = -1;
                var answer = checksumOk ? Answer(request) : null;
                if (answer == null)
                    continue;
                var bytes = Enumerable.Repeat((byte) 0xFF, 5).Concat(answer).Concat(new[] {Checksum(answer)}).ToArray();
                _port.Write(bytes, 0, bytes.Length);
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
