/*
 * Immutable message carrying one DeviceViewModel; the constructor parameter devices fills Device
 * unchanged.
 */
using FenleLix.ViewModels;

namespace FenleLix.Messages
{
    public class DeviceMouseClickMessage
    {
        public DeviceMouseClickMessage(DeviceViewModel devices)
        {
            Device = devices;
        }

        public DeviceViewModel Device { get; }
    }
}
