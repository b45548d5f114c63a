/*
 * Option with a fixed serialized Name and a serialized, freely settable RoutesCount that is not
 * range-checked here.
 */
using System.Runtime.Serialization;
using Configurer.CommonObjects.Interfaces;

namespace Configurer.CommonObjects.Options
{
    [DataContract]
    public class UniversalGatewayRoutesCountOption : IOption
    {
        [DataMember]
        public string Name { get; private set; } = "UniversalGatewayRoutesCountOption";

        [DataMember]
        public int RoutesCount { get; set; }
    }
}
