/*
 * Reads unit, range, transfer function and damping settings with HART command 15 (0x0F). A
 * Command15SharedBuffer already marked valid answers the request directly, so several parameters
 * can come from one reply. Otherwise ReadHartData sends the command to the long address and the
 * result of ParseResponse is returned.
 */
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Communication.HartLite;
using Jalmenex.Common.HartConfigurations.Auxiliary;
using Jalmenex.CommonConfiguration.Communications;
using Jalmenex.Common.HartConfigurations.Interfaces;

namespace Jalmenex.Common.HartConfigurations.Communications
{
    [DataContract]
    public class HartCommand15Communication : HartReadCommunicationBase
    {
        #region Constants
        
        private const byte Command = 0x0F;
        #endregion Constants
        
        #region Implementation of IHartReadCommunication
        
        public override async Task<byte[]> ReadData(HartCommunicationLite master, ShortAddress shortAddress, LongAddress longAddress, HartParameter readParameter, ISharedBuffer sharedBuffer)
        {
            if (IsSharedBufferValid(sharedBuffer))
            {
                return GetValueFromSharedBuffer(readParameter, sharedBuffer);
            }
            await ReadHartData(master, longAddress, Command);
            return ParseResponse(readParameter, sharedBuffer);
        }
        
        #endregion Implementation of IHartReadCommunication
        
        /// <summary>
        /// Throws InvalidCastException for any other buffer type. IsValid is set true by
        /// HartCommand15ResponseParser, and only after a complete parse.
        /// </summary>
        private static bool IsSharedBufferValid(ISharedBuffer sharedBuffer)
        {
            return ((Command15SharedBuffer) sharedBuffer).IsValid;
        }
    }
}
