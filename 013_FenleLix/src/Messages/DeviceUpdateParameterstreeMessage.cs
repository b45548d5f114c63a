/*
 * Immutable message carrying one DeviceViewModel, assigned from the constructor unchanged.
 */
using FenleLix.ViewModels;

namespace FenleLix.Messages
{
    public class DeviceUpdateParametersTreeMessage
    {
        public DeviceUpdateParametersTreeMessage(DeviceViewModel device)
        {
            Device = device;
        }

        public DeviceViewModel Device { get; }
    }
}
