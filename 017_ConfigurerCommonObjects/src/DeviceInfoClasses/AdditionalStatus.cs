/*
 * Immutable, data-contract-serializable pair of an error level and a message, compared and hashed
 * by both fields together.
 */
using System.Runtime.Serialization;

namespace Configurer.CommonObjects.DeviceInfoClasses
{
    [DataContract]
    public class AdditionalStatus
    {
        [DataMember]
        public ErrorLevel ErrorLevel { get; private set; }

        [DataMember]
        public string Message { get; private set; }

        public AdditionalStatus(ErrorLevel level, string message)
        {
            ErrorLevel = level;
            Message = message;
        }

        public override bool Equals(object obj)
        {
            var anotherStatus = obj as AdditionalStatus;
            if (anotherStatus == null)
                return false;

            // The static string.Equals treats two null messages as equal.
            return ErrorLevel == anotherStatus.ErrorLevel && string.Equals(Message, anotherStatus.Message);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null message contributes 0 to the hash, in step with the null handling in
                // Equals.
                return ((int)ErrorLevel * 397) ^ (Message != null ? Message.GetHashCode() : 0);
            }
        }
    }
}
