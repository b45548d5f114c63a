using System.IO.Ports;
using System.Runtime.Serialization;
using OwenioNet.Types;

namespace CommonFileConfigurationCommunication.Communications
{
    /// <summary>
    /// Настройки конфигурации для JALMENEX
    /// </summary>
    [DataContract]
    public class JalmenexSerialPortDeviceCommunicationSettings : SerialPortDeviceCommunicationSettings
    {
        /// <summary>
        /// Тип адресса. Может быть байт(1-255) или хосты (1-2048)
        /// </summary>
        [DataMember]
        public AddressLengthType AddressLengthType { get; private set; }

        /// <param name="address">адрес устройства</param>
        /// <param name="baudRate">Скорость </param>
        /// <param name="parity">чётность</param>
        /// <param name="dataBits">длина данных</param>
        /// <param name="stopBits">количество стоп-битов</param>
        /// <param name="serialPort">COM порт</param>
        /// <param name="lengthType">тип адреса. Байт(1-255) или Хост(1-2048)</param>
        public JalmenexSerialPortDeviceCommunicationSettings(string address, int baudRate, Parity parity, int dataBits, StopBits stopBits, string serialPort, AddressLengthType lengthType) : base(address, baudRate,
            parity, dataBits, stopBits, serialPort)
        {
            // Only the address length type is stored here; every serial line setting is kept by
            // the base constructor.
            AddressLengthType = lengthType;
        }
    }
}
