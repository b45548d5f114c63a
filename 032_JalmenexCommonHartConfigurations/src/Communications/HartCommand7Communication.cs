/*
 * Declares no members of its own; all behaviour comes from HartReadCommunicationBase.
 */
using System.Runtime.Serialization;

namespace Jalmenex.Common.HartConfigurations.Communications
{
    [DataContract]
    public class HartCommand7Communication : HartReadCommunicationBase
    {
    }
}
