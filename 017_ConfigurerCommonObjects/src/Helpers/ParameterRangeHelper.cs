/*
 * Reads the min and max of a BaseNumericValidator into a tuple. Any other validator, EnumValidator
 * included, and null throw NotSupportedException.
 */
using Configurer.CommonObjects.DataValidators;
using Configurer.CommonObjects.Interfaces;
using System;

namespace Configurer.CommonObjects.Helpers
{
    public static class ParameterRangeHelper
    {
        public static Tuple<object, object> GetRange(IValidator validator)
        {
            if (validator is BaseNumericValidator baseNumericValidator)
            {
                return new Tuple<object, object>(baseNumericValidator.MinValue, baseNumericValidator.MaxValue);
            }
            throw new NotSupportedException();
        }
    }
}
