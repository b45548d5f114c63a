/*
 * Exception type that adds no members beyond the standard constructors, so handlers can catch it
 * apart from other exceptions by its type alone.
 */
using System;
using System.Runtime.Serialization;

namespace ReplicationUtilite.Infrastructure_Layer
{
    [Serializable]
    public class DeviceVersionException : Exception
    {
        public DeviceVersionException() { }
        public DeviceVersionException(string message) : base(message) { }
        public DeviceVersionException(string message, Exception inner) : base(message, inner) { }
        /// <summary>
        /// Rebuilds an instance during serialization-based deserialization, which goes with the
        /// Serializable attribute.
        /// </summary>
        protected DeviceVersionException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }
    }
}
