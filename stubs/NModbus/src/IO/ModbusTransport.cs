// Stand-in for NModbus4 (not served by a registry): sends a request and reads the answer, over
// Modbus RTU (serial line, CRC-16) or Modbus TCP (MBAP header).
using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;
using Modbus.Message;
using Modbus.Utility;

namespace Modbus.IO
{
    public abstract class ModbusTransport : IDisposable
    {
        public abstract int ReadTimeout { get; set; }

        public abstract int WriteTimeout { get; set; }

        /// <summary>Sends the request and returns the device's answer; an exception answer is thrown as <see cref="SlaveException"/>.</summary>
        internal T UnicastMessage<T>(IModbusMessage request) where T : IModbusMessage, new()
        {
            // Each request goes out once. NModbus4 retries a failed exchange (three times by
            // default, set by its Retries property), which this stub lacks.
            var frame = Exchange(request);
            if (frame[0] != request.SlaveAddress || (frame[1] & 0x7F) != request.FunctionCode)
                throw new IOException($"Unexpected answer: slave {frame[0]}, function {frame[1]}.");
            if (frame[1] > 0x80)
                throw new SlaveException(ModbusMessageFactory.CreateModbusMessage<SlaveExceptionResponse>(frame));
            return ModbusMessageFactory.CreateModbusMessage<T>(frame);
        }

        /// <summary>Returns the answer frame: slave address, function code and data.</summary>
        protected abstract byte[] Exchange(IModbusMessage request);

        public abstract void Dispose();
    }

    public class ModbusRtuTransport : ModbusTransport
    {
        private readonly SerialPort _port;

        public ModbusRtuTransport(SerialPort port)
        {
            _port = port;
        }

        public override int ReadTimeout
        {
            get => _port.ReadTimeout;
            set => _port.ReadTimeout = value;
        }

        public override int WriteTimeout
        {
            get => _port.WriteTimeout;
            set => _port.WriteTimeout = value;
        }

        protected override byte[] Exchange(IModbusMessage request)
        {
            var frame = request.MessageFrame;
            var bytes = frame.Concat(ModbusUtility.CalculateCrc(frame)).ToArray();
            _port.DiscardInBuffer();
            _port.Write(bytes, 0, bytes.Length);

            var head = Read(2);
            byte[] data;
            if (head[1] > 0x80)
                data = Read(1);
            else if (head[1] <= FunctionCodes.ReadInputRegisters)
            {
                var count = Read(1);
                data = count.Concat(Read(count[0])).ToArray();
            }
            else
                data = Read(4);

            var answer = head.Concat(data).ToArray();
            var crc = Read(2);
            if (!crc.SequenceEqual(ModbusUtility.CalculateCrc(answer)))
                throw new IOException("Modbus RTU answer has a wrong CRC.");
            return answer;
        }

        private byte[] Read(int count)
        {
            var buffer = new byte[count];
            for (var read = 0; read < count;)
                read += _port.Read(buffer, read, count - read);
            return buffer;
        }

        public override void Dispose() => _port.Dispose();
    }

    public class ModbusIpTransport : ModbusTransport
    {
        private readonly TcpClient _client;
        private ushort _transactionId;

        public ModbusIpTransport(TcpClient client)
        {
            _client = client;
        }

        public override int ReadTimeout
        {
            get => _client.ReceiveTimeout;
            set => _client.ReceiveTimeout = value;
        }

        public override int WriteTimeout
        {
            get => _client.SendTimeout;
            set => _client.SendTimeout = value;
        }

        protected override byte[] Exchange(IModbusMessage request)
        {
            var stream = _client.GetStream();
            request.TransactionId = ++_transactionId;
            var frame = request.MessageFrame;
            var header = new byte[] {(byte) (_transactionId >> 8), (byte) _transactionId, 0, 0, (byte) (frame.Length >> 8), (byte) frame.Length};
            var bytes = header.Concat(frame).ToArray();
            try
            {
                stream.Write(bytes, 0, bytes.Length);
                while (true)
                {
                    var answerHeader = Read(stream, 6);
                    var answer = Read(stream, (answerHeader[4] << 8) | answerHeader[5]);
                    // An answer to an earlier, timed-out request is skipped.
                    if (((answerHeader[0] << 8) | answerHeader[1]) == _transactionId)
                        return answer;
                }
            }
            catch (IOException e) when (e.InnerException is SocketException socketException
                                        && (socketException.SocketErrorCode == SocketError.TimedOut
                                            || socketException.SocketErrorCode == SocketError.WouldBlock))
            {
                throw new TimeoutException("The Modbus TCP device did not answer in time.", e);
            }
        }

        private static byte[] Read(Stream stream, int count)
        {
            var buffer = new byte[count];
            for (var read = 0; read < count;)
            {
                var n = stream.Read(buffer, read, count - read);
                if (n == 0)
                    throw new IOException("The Modbus TCP connection was closed.");
                read += n;
            }

            return buffer;
        }

        public override void Dispose() => _client.Close();
    }
}
