/*
 * Serves only AlarmLoopCurrent from a Command2SharedBuffer, returning the stored FixedCurrentValue
 * bytes.
 */
using System;
using Jalmenex.CommonConfiguration.Communications;
using Jalmenex.Common.HartConfigurations.Auxiliary;
using Jalmenex.Common.HartConfigurations.Interfaces;

namespace Jalmenex.Common.HartConfigurations.Parsers
{
    public class HartCommand2ValuesGetter : IHartReadCommandValuesGetter
    {
        #region Implementation of IHartReadCommandValuesGetter
        
        public object GetValue(HartParameter readParameter, ISharedBuffer sharedBuffer)
        {
            if (readParameter == HartParameter.AlarmLoopCurrent)
            {
                return ((Command2SharedBuffer) sharedBuffer).FixedCurrentValue;
            }
            // Any other parameter throws ArgumentOutOfRangeException.
            throw new ArgumentOutOfRangeException(nameof(readParameter), "Unsupported parameter");
        }

        #endregion Implementation of IHartReadCommandValuesGetter
    }
}
