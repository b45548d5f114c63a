/*
 * Serial line settings (title, address, baud rate, data bits, parity, stop bits, port name),
 * serialized as a data contract. All members are settable, and the parameterless constructor
 * leaves numbers at zero and enums at their zero values.
 */
using System.IO.Ports;
using System.Runtime.Serialization;

namespace Configurer.CommonObjects.CommunicationClasses
{
    [DataContract]
    public class SerialCommunicationSettings : ICommunicationSettings
    {
        [DataMember]
        public string Title { get; set; }

        [DataMember]
        public string Address { get; set; }

        [DataMember]
        public int BaudRate { get; set; }

        [DataMember]
        public int DataBits { get; set; }

        [DataMember]
        public Parity Parity { get; set; }

        [DataMember]
        public StopBits StopBits { get; set; }

        [DataMember]
        public string Port { get; set; }

        public SerialCommunicationSettings()
        {
        }
    }
}
