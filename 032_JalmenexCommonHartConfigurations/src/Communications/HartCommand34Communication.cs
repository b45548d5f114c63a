/*
 * Writes with HART command 34 (0x22). The payload is byte-reversed and sent to the long address,
 * and the reply is then handed to ParseResponse, whose result is discarded.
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
    public class HartCommand34Communication : HartWriteCommunicationBase
    {
        #region Constants
        
        private const byte Command = 0x22;
        
        #endregion Constants

        #region Implementation of IHartWriteCommunication

        public override async Task WriteData(HartCommunicationLite master, HartParameterCommunication parent, ShortAddress shortAddress, LongAddress longAddress, HartParameter? writeParameter, ISharedBuffer sharedBuffer, byte[] data)
        {
            // Reverse builds a new array in the opposite order, so {1,2,3,4} goes out as
            // {4,3,2,1}. The caller's array is not changed.
            await WriteHartData(master, longAddress, Command, data.Reverse());
            ParseResponse(writeParameter, sharedBuffer);
        }
        
        #endregion Implementation of IHartWriteCommunication
    }
}
