// Stand-in for Communication.HartLite, a HART master over a SerialPort (the fork's API as its
// callers use it). Frames: preambles (0xFF), delimiter (0x02 short / 0x82 long request, 0x06 /
// 0x86 answer), address (1 byte polling address or 5 bytes long address, top bit = primary
// master), command, byte count, data (an answer starts with two response-code bytes), then the
// XOR of every byte from the delimiter on. Sends return at once; the answer arrives through
// Receive, and a silent device raises nothing.
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;

namespace Communication.HartLite
{
    public enum OpenResult
    {
        Success,
        ComPortNotExisting,
        ComPortIsOpenAlreadyOpen,
        UnknownComPortError
    }

    public class HartCommunicationLite
    {
        private readonly SerialPort _port;
        private readonly object _sync = new object();
        private bool _openedHere;

        public HartCommunicationLite(SerialPort port)
        {
            _port = port;
        }

        public int PreambleLength { get; set; } = 5;

        public event EventHandler<CommandResult> Receive;

        /// <summary>Opens the port unless it is open already (a pooled connection).</summary>
        public OpenResult Open()
        {
            try
            {
                if (!_port.IsOpen)
                {
                    _port.Open();
                    _openedHere = true;
                }
                if (_port.ReadTimeout == SerialPort.InfiniteTimeout)
                    _port.ReadTimeout = 2000;
                return OpenResult.Success;
            }
            catch (System.IO.IOException)
            {
                return OpenResult.ComPortNotExisting;
            }
            catch (UnauthorizedAccessException)
            {
                return OpenResult.ComPortIsOpenAlreadyOpen;
            }
            catch (Exception)
            {
                return OpenResult.UnknownComPortError;
            }
        }

        /// <summary>Closes the port only if Open opened it.</summary>
        public void Close()
        {
            if (_openedHere && _port.IsOpen)
                _port.Close();
            _openedHere = false;
        }

        public void SendZeroCommandAsync(byte pollingAddress) =>
            Send(new[] {(byte) 0x02, (byte) (0x80 | (pollingAddress & 0x3F)), (byte) 0, (byte) 0});

        public void SendAsync(LongAddress address, byte command, byte[] data)
        {
            data = data ?? new byte[0];
            var frame = new List<byte> {0x82};
            frame.AddRange(address.Bytes);
            frame[1] |= 0x80;
            frame.Add(command);
            frame.Add((byte) data.Length);
            frame.AddRange(data);
            Send(frame.ToArray());
        }

        private void Send(byte[] frame)
        {
            var bytes = Enumerable.Repeat((byte) 0xFF, PreambleLength).Concat(frame).Concat(new[] {Checksum(frame)}).ToArray();
            Task.Run(() =>
            {
                CommandResult result;
                lock (_sync)
                {
                    _port.DiscardInBuffer();
                    _port.Write(bytes, 0, bytes.Length);
                    try
                    {
                        result = ReadAnswer();
                    }
                    catch (Exception)
                    {
                        return; // silence, a broken frame or a closed port: no answer
                    }
                }
                if (result != null)
                    Receive?.Invoke(this, result);
            });
        }

        /// <summary>Reads one answer frame; null when its checksum is wrong.</summary>
        private CommandResult ReadAnswer()
        {
            int delimiter;
            while ((delimiter = ReadByte()) == 0xFF)
            {
            }
            if ((delimiter & 0x7F) != 0x06)
                throw new InvalidOperationException("Not an answer delimiter");
            var frame = new List<byte> {(byte) delimiter};
            var addressLength = (delimiter & 0x80) != 0 ? 5 : 1;
            for (var i = 0; i < addressLength + 2; i++)
                frame.Add(ReadByte());
            var count = frame[frame.Count - 1];
            for (var i = 0; i < count; i++)
                frame.Add(ReadByte());
            if (ReadByte() != Checksum(frame) || count < 2)
                return null;
            var body = frame.Skip(addressLength + 3).ToArray();
            return new CommandResult(frame.Skip(1).Take(addressLength).ToArray(), frame[addressLength + 1],
                new ResponseCode(body[0], body[1]), body.Skip(2).ToArray());
        }

        private byte ReadByte() => (byte) _port.ReadByte();

        public static byte Checksum(IEnumerable<byte> bytes) => bytes.Aggregate((byte) 0, (x, b) => (byte) (x ^ b));
    }

    /// <summary>The two status bytes that open every answer.</summary>
    public class ResponseCode
    {
        public ResponseCode(byte firstByte, byte secondByte)
        {
            FirstByte = firstByte;
            SecondByte = secondByte;
        }

        public byte FirstByte { get; }
        public byte SecondByte { get; }
    }

    public class CommandResult : EventArgs
    {
        public CommandResult(byte[] address, byte commandNumber, ResponseCode responseCode, byte[] data)
        {
            Address = address;
            CommandNumber = commandNumber;
            ResponseCode = responseCode;
            Data = data;
        }

        public byte[] Address { get; }
        public byte CommandNumber { get; }
        public ResponseCode ResponseCode { get; }
        public byte[] Data { get; }
    }

    /// <summary>A polling address (0-63).</summary>
    public class ShortAddress
    {
        private readonly byte[] _bytes;

        public ShortAddress(byte pollingAddress)
        {
            _bytes = new[] {pollingAddress};
        }

        public byte this[int index] => _bytes[index];
    }

    /// <summary>
    /// The unique 5-byte address: manufacturer id (6 bits), device type, 3-byte device id. The
    /// master bit is set when a frame is built.
    /// </summary>
    public class LongAddress
    {
        public LongAddress(byte manufacturerId, byte deviceType, byte[] deviceId)
        {
            Bytes = new[] {(byte) (manufacturerId & 0x3F), deviceType}.Concat(deviceId.Take(3)).ToArray();
        }

        public byte[] Bytes { get; }

        public override string ToString() => BitConverter.ToString(Bytes);
    }
}
