/*
 * Immutable message carrying a single DeviceViewModel, stored as passed, null included.
 */
using FenleLix.ViewModels;

namespace FenleLix.Messages
{
    public class DeviceCopyMessage 
    {
        public DeviceCopyMessage(DeviceViewModel device)
        {
            Device = device;
        }

        public DeviceViewModel Device { get; }
    }
}
