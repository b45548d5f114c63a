/*
 * Decodes a HART command 2 reply into a Command2SharedBuffer. Data[0..3] goes into
 * FixedCurrentValue and Data[4..7] into PercentOfRange, in received order, before IsValid is set.
 * The response code check and the catch-all false return match the other parsers, so at least
 * eight data bytes are needed.
 */
using Communication.HartLite;
using Jalmenex.Common.HartConfigurations.Auxiliary;
using Jalmenex.Common.HartConfigurations.Interfaces;

namespace Jalmenex.Common.HartConfigurations.Parsers
{
    public class HartCommand2ResponseParser : IResponseParser
    {
        #region Implementation of IResponseParser
        
        public bool ParseResponse(CommandResult response, ISharedBuffer sharedReadBuffer)
        {
            try
            {
                // The only accepted second bytes are 0 and 0x40.
                if (response.ResponseCode.FirstByte != 0 || (response.ResponseCode.SecondByte != 0 && response.ResponseCode.SecondByte != 0x40))
                {
                    return false;
                }
                
                ((Command2SharedBuffer)sharedReadBuffer).FixedCurrentValue = new []
                {
                    response.Data[0],
                    response.Data[1],
                    response.Data[2],
                    response.Data[3]
                };
                ((Command2SharedBuffer)sharedReadBuffer).PercentOfRange = new []
                {
                    response.Data[4],
                    response.Data[5],
                    response.Data[6],
                    response.Data[7]
                };
                ((Command2SharedBuffer)sharedReadBuffer).IsValid = true;
            }
            catch (System.Exception)
            {
                // The exception is swallowed. FixedCurrentValue may already have been replaced if
                // Data ran out partway through.
                return false;
            }
            return true;
        }
        
        #endregion Implementation of IResponseParser
    }
}
