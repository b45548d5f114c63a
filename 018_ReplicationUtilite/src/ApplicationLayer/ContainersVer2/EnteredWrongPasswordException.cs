/*
 * Exception for a rejected password. It follows the standard pattern of message, inner-exception
 * and serialization constructors and carries no extra fields.
 */
using System;

namespace ReplicationUtilite.ApplicationLayer.ContainersVer2
{
    [Serializable]
    public class EnteredWrongPasswordException : Exception
    {
        public EnteredWrongPasswordException()
        {
        }

        public EnteredWrongPasswordException(string message)
            : base(message)
        {
        }

        public EnteredWrongPasswordException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Lets the runtime rebuild the exception from SerializationInfo, as [Serializable]
        /// exception types require.
        /// </summary>
        protected EnteredWrongPasswordException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
