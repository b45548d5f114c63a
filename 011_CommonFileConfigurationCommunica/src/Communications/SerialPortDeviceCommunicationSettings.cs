using System.IO.Ports;
using System.Runtime.Serialization;
using Configurer.CommonObjects.CommunicationClasses;

namespace CommonFileConfigurationCommunication.Communications
{
    /// <summary>
    /// Настройки конфигурации для COM порта
    /// </summary>
    [DataContract]
    public class SerialPortDeviceCommunicationSettings : IDeviceCommunicationSettings
    {
        /// <summary>
        /// Скорость соединения с COM портом
        /// </summary>
        [DataMember]
        public int BaudRate { get; private set; }

        /// <summary>
        /// Четность
        /// </summary>
        [DataMember]
        public Parity Parity { get; private set; }

        /// <summary>
        /// Количество бит данных
        /// </summary>
        [DataMember]
        public int DataBits { get; private set; }

        /// <summary>
        /// Количество стоп-битов
        /// </summary>
        [DataMember]
        public StopBits StopBits { get; private set; }

        /// <summary>
        /// COM порт
        /// </summary>
        [DataMember]
        public string SerialPort { get; private set; }

        /// <summary>
        /// Адрес устройства
        /// </summary>
        [DataMember]
        public string Address { get; private set; }

        /// <summary>
        /// Создает объект типа SerialPort с установленными параметрами конфигурации
        /// </summary>
        public SerialPort SerialPortHandle
        {
            // Every read builds a new, unopened SerialPort, so the caller owns and disposes each
            // instance it gets.
            get
            {
                return new SerialPort(SerialPort, BaudRate, Parity, DataBits, StopBits);
            }
        }

        /// <summary>The same settings as the common objects hold them (a device communication's copy constructor takes those).</summary>
        public static implicit operator SerialCommunicationSettings(SerialPortDeviceCommunicationSettings settings) =>
            new SerialCommunicationSettings
            {
                Address = settings.Address, BaudRate = settings.BaudRate, Parity = settings.Parity, DataBits = settings.DataBits,
                StopBits = settings.StopBits, Port = settings.SerialPort
            };

        /// <summary>
        /// The arguments are stored without any checks; out-of-range values only fail later, when
        /// SerialPortHandle builds or opens the port.
        /// </summary>
        public SerialPortDeviceCommunicationSettings(string address, int baudRate, Parity parity, int dataBits, StopBits stopBits, string serialPort)
        {
            BaudRate = baudRate;
            Parity = parity;
            DataBits = dataBits;
            StopBits = stopBits;
            SerialPort = serialPort;
            Address = address;
        }
    }
}
