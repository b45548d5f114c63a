/*
 * Wraps a device's TCP communication settings as a Connection tagged Tcp, holding an integer port
 * and an address. The resolver accepts a device only when its communication settings are
 * TcpCommunicationSettings. GetConnection throws DeviceConnectionNotRecognizedException for any
 * other settings type.
 */
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ProjectClasses;
using Jalmenex.GraphicsUtility.Exceptions;

namespace Jalmenex.GraphicsUtility.Messages.DeviceConnection;

public class TcpConnection : Connection
{
    public TcpConnection(TcpCommunicationSettings tcpCommunicationSettings)
    {
        // IpPort goes through Convert.ToInt32, so the constructor can throw when that value cannot
        // be converted to an int.
        Port = Convert.ToInt32(tcpCommunicationSettings.IpPort);
        Address = tcpCommunicationSettings.IpAddress;
        ConnectionType = ConnectionType.Tcp;
    }

    public int Port { get; set; }
    public string Address { get; set; }
}

public class TcpConnectionResolver : IDeviceConnectionResolver
{
    public Connection GetConnection(Device device)
    {
        if (device.DeviceCommunication.GetCommunicationSettings() is TcpCommunicationSettings settings)
        {
            return new TcpConnection(settings);
        }

        throw new DeviceConnectionNotRecognizedException(device);
    }
    
    public bool IsDeviceSatisfied(Device device)
    {
        return device.DeviceCommunication.GetCommunicationSettings() is TcpCommunicationSettings;
    }
}
