/*
 * Immutable message carrying one SelectableDeviceViewModel, assigned from the constructor argument
 * unchanged.
 */
using FenleLix.ViewModels;

namespace FenleLix.Messages
{
    public class DeviceReplacementSelectionMessage
    {
        public SelectableDeviceViewModel Device { get; }

        public DeviceReplacementSelectionMessage(SelectableDeviceViewModel device)
        {
            Device = device;
        }
    }
}
