/*
 * Holds the raw device program bytes, the storage container bytes and the container ids together,
 * keeping the references it was given.
 */
#region

using System.Collections.Generic;

#endregion

namespace CommonMxCommunication.DeviceStructs
{
	public class MxRawDevice
	{
		public byte[] StorageContainer { get; }
		public byte[] DeviceProgram { get; }

		public IEnumerable<int> ContainersIds { get; }

		public MxRawDevice(byte[] deviceProgram, byte[] storageContainer, IEnumerable<int> containersIds)
		{
			DeviceProgram = deviceProgram;
			StorageContainer = storageContainer;
			ContainersIds = containersIds;
		}
	}
}
