/*
 * Reads the fixed-current bytes with HART command 2 and passes them through
 * FixedCurrentValueConverter before returning them. A valid Command2SharedBuffer is used when
 * present. Otherwise command 0x02 is sent to the long address, and the parsed reply is converted
 * the same way.
 */
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Communication.HartLite;
using Jalmenex.CommonConfiguration.Communications;
using Jalmenex.Common.HartConfigurations.Auxiliary;
using Jalmenex.Common.HartConfigurations.Converters;
using Jalmenex.Common.HartConfigurations.Interfaces;

namespace Jalmenex.Common.HartConfigurations.Communications
{
    [DataContract]
    public class HartCommand2Communication : HartReadCommunicationBase
    {
        #region Constants
        
        private const byte Command = 0x02;
        #endregion Constants
        
        #region Implementation of IHartReadCommunication
        
        public override async Task<byte[]> ReadData(HartCommunicationLite master, ShortAddress shortAddress, LongAddress longAddress, HartParameter readParameter, ISharedBuffer sharedBuffer)
        {
	        if (IsSharedBufferValid(sharedBuffer))
	        {
		        // Cached bytes go through the same Convert call as freshly read ones, so the
		        // caller gets one form either way.
		        return new FixedCurrentValueConverter().Convert(GetValueFromSharedBuffer(readParameter, sharedBuffer));
	        }
	        await ReadHartData(master, longAddress, Command);
	        var value = ParseResponse(readParameter, sharedBuffer);
	        // Both paths give the step index that command 40 writes back.
	        return new FixedCurrentValueConverter().Convert(value);
        }
        
        #endregion Implementation of IHartReadCommunication
        
        /// <summary>
        /// Throws InvalidCastException for any buffer other than Command2SharedBuffer.
        /// </summary>
        private static bool IsSharedBufferValid(ISharedBuffer sharedBuffer)
        {
	        return ((Command2SharedBuffer) sharedBuffer).IsValid;
        }
    }
}
