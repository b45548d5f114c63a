/*
 * Replaces a NumericValidator<decimal> with a NumericValidator<float> spanning the whole float
 * range rather than the old bounds. Update returns null for any other validator, so check
 * IsNeedToUpdate first.
 */
using Configurer.CommonObjects.DataValidators;
using Configurer.CommonObjects.Interfaces;

namespace Configurer.CommonObjects.Helpers
{
    public static class ValidatorUpdater
    {
        public static bool IsNeedToUpdate(IValidator currentValidator)
        {
            if (currentValidator is NumericValidator<decimal> validator)
                return true;

            return false;
        }

        public static IValidator Update(IValidator currentValidator)
        {
            if (currentValidator is NumericValidator<decimal> validator)
                return new NumericValidator<float>(float.MinValue, float.MaxValue);

            return null;
        }
    }
}
