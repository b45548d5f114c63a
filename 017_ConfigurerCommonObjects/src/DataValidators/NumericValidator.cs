/*
 * Checks that a value of exact type T lies within inclusive bounds, recording a localized reason
 * in LastErrorMessage; strings of another type and float NaN are let through. Equality and hashing
 * use both bounds.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using FenleLix.Localization.Properties;

namespace Configurer.CommonObjects.DataValidators
{
    [DataContract]
    public class NumericValidator<T> : BaseNumericValidator where T : IComparable
    {
        [DataMember]
        private readonly T _minValue;
        [DataMember]
        private readonly T _maxValue;

        public override object MinValue
        {
            get { return _minValue; }
        }

        public override object MaxValue
        {
            get { return _maxValue; }
        }

        public NumericValidator(T minValue, T maxValue)
        {
            this._minValue = minValue;
            this._maxValue = maxValue;
        }

        public override bool Validate(object value)
        {
            // A string value is accepted unchecked unless T is string itself, in which case it
            // goes on to the range checks.
            if (value is string && value.GetType() != typeof(T))
            {
                LastErrorMessage = string.Empty;
                return true;
            }


            // The boxed type must be T exactly: a boxed int given to NumericValidator<short> fails
            // as a format error.
            if (!(value is T))
            {

                LastErrorMessage = Resources.ParamValueWrongFormatError;
                return false;
            }
            var numericValue = (T) value;

            // NaN is accepted before the range checks, since float.CompareTo orders NaN below
            // every number and it would otherwise fail the minimum.
            var floatBox = value as float?;
            if (floatBox != null)
            {
                var floatValue = Convert.ToSingle(floatBox);
                if (float.IsNaN(floatValue))
                    return true;
            }

            // Both bounds are inclusive: for int bounds 0 and 100, 100 passes, 101 gets the
            // maximum message and -1 the minimum one.
            if (numericValue.CompareTo(_minValue) < 0)
            {
                LastErrorMessage = string.Format(Resources.ParamValueMinRangeError, _minValue);
                return false;
            }

            if (numericValue.CompareTo(_maxValue) > 0)
            {
                LastErrorMessage = string.Format(Resources.ParamValueMaxRangeError, _maxValue);
                return false;
            }
            LastErrorMessage = string.Empty;
            return true;
        }

        public override string LastErrorMessage { get; protected set; }

        public override bool Equals(object obj)
        {
            var parameter = obj as NumericValidator<T>;
            if (parameter == null)
                return false;

            return this.Equals(parameter);

        }

        protected bool Equals(NumericValidator<T> other)
        {
            return EqualityComparer<T>.Default.Equals(_minValue, other._minValue) && EqualityComparer<T>.Default.Equals(_maxValue, other._maxValue);
        }

        public override int GetHashCode()
        {
            // Multiplying by 397 before the XOR makes swapped bounds hash differently: for int,
            // 0..10 gives 10 while 10..0 gives 3970.
            return EqualityComparer<T>.Default.GetHashCode(_minValue)*397 ^ EqualityComparer<T>.Default.GetHashCode(_maxValue);
        }
    }
}
