/*
 * Wraps a device's serial communication settings as a Connection tagged Serial, copying port,
 * address, baud rate, parity, data bits and stop bits. The resolver decides by the runtime type of
 * the device's communication settings. IsDeviceSatisfied is true only for
 * SerialCommunicationSettings. GetConnection builds the connection in that case and throws
 * DeviceConnectionNotRecognizedException otherwise, so callers should test with IsDeviceSatisfied
 * first.
 */
using System.IO.Ports;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ProjectClasses;
using Jalmenex.GraphicsUtility.Exceptions;

namespace Jalmenex.GraphicsUtility.Messages.DeviceConnection;

public class SerialPortConnection : Connection
{
    /// <summary>
    /// Each value is read from the settings once, here, so later changes to the settings object do
    /// not reach this connection.
    /// </summary>
    public SerialPortConnection(SerialCommunicationSettings serialCommunicationSettings)
    {
        Parity = serialCommunicationSettings.Parity;
        BaudRate = serialCommunicationSettings.BaudRate;
        DataBits = serialCommunicationSettings.DataBits;
        StopBits = serialCommunicationSettings.StopBits;
        SerialPort = serialCommunicationSettings.Port;
        ConnectionType = ConnectionType.Serial;
        Address = serialCommunicationSettings.Address;
    }

    public string SerialPort { get; set; }
    public string Address { get; set; }
    public int BaudRate { get; set; }
    public Parity Parity { get; set; }
    public int DataBits { get; set; }
    public StopBits StopBits { get; set; }
}

public class SerialPortConnectionResolver : IDeviceConnectionResolver
{
    public Connection GetConnection(Device device)
    {
        // The pattern match both tests the type and binds the settings, so a null result or TCP
        // settings fall through to the exception.
        if (device.DeviceCommunication.GetCommunicationSettings() is SerialCommunicationSettings settings)
        {
            return new SerialPortConnection(settings);
        }

        throw new DeviceConnectionNotRecognizedException(device);
    }
    
    public bool IsDeviceSatisfied(Device device)
    {
        return device.DeviceCommunication.GetCommunicationSettings() is SerialCommunicationSettings;
    }
}
