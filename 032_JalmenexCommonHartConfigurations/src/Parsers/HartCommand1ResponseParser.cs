/*
 * Decodes a HART command 1 reply into a Command1SharedBuffer: the unit from Data[0], then the four
 * value bytes from Data[1..4] in received order, then IsValid. A bad response code, fewer than
 * five data bytes or a wrong buffer type gives false.
 */
using Communication.HartLite;
using Jalmenex.Common.HartConfigurations.Auxiliary;
using Jalmenex.Common.HartConfigurations.Interfaces;

namespace Jalmenex.Common.HartConfigurations.Parsers
{
    public class HartCommand1ResponseParser : IResponseParser
    {
        #region Implementation of IResponseParser
        
        public bool ParseResponse(CommandResult response, ISharedBuffer sharedReadBuffer)
        {
            try
            {
                // A second byte of 0x40 alone is tolerated; any other nonzero value rejects the
                // reply.
                if (response.ResponseCode.FirstByte != 0 || (response.ResponseCode.SecondByte != 0 && response.ResponseCode.SecondByte != 0x40))
                {
                    return false;
                }
                
                ((Command1SharedBuffer)sharedReadBuffer).PrimaryVariableUnit = response.Data[0];
                ((Command1SharedBuffer)sharedReadBuffer).PrimaryVariableValue = new []{ response.Data[1], response.Data[2], response.Data[3], response.Data[4] };
                ((Command1SharedBuffer)sharedReadBuffer).IsValid = true;
            }
            catch (System.Exception)
            {
                // If Data is short, the unit may already have been replaced even though false is
                // returned.
                return false;
            }
            return true;
        }
        
        #endregion Implementation of IResponseParser
    }
}
