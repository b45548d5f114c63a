/*
 * Validator that accepts every value and never sets LastErrorMessage, so that message stays null.
 */
using System.Runtime.Serialization;
using Configurer.CommonObjects.Interfaces;

namespace Configurer.CommonObjects.DataValidators
{
    [DataContract]
    public class LinkedValueValidator : IValidator
    {
        public bool Validate(object value)
        {
            return true;
        }

        public string LastErrorMessage { get; private set; }
    }
}
