/*
 * Option marker whose serialized Name defaults to its class name; the private setter lets the
 * serializer restore it.
 */
using System.Runtime.Serialization;
using Configurer.CommonObjects.Interfaces;

namespace Configurer.CommonObjects.ConfigurationClasses
{
    [DataContract]
    public class CommunicationConfigurationOption : IOption
    {
        [DataMember]
        public string Name { get; private set; } = nameof(CommunicationConfigurationOption);
    }
}
