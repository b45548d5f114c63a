/*
 * Reads the primary variable value and its unit with HART command 1. A Command1SharedBuffer
 * already marked valid answers directly. Only otherwise does ReadHartData send 0x01 to the long
 * address, after which ParseResponse produces the result.
 */
using System.Threading.Tasks;
using System.Runtime.Serialization;
using Communication.HartLite;
using Jalmenex.Common.HartConfigurations.Auxiliary;
using Jalmenex.CommonConfiguration.Communications;
using Jalmenex.Common.HartConfigurations.Interfaces;

namespace Jalmenex.Common.HartConfigurations.Communications
{
	[DataContract]
	public class HartCommand1Communication : HartReadCommunicationBase
	{
        #region Constants
        
        private const byte Command = 0x01;
        
        #endregion Constants

        #region Implementation of IHartReadCommunication
        
        public override async Task<byte[]> ReadData(HartCommunicationLite master, ShortAddress shortAddress, LongAddress longAddress, HartParameter readParameter,
            ISharedBuffer sharedBuffer)
        {
            // The cache check comes first, so repeated reads return the same stored bytes for as
            // long as IsValid stays true.
            if (IsSharedBufferValid(sharedBuffer))
            {
                return GetValueFromSharedBuffer(readParameter, sharedBuffer);
            }
            await ReadHartData(master, longAddress, Command);
            return ParseResponse(readParameter, sharedBuffer);
        }
        
        #endregion Implementation of IHartReadCommunication

        /// <summary>
        /// Throws InvalidCastException when the buffer is not a Command1SharedBuffer.
        /// </summary>
        private static bool IsSharedBufferValid(ISharedBuffer sharedBuffer)
        {
            return ((Command1SharedBuffer) sharedBuffer).IsValid;
        }
    }
}
