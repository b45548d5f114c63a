/*
 * Exception type for device version problems, with the standard constructors including the one
 * used to rebuild it from serialized data.
 */
using System;

namespace ReplicationUtilite.ApplicationLayer
{
	[Serializable]
	public class DeviceVersionException : Exception {
		public DeviceVersionException() { }
		public DeviceVersionException(string message) : base(message) { }
		public DeviceVersionException(string message, Exception inner) : base(message, inner) { }
		/// <summary>
		/// Deserialization constructor that restores the state stored by base Exception.
		/// </summary>
		protected DeviceVersionException(
			System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
			: base(info, context) { }
	}
}
