/*
 * Writes with HART command 6 (0x06). The data is sent to the long address as given, and the reply
 * is handed to ParseResponse, whose result is discarded.
 */
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Communication.HartLite;
using Jalmenex.CommonConfiguration.Communications;
using Jalmenex.Common.HartConfigurations.Interfaces;

namespace Jalmenex.Common.HartConfigurations.Communications
{
    [DataContract]
    public class HartCommand6Communication : HartWriteCommunicationBase
    {
        #region Constants
        
        private const byte Command = 0x06;
        #endregion Constants
        
        #region Implementation of IHartWriteCommunication
        
        public override async Task WriteData(HartCommunicationLite master, HartParameterCommunication parent, ShortAddress shortAddress, LongAddress longAddress, HartParameter? writeParameter, ISharedBuffer sharedBuffer, byte[] data)
        {
            // The data is passed on without reversal, so its byte order must already be the order
            // to transmit.
            await WriteHartData(master, longAddress, Command, data);
            ParseResponse(writeParameter, sharedBuffer);
        }
        
        #endregion Implementation of IHartWriteCommunication
    }
}
