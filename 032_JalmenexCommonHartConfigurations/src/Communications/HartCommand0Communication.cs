/*
 * Reads device identity with HART command 0 and keeps the first good reply for later reads.
 * ReadData checks whether the Command0SharedBuffer is already marked valid. If it is, the value
 * comes from that buffer with no bus traffic; otherwise Connect polls the device and ParseResponse
 * yields the result.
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
	public class HartCommand0Communication : HartReadCommunicationBase
	{
        #region Implementation of IHartReadCommunication
        
        public override async Task<byte[]> ReadData(HartCommunicationLite master, ShortAddress shortAddress, LongAddress longAddress, HartParameter readParameter, ISharedBuffer sharedBuffer)
        {
            if (IsSharedBufferValid(sharedBuffer))
            {
                return GetValueFromSharedBuffer(readParameter, sharedBuffer);
            }
            // Command 0 goes out by short address through Connect, not by long address with a
            // command byte as the other reads do.
            await Connect(master, shortAddress);
            return ParseResponse(readParameter, sharedBuffer);
        }
        
        #endregion Implementation of IHartReadCommunication
        
        /// <summary>
        /// Throws InvalidCastException when the buffer passed is not a Command0SharedBuffer.
        /// </summary>
        private static bool IsSharedBufferValid(ISharedBuffer sharedBuffer)
        {
            return ((Command0SharedBuffer) sharedBuffer).IsValid;
        }
    }
}
