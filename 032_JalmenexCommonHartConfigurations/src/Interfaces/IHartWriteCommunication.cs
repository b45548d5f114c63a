/*
 * Contract for a write command: send the converted bytes for a parameter, given the owning
 * HartParameterCommunication and the shared buffer chosen from its read command.
 */
using System.Threading.Tasks;
using Communication.HartLite;
using Jalmenex.Common.HartConfigurations.Communications;
using Jalmenex.CommonConfiguration.Communications;

namespace Jalmenex.Common.HartConfigurations.Interfaces
{
    public interface IHartWriteCommunication
    {
        Task WriteData(HartCommunicationLite master, HartParameterCommunication parent, ShortAddress shortAddress,
            LongAddress longAddress, HartParameter? writeParameter, ISharedBuffer sharedBuffer, byte[] data);
    }
}
