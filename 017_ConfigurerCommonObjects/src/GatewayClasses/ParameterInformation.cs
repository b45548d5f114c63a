/*
 * String name-value pair; IsReference makes the serializer write a shared instance once and
 * restore it as one object.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace Configurer.CommonObjects.GatewayClasses
{
    [DataContract(IsReference = true)]
    public class ParameterInformation
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Value { get; set; }
    }
}
