/*
 * Holds a settable sequence of parameter information entries for a protocol.
 */
using System.Collections.Generic;

namespace Configurer.CommonObjects.GatewayClasses
{
    public interface IProtocolInformation
    {
        IEnumerable<ParameterInformation> Info { get; set; }
    }
}
