/*
 * Holds the inputs for the write processors; its properties can be set only by the constructor.
 * Connection, device and password are required, while Master and DeviceIdentification are optional
 * and default to null. Processors that need the optional values check for them themselves, and
 * several build a new command to attach a master they created.
 */
using System;
using Modbus.Device;
using Jalmenex.MxProtocolCommon;
using Jalmenex.MxProtocolCommon.Connections;
using ReplicationUtilite.ApplicationLayer.Temp;

namespace ReplicationUtilite.ApplicationLayer.ContainersVer2
{
    public class WriteProgramCommand
    {
        public IModbusMaster Master { get; private set; }
        public IModbusConnection Connection { get; private set; }
        public Device Device { get; private set; }
        public String Password { get; private set; }
        public DomainLayer.DeviceIdentification DeviceIdentification { get; private set; }

        public WriteProgramCommand(IModbusConnection connection, Device device, String password, IModbusMaster master = null, DomainLayer.DeviceIdentification deviceIdentification = null)
        {
            if (connection == null)
                throw new ArgumentNullException("connection");

            if (device == null)
                throw new ArgumentNullException("device");

            // Only null is rejected; any string, including an empty one, is accepted.
            if (password == null)
                throw new ArgumentNullException("password");

            // Master is stored as given, and this command does not dispose it.
            Master = master;
            Connection = connection;
            Device = device;
            Password = password;
            DeviceIdentification = deviceIdentification;
        }
    }
}
