/*
 * Returns a requested identity field from a Command0SharedBuffer filled by the parser, as an
 * object the caller must cast.
 */
using System;
using Jalmenex.CommonConfiguration.Communications;
using Jalmenex.Common.HartConfigurations.Auxiliary;
using Jalmenex.Common.HartConfigurations.Interfaces;

namespace Jalmenex.Common.HartConfigurations.Parsers
{
	public class HartCommand0ValuesGetter : IHartReadCommandValuesGetter
    {
        #region Implementation of IHartReadCommandValuesGetter
        
        public object GetValue(HartParameter readParameter, ISharedBuffer sharedBuffer)
        {
	        switch (readParameter)
	        {
			    // DeviceId is the 3-byte array and DeviceType the 2-byte array stored by
			    // HartCommand0ResponseParser.
			    case HartParameter.DeviceId:
				    return ((Command0SharedBuffer) sharedBuffer).DeviceId;
			    case HartParameter.DeviceType:
				    return ((Command0SharedBuffer) sharedBuffer).DeviceType;
				// Any other parameter throws ArgumentOutOfRangeException.
				default:
					throw new ArgumentOutOfRangeException(nameof(readParameter), "Unsupported parameter");
	        }
        }

        #endregion Implementation of IHartReadCommandValuesGetter
    }
}
