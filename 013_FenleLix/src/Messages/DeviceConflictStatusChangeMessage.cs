/*
 * Immutable message holding an address string and a device Guid, both stored exactly as given.
 */
using System;

namespace FenleLix.Messages
{
    internal class DeviceConflictStatusChangeMessage
    {
        public DeviceConflictStatusChangeMessage(string address, Guid idDevice)
        {
            Address = address;
            IdDevice = idDevice;
        }

        public Guid IdDevice { get; }
        public string Address { get; }
    }
}
