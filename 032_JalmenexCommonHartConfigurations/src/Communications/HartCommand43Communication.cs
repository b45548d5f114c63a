/*
 * Sends HART command 43 (0x2B) to the long address with the caller's data byte-reversed. The reply
 * is then passed to ParseResponse, and its result is ignored.
 */
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Communication.HartLite;
using Jalmenex.CommonConfiguration.Communications;
using Jalmenex.Common.HartConfigurations.Extensions;
using Jalmenex.Common.HartConfigurations.Interfaces;

namespace Jalmenex.Common.HartConfigurations.Communications
{
    [DataContract]
    public class HartCommand43Communication : HartWriteCommunicationBase
    {
        #region Constants
        
        private const byte Command = 0x2B;
        #endregion Constants
        
        #region Implementation of IHartWriteCommunication
        
        public override async Task WriteData(HartCommunicationLite master, HartParameterCommunication parent, ShortAddress shortAddress, LongAddress longAddress, HartParameter? writeParameter, ISharedBuffer sharedBuffer, byte[] data)
        {
            // Reverse yields a new array: {5,6,7,8} is sent as {8,7,6,5}, an empty array goes out
            // empty, and data itself is unchanged.
            await WriteHartData(master, longAddress, Command, data.Reverse());
            ParseResponse(writeParameter, sharedBuffer);
        }
        
        #endregion Implementation of IHartWriteCommunication
    }
}
