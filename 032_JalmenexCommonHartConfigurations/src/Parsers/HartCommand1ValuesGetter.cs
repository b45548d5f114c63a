/*
 * Returns the primary variable's four value bytes or its unit byte from a Command1SharedBuffer,
 * depending on the parameter.
 */
using System;
using Jalmenex.CommonConfiguration.Communications;
using Jalmenex.Common.HartConfigurations.Auxiliary;
using Jalmenex.Common.HartConfigurations.Interfaces;

namespace Jalmenex.Common.HartConfigurations.Parsers
{
    public class HartCommand1ValuesGetter : IHartReadCommandValuesGetter
    {
        #region Implementation of IHartReadCommandValuesGetter
        
        public object GetValue(HartParameter readParameter, ISharedBuffer sharedBuffer)
        {
            switch (readParameter)
            {
                case HartParameter.PrimaryVariableValue:
                    return ((Command1SharedBuffer)sharedBuffer).PrimaryVariableValue;
                case HartParameter.UnitOfMeasurement:
                    return ((Command1SharedBuffer)sharedBuffer).PrimaryVariableUnit;
                // Any other parameter throws ArgumentOutOfRangeException, so it must be requested
                // through the command whose getter carries it.
                default:
                    throw new ArgumentOutOfRangeException(nameof(readParameter), "Unsupported parameter");
            }
        }

        #endregion Implementation of IHartReadCommandValuesGetter
    }
}
