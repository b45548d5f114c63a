/*
 * Abstract base for device connections, tagged with their ConnectionType.
 */
namespace Jalmenex.GraphicsUtility.Messages.DeviceConnection;

public abstract class Connection
{
    public ConnectionType ConnectionType { get; set; }
}
