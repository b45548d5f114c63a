/*
 * Decodes a HART command 15 reply into a Command15SharedBuffer. After the response code check,
 * three single-byte codes and three four-byte values are copied from Data in received order, with
 * no reversal. IsValid is set last. A reply needs at least 15 data bytes; a shorter one, a wrong
 * buffer type or a null response ends in a false return through the catch.
 */
using Communication.HartLite;
using Jalmenex.Common.HartConfigurations.Auxiliary;
using Jalmenex.Common.HartConfigurations.Interfaces;

namespace Jalmenex.Common.HartConfigurations.Parsers
{
    public class HartCommand15ResponseParser : IResponseParser
    {
        #region Implementation of IResponseParser
        
        /// <summary>
        /// Byte layout: alarm selection code at Data[0], transfer function at Data[1], unit at
        /// Data[2], upper range at Data[3..6], lower range at Data[7..10] and damping at
        /// Data[11..14].
        /// </summary>
        public bool ParseResponse(CommandResult response, ISharedBuffer sharedReadBuffer)
        {
            try
            {
                // Same acceptance rule as the other parsers: first byte 0, second byte 0 or
                // exactly 0x40.
                if (response.ResponseCode.FirstByte != 0 || (response.ResponseCode.SecondByte != 0 && response.ResponseCode.SecondByte != 0x40))
                {
                    return false;
                }
                
                ((Command15SharedBuffer)sharedReadBuffer).AlarmSelectionCode = response.Data[0];
                ((Command15SharedBuffer)sharedReadBuffer).TransferFunctionCode = response.Data[1];
                ((Command15SharedBuffer)sharedReadBuffer).PrimaryVariableUnit = response.Data[2];
                ((Command15SharedBuffer)sharedReadBuffer).PrimaryVariableUpperRangeValue = new []
                {
                    response.Data[3],
                    response.Data[4],
                    response.Data[5],
                    response.Data[6]
                };
                ((Command15SharedBuffer)sharedReadBuffer).PrimaryVariableLowerRangeValue = new []
                {
                    response.Data[7],
                    response.Data[8],
                    response.Data[9],
                    response.Data[10]
                };
                ((Command15SharedBuffer)sharedReadBuffer).PrimaryVariableDampingValue= new []
                {
                    response.Data[11],
                    response.Data[12],
                    response.Data[13],
                    response.Data[14]
                };
                ((Command15SharedBuffer)sharedReadBuffer).IsValid = true;
            }
            catch (System.Exception)
            {
                // A partial parse can leave earlier fields overwritten without changing IsValid.
                return false;
            }
            
            return true;
        }
        
        #endregion Implementation of IResponseParser
    }
}
