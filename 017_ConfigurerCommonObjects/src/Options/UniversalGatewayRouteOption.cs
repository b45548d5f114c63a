/*
 * Marker option carrying only a serialized Name, initialized to the class name.
 */
using System.Runtime.Serialization;
using Configurer.CommonObjects.Interfaces;

namespace Configurer.CommonObjects.Options
{
    [DataContract]
    public class UniversalGatewayRouteOption : IOption
    {
        [DataMember]
        public string Name { get; private set; } = "UniversalGatewayRouteOption";
    }
}
