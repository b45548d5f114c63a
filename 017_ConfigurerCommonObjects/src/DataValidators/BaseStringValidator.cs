/*
 * Accepts only strings no longer than a fixed maximum, leaving a message in LastErrorMessage after
 * each check; validators are equal when their maximums match, which
 * Parameter.ParameterTypeEquality relies on.
 */
using System;
using System.Runtime.Serialization;
using Configurer.CommonObjects.Interfaces;
using FenleLix.Localization.Properties;

namespace Configurer.CommonObjects.DataValidators
{
    [DataContract]
    public class BaseStringValidator : IValidator
    {
        [DataMember] private readonly int _stringMaxSize;

        public BaseStringValidator(int valueSize)
        {
            this._stringMaxSize = valueSize;
        }

        public bool Validate(object value)
        {
            var strValue = value as string;
            if (strValue == null)
            {
                LastErrorMessage = Resources.ParamValueWrongFormatError;
                return false;
            }

            // The limit is inclusive: with a maximum of 8, an 8-character string passes and a
            // 9-character one fails.
            if (strValue.Length > _stringMaxSize)
            {
                LastErrorMessage = string.Format("{0} {1}", Resources.StringMaxLengthError, _stringMaxSize);
                return false;
            }

            LastErrorMessage = string.Empty;
            return true;
        }

        public string LastErrorMessage { get; private set; }

        public override bool Equals(object obj)
        {
            var parameter = obj as BaseStringValidator;
            if (parameter == null)
                return false;

            // Calls the protected overload, not itself, because the argument is typed
            // BaseStringValidator.
            return this.Equals(parameter);

        }

        protected bool Equals(BaseStringValidator other)
        {
            return _stringMaxSize == other._stringMaxSize;
        }

        public override int GetHashCode()
        {
            return _stringMaxSize;
        }
    }
}
