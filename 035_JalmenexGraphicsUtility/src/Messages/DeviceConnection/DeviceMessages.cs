/*
 * Declares the two connection kinds and a resolver contract for matching a device and building its
 * Connection.
 */
using Configurer.CommonObjects.ProjectClasses;

namespace Jalmenex.GraphicsUtility.Messages.DeviceConnection;

public enum ConnectionType
{
    Serial,
    Tcp
}

public interface IDeviceConnectionResolver
{
    Connection GetConnection(Device device);
    bool IsDeviceSatisfied(Device device);
}
