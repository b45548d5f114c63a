/*
 * Abstract base for validators that describe a numeric range: ParameterRangeHelper reads MinValue
 * and MaxValue from it, while subclasses supply Validate and LastErrorMessage.
 */
using Configurer.CommonObjects.Interfaces;
using System.Runtime.Serialization;

namespace Configurer.CommonObjects.DataValidators
{
    [DataContract]
    public abstract class BaseNumericValidator : IValidator
    {
        public abstract bool Validate(object value);

        public abstract string LastErrorMessage { get; protected set; }

        public abstract object MinValue { get; }

        public abstract object MaxValue { get; }
    }
}
