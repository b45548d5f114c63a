/*
 * Sends a frame over a serial port and collects the answer byte by byte until the end byte. One
 * lock covers opening, closing and each whole exchange, so the write and read of concurrent
 * requests cannot interleave.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;

namespace TransportLevel
{
    /// <summary>
    /// Передатчик кадров по последовательному порту.
    /// </summary>
    public sealed class SerialPortTransmitter : ITransmitter
    {
        /// <summary>Answer timeout used while the port has none of its own.</summary>
        public const int DefaultReadTimeout = 1000;

        private readonly SerialPort _serialPort;
        private readonly object _lock = new object();

        public SerialPortTransmitter(SerialPort serialPort)
        {
            if (serialPort == null)
                throw new ArgumentNullException(nameof(serialPort));
            _serialPort = serialPort;
        }

        public void OpenPort()
        {
            lock (_lock)
            {
                if (_serialPort.IsOpen)
                    return;
                // An infinite timeout would make ReadByte block forever on a silent device, so it
                // is replaced by DefaultReadTimeout, 1000 ms; a timeout the caller set is kept.
                if (_serialPort.ReadTimeout == SerialPort.InfiniteTimeout)
                    _serialPort.ReadTimeout = DefaultReadTimeout;
                _serialPort.Open();
            }
        }

        public void ClosePort()
        {
            lock (_lock)
            {
                if (_serialPort.IsOpen)
                    _serialPort.Close();
            }
        }

        public IList<byte> Transmite(IEnumerable<byte> data, byte endByte)
        {
            // OpenPort must come first, because SerialPort calls on a closed port throw
            // InvalidOperationException.
            var bytes = data.ToArray();
            var answer = new List<byte>();
            lock (_lock)
            {
                // Bytes still waiting from an earlier late answer are discarded first, so they are
                // not read as the start of this answer.
                _serialPort.DiscardInBuffer();
                _serialPort.Write(bytes, 0, bytes.Length);
                try
                {
                    int value;
                    // Each ReadByte waits up to ReadTimeout, so the limit applies to the gap
                    // between bytes, not to the whole answer.
                    while ((value = _serialPort.ReadByte()) >= 0)
                    {
                        answer.Add((byte) value);
                        if (value == endByte)
                            return answer;
                    }
                }
                catch (TimeoutException)
                {
                }
            }

            // A cut answer counts as none.
            return new List<byte>();
        }
    }
}
