/*
 * Serial port settings extended with an integer address-length selector, serialized with the
 * inherited serial fields.
 */
using System.IO.Ports;
using System.Runtime.Serialization;

namespace Configurer.CommonObjects.CommunicationClasses
{
    [DataContract]
    public class JalmenexCommunicationSettings : SerialCommunicationSettings
    {
        [DataMember]
        public int AddressLengthType { get; set; }

        public JalmenexCommunicationSettings()
        {
        }
    }
}
