/*
 * Thrown when no connection resolver accepts a device; the message names the device by its
 * DeviceName property.
 */
using Configurer.CommonObjects.ProjectClasses;

namespace Jalmenex.GraphicsUtility.Exceptions
{
    public class DeviceConnectionNotRecognizedException : GraphicsUtilityExceptionBase
    {
        public DeviceConnectionNotRecognizedException(Device device)
            : base("Connection settings not recognized for " + device.DeviceName)
        {
        }
    }
}
