/*
 * Serves command 15 settings from a Command15SharedBuffer by parameter. The unit and transfer
 * function come back as boxed bytes, while the range and damping values come back as the four-byte
 * arrays the parser stored. Callers therefore get a different runtime type depending on the
 * parameter.
 */
using System;
using Jalmenex.CommonConfiguration.Communications;
using Jalmenex.Common.HartConfigurations.Auxiliary;
using Jalmenex.Common.HartConfigurations.Interfaces;

namespace Jalmenex.Common.HartConfigurations.Parsers
{
    public class HartCommand15ValuesGetter : IHartReadCommandValuesGetter
    {
        #region Implementation of IHartReadCommandValuesGetter
        
        public object GetValue(HartParameter readParameter, ISharedBuffer sharedBuffer)
        {
            switch (readParameter)
            {
                case HartParameter.TransferFunctionCode:
                    return ((Command15SharedBuffer) sharedBuffer).TransferFunctionCode;
                // The command 1 getter also answers UnitOfMeasurement, but from its own buffer
                // type.
                case HartParameter.UnitOfMeasurement:
                    return ((Command15SharedBuffer) sharedBuffer).PrimaryVariableUnit;
                case HartParameter.UpperRangeValue:
                    return ((Command15SharedBuffer) sharedBuffer).PrimaryVariableUpperRangeValue;
                case HartParameter.LowerRangeValue:
                    return ((Command15SharedBuffer) sharedBuffer).PrimaryVariableLowerRangeValue;
                case HartParameter.DampingValue:
                    return ((Command15SharedBuffer) sharedBuffer).PrimaryVariableDampingValue;
                // Parameters not listed here throw ArgumentOutOfRangeException.
                default:
                    throw new ArgumentOutOfRangeException(nameof(readParameter), "Unsupported parameter");
            }
        }

        #endregion Implementation of IHartReadCommandValuesGetter
    }
}
