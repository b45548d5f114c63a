/*
 * Writes with HART command 40 (0x28). The incoming bytes are reversed, then
 * FixedCurrentValueConverter.ConvertBack turns them into the payload sent to the long address,
 * after which ParseResponse checks the reply.
 */
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Communication.HartLite;
using Jalmenex.CommonConfiguration.Communications;
using Jalmenex.Common.HartConfigurations.Converters;
using Jalmenex.Common.HartConfigurations.Extensions;
using Jalmenex.Common.HartConfigurations.Interfaces;

namespace Jalmenex.Common.HartConfigurations.Communications
{
    [DataContract]
    public class HartCommand40Communication : HartWriteCommunicationBase
    {
        #region Constants
        
        private const byte Command = 0x28;
        
        #endregion Constants
        
        #region Implementation of IHartWriteCommunication
        
        public override async Task WriteData(HartCommunicationLite master, HartParameterCommunication parent, ShortAddress shortAddress, LongAddress longAddress, HartParameter? writeParameter, ISharedBuffer sharedBuffer, byte[] data)
        {
            // Reversal happens before ConvertBack, so the converter sees the bytes in the opposite
            // order from the order the caller passed them.
            var value = new FixedCurrentValueConverter().ConvertBack(data.Reverse());
            await WriteHartData(master, longAddress, Command, value);
            ParseResponse(writeParameter, sharedBuffer);
        }
        
        #endregion Implementation of IHartWriteCommunication
    }
}
