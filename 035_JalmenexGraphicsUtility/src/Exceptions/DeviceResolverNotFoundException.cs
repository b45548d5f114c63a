/*
 * Raised when no protocol resolver claims a device; its constructor is internal, and the text
 * names the device.
 */
using Configurer.CommonObjects.ProjectClasses;

namespace Jalmenex.GraphicsUtility.Exceptions
{
    public class DeviceResolverNotFoundException : GraphicsUtilityExceptionBase
    {
        internal DeviceResolverNotFoundException(Device device) : base("Device resolver not implemented for " + device.DeviceName)
        {
        }
    }
}
