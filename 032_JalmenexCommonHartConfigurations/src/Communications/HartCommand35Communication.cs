/*
 * Writes one range bound with HART command 35 (0x23), whose frame carries the unit and both bounds
 * together. WriteData first reads the bound not being written, and then the unit, through the
 * parent's read communication. FormatBytes then lays out the unit, upper bound and lower bound,
 * and the nine bytes are sent to the long address.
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
    public class HartCommand35Communication : HartWriteCommunicationBase
    {
        #region Constants
        
        private const byte Command = 0x23;
        
        #endregion Constants
        
        #region Implementation of IHartWriteCommunication
        
        public override async Task WriteData(HartCommunicationLite master, HartParameterCommunication parent, ShortAddress shortAddress, LongAddress longAddress, HartParameter? writeParameter, ISharedBuffer sharedBuffer, byte[] data)
        {
            // writeParameter must hold a value. Calling .Value on null throws
            // InvalidOperationException before any read happens.
            var anotherRange = await parent.ReadCommunication.ReadData(master, shortAddress, longAddress, GetParameterToRestore(writeParameter.Value), sharedBuffer);
            var unitOfMeasurement = await parent.ReadCommunication.ReadData(master, shortAddress, longAddress, HartParameter.UnitOfMeasurement, sharedBuffer);
            // Example: writing UpperRangeValue with data {1,2,3,4}, other bound {5,6,7,8} and unit
            // {9} gives {9,4,3,2,1,8,7,6,5}. For any other parameter the data goes into the lower
            // slot instead.
            var buffer = writeParameter == HartParameter.UpperRangeValue
                ? FormatBytes(unitOfMeasurement, data.Reverse(), anotherRange.Reverse())
                : FormatBytes(unitOfMeasurement, anotherRange.Reverse(), data.Reverse());
            await WriteHartData(master, longAddress, Command, buffer);
            ParseResponse(writeParameter, sharedBuffer);
        }
        
        #endregion Implementation of IHartWriteCommunication
        
        /// <summary>
        /// Returns the opposite bound. UpperRangeValue maps to LowerRangeValue, and every other
        /// parameter, not just LowerRangeValue, maps to UpperRangeValue.
        /// </summary>
        private static HartParameter GetParameterToRestore(HartParameter writeParameter)
        {
            return writeParameter != HartParameter.UpperRangeValue ? HartParameter.UpperRangeValue : HartParameter.LowerRangeValue;
        }
        
        /// <summary>
        /// unitOfMeasurement needs at least one byte and each range at least four. Extra bytes are
        /// ignored, and shorter arrays throw IndexOutOfRangeException.
        /// </summary>
        private static byte[] FormatBytes(byte[] unitOfMeasurement, byte[] upperRange, byte[] lowerRange)
        {
            return new []
            {
                unitOfMeasurement[0],
                upperRange[0],
                upperRange[1],
                upperRange[2],
                upperRange[3],
                lowerRange[0],
                lowerRange[1],
                lowerRange[2],
                lowerRange[3]
            };
        }
    }
}
