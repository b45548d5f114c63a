using System;
using System.IO.Ports;
using TransportLevel;

namespace ReplicationUtilite.Factories
{
    /// <summary>
    /// Один передатчик на последовательный порт мастера, создаваемый при первом обращении.
    /// </summary>
    public sealed class TransmitterLazySingleton
    {
        private readonly Lazy<ITransmitter> _transmitter;

        public TransmitterLazySingleton(SerialPort serialPort)
        {
            _transmitter = new Lazy<ITransmitter>(() => new SerialPortTransmitter(serialPort));
        }

        public ITransmitter GetInstance()
        {
            return _transmitter.Value;
        }
    }
}
