/*
 * Option marker serialized with a Name defaulting to its class name via nameof.
 */
using System.Runtime.Serialization;
using Configurer.CommonObjects.Interfaces;

namespace Configurer.CommonObjects.ConfigurationClasses
{
    [DataContract]
    public class UARTCommunicationOption : IOption
    {
        [DataMember]
        public string Name { get; private set; } = nameof(UARTCommunicationOption);
    }
}
