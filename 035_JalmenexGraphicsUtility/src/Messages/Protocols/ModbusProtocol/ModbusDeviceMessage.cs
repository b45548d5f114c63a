/*
 * Modbus device message, adding the one-byte Modbus address to the common device fields.
 */
namespace Jalmenex.GraphicsUtility.Messages.Protocols.ModbusProtocol
{
    using System;
    using AddParameterMesage.Models;

    public class ModbusDeviceMessage : DeviceMessage
    {
        public ModbusDeviceMessage(Guid id, string deviceName, string deviceUserName)
            : base(id, deviceName, deviceUserName, AddParameterMesage.Models.DeviceCommunicationProtocol.Modbus)
        {
        }

        public byte ModbusAddress { get; set; }
    }
}
