/*
 * Contract for a read command: exchange with the device through the master and return the
 * parameter's raw bytes, using that command's shared buffer.
 */
using System.Threading.Tasks;
using Communication.HartLite;
using Jalmenex.CommonConfiguration.Communications;

namespace Jalmenex.Common.HartConfigurations.Interfaces
{
    public interface IHartReadCommunication
    {
        Task<byte[]> ReadData(HartCommunicationLite master, ShortAddress shortAddress, LongAddress longAddress,
            HartParameter readParameter, ISharedBuffer sharedBuffer);
    }
}
