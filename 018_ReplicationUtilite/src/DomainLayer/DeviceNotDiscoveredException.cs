/*
 * Exception type for a device that was not discovered, with the usual constructors plus the one
 * used when deserializing it from stored data.
 */
using System;

namespace ReplicationUtilite.DomainLayer
{
	[Serializable]
	public class DeviceNotDiscoveredException : Exception
	{
		public DeviceNotDiscoveredException() { }
		public DeviceNotDiscoveredException(string message) : base(message) { }
		public DeviceNotDiscoveredException(string message, Exception inner) : base(message, inner) { }
		protected DeviceNotDiscoveredException(
			System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
			: base(info, context) { }
	}
}
