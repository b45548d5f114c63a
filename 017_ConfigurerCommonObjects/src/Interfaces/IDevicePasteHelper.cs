/*
 * Pastes clipboard contents onto a device, given the wasPasted flag, and returns a bool result.
 */
using Configurer.CommonObjects.ProjectClasses;

namespace Configurer.CommonObjects.Interfaces
{
    public interface IDevicePasteHelper
    {
        bool PasteFromClipboard(Device device, bool wasPasted);
    }
}
