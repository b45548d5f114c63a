/*
 * TCP endpoint settings, serialized as a data contract. After deserialization an empty port string
 * becomes "502", while a null port stays null.
 */
using System.Runtime.Serialization;

namespace Configurer.CommonObjects.CommunicationClasses
{
    [DataContract]
    public class TcpCommunicationSettings : ICommunicationSettings
    {
        [DataMember]
        public string IpAddress { get; set; }

        [DataMember]
        public string IpPort { get; set; }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (IpPort == string.Empty)
                IpPort = "502";
        }
    }
}
