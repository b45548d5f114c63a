/*
 * Checks that a selected enum entry lies inside an inclusive range of integer codes. A failed
 * check records a localized message and a passing one clears it. Validators whose bound codes
 * match compare and hash as equal.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using Configurer.CommonObjects.Interfaces;
using FenleLix.Localization.Properties;
using Enum = Configurer.CommonObjects.ValueTypes.Enum;
using EnumValue = Configurer.CommonObjects.ValueTypes.EnumValue;

namespace Configurer.CommonObjects.DataValidators
{
    [DataContract]
    public class EnumValidator : IValidator
    {
        /// <summary>
        /// Only the integer Value of each bound is used for checks, equality and hashing; the Title
        /// plays no part.
        /// </summary>
        [DataMember]
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", MessageId = "_minValue")]
        private readonly Enum _minValue;

        [DataMember]
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", MessageId = "_maxValue")]
        private readonly Enum _maxValue;

        public object MinValue
        {
            get { return _minValue; }
        }

        public object MaxValue
        {
            get { return _maxValue; }
        }

        public string LastErrorMessage { get; private set; }

        public EnumValidator(Enum minValue, Enum maxValue)
        {
            _minValue = minValue;
            _maxValue = maxValue;
        }

        public bool Validate(object value)
        {
            // Any object that is not an EnumValue makes this cast throw rather than return false.
            var enumValue = (EnumValue) value;

            // Both bounds are inclusive: with codes 1 and 5, a selection of 5 passes, and both 6
            // and 0 fail with the same message.
            if (enumValue.SelectedValue.Value < _minValue.Value)
            {
                LastErrorMessage = Resources.ParamValueEnumRangeError;
                return false;
            }

            if (enumValue.SelectedValue.Value > _maxValue.Value)
            {
                LastErrorMessage = Resources.ParamValueEnumRangeError;
                return false;
            }

            // LastErrorMessage reflects only the latest call, and it stays null until Validate has
            // run once.
            LastErrorMessage = string.Empty;

            return true;
        }

        public override bool Equals(object obj)
        {
            var anotherRangeValidator = obj as EnumValidator;
            if (anotherRangeValidator == null)
                return false;

            return Equals(anotherRangeValidator);
        }

        protected bool Equals(EnumValidator other)
        {
            return _minValue.Value == other._minValue.Value && _maxValue.Value == other._maxValue.Value;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return (_minValue.Value.GetHashCode() * 397) ^ _maxValue.Value.GetHashCode();
            }
        }
    }
}
