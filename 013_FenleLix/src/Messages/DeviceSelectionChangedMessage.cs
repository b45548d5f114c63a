/*
 * Immutable message holding a DeviceViewModel sequence; the constructor keeps the given reference
 * without copying or enumerating it.
 */
using System.Collections.Generic;
using FenleLix.ViewModels;

namespace FenleLix.Messages
{
    public class DeviceSelectionChangedMessage
    {
        public DeviceSelectionChangedMessage(IEnumerable<DeviceViewModel> devices)
        {
            Devices = devices;
        }

        public IEnumerable<DeviceViewModel> Devices { get; }
    }
}
