/*
 * Declares a resolver that builds a DeviceMessage from a Device and reports through IsForDevice
 * whether it handles that device.
 */
using Configurer.CommonObjects.ProjectClasses;
using Jalmenex.GraphicsUtility.AddParameterMesage.Models;

namespace Jalmenex.GraphicsUtility.AddParameterMesage.Services;

public interface IDeviceMessageResolver
{
    DeviceMessage GetDevice(Device device);

    bool IsForDevice(Device device);
}
