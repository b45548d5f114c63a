/*
 * Validates and applies connection overrides to a Device and a SerialPort. The three serial
 * setters refuse a device that is Ethernet or has a non-blank IpAddress. ChangeIpAddress refuses a
 * serial device or one whose Address is not 1. Because every setter also fixes ConnectionType, the
 * two kinds exclude each other: after any serial setter ChangeIpAddress throws, and after
 * ChangeIpAddress every serial setter throws.
 */
using System;
using System.IO.Ports;
using ReplicationUtilite.Properties;
using TransportLevel;

namespace ReplicationUtilite.DomainLayer
{
    internal class ChangeConnectionSettingsService
    {
        internal void ChangePortName(string portName, SerialPort serialPort, Device device)
        {
            // The check runs before any change, so a rejected call leaves both the device and the
            // port untouched.
            if(device.ConnectionType == ConnectionType.Ethernet || !string.IsNullOrWhiteSpace(device.IpAddress))
                throw new InvalidOperationException(Resources.WrongCommandLineArguments);

            device.ConnectionType = ConnectionType.SerialPort;
            serialPort.PortName = portName;
        }

        internal void ChangeAddress(Int32 address, Device device)
        {
            if (device.ConnectionType == ConnectionType.Ethernet || !string.IsNullOrWhiteSpace(device.IpAddress))
                throw new InvalidOperationException(Resources.WrongCommandLineArguments);

            device.ConnectionType = ConnectionType.SerialPort;
            device.Address = address;
        }

        internal void ChangeBaudRate(Int32 baudRate, SerialPort serialPort, Device device)
        {
            if (device.ConnectionType == ConnectionType.Ethernet || !string.IsNullOrWhiteSpace(device.IpAddress))
                throw new InvalidOperationException(Resources.WrongCommandLineArguments);

            device.ConnectionType = ConnectionType.SerialPort;
            serialPort.BaudRate = baudRate;
        }

        internal void ChangeIpAddress(string ipAddress, Device device)
        {
            if (device.ConnectionType == ConnectionType.SerialPort || device.Address != 1)
                throw new InvalidOperationException(Resources.WrongCommandLineArguments);

            device.ConnectionType = ConnectionType.Ethernet;
            device.IpAddress = ipAddress;
        }
    }
}
