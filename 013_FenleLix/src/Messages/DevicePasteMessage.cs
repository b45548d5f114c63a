/*
 * Immutable message holding a DeviceViewModel sequence; the given reference is kept without
 * copying or enumerating it.
 */
using System.Collections.Generic;
using FenleLix.ViewModels;

namespace FenleLix.Messages
{
    public class DevicePasteMessage
    {
        public DevicePasteMessage(IEnumerable<DeviceViewModel> devices)
        {
            Devices = devices;
        }

        public IEnumerable<DeviceViewModel> Devices { get; }
    }
}
