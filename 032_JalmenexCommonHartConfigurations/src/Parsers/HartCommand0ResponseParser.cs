/*
 * Decodes a HART command 0 reply into a Command0SharedBuffer. The response code is checked first,
 * then twelve data bytes are copied or split into identity fields. IsValid is set only after all
 * of those fields are written. Any exception, such as from a Data array that is too short or a
 * wrong buffer type, becomes a false return.
 */
using Communication.HartLite;
using Jalmenex.Common.HartConfigurations.Auxiliary;
using Jalmenex.Common.HartConfigurations.Interfaces;

namespace Jalmenex.Common.HartConfigurations.Parsers
{
    public class HartCommand0ResponseParser : IResponseParser
    {
        #region Implementation of IResponseParser
        
        /// <summary>
        /// Data[7] packs two fields. For example, 0x2B (0b00101011) gives HardwareRevision 5 from
        /// the top five bits and PhysicalSignalingCode 3 from the low three.
        /// </summary>
        public bool ParseResponse(CommandResult response, ISharedBuffer sharedReadBuffer)
        {
            try
            {
                // The first byte must be 0, and the second byte must be exactly 0 or 0x40. A
                // second byte such as 0x41 fails.
                if (response.ResponseCode.FirstByte != 0 || (response.ResponseCode.SecondByte != 0 && response.ResponseCode.SecondByte != 0x40))
                {
                    return false;
                }
                ((Command0SharedBuffer)sharedReadBuffer).Header = response.Data[0];
                ((Command0SharedBuffer)sharedReadBuffer).DeviceType = new []{ response.Data[1], response.Data[2] };
                ((Command0SharedBuffer)sharedReadBuffer).PreamblesCount = response.Data[3];
                ((Command0SharedBuffer)sharedReadBuffer).ProtocolRevision = response.Data[4];
                ((Command0SharedBuffer)sharedReadBuffer).DeviceRevision = response.Data[5];
                ((Command0SharedBuffer)sharedReadBuffer).SoftwareRevision = response.Data[6];
                ((Command0SharedBuffer)sharedReadBuffer).HardwareRevision = (byte)((response.Data[7] & 0xF8) >> 3);
                ((Command0SharedBuffer)sharedReadBuffer).PhysicalSignalingCode = (byte)(response.Data[7] & 0x07);
                ((Command0SharedBuffer)sharedReadBuffer).Flags = response.Data[8];
                ((Command0SharedBuffer)sharedReadBuffer).DeviceId = new []{ response.Data[9], response.Data[10], response.Data[11]};
                ((Command0SharedBuffer)sharedReadBuffer).IsValid = true;
            }
            catch (System.Exception)
            {
                // Fields written before the failing index keep their new values, while IsValid is
                // left as it was before the call.
                return false;
            }
            return true;
        }
        
        #endregion Implementation of IResponseParser
    }
}
