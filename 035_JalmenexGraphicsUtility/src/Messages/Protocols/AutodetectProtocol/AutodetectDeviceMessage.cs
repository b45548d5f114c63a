/*
 * Device message for the autodetect protocol; it carries only the Modbus address, which its
 * resolver copies from the device's communication settings.
 */
using Jalmenex.GraphicsUtility.AddParameterMesage.Models;
using System;

namespace Jalmenex.GraphicsUtility.Messages.Protocols.AutodetectProtocol
{
    public class AutodetectDeviceMessage : DeviceMessage
    {
        public AutodetectDeviceMessage(Guid id, string deviceName, string deviceUserName)
            : base(id, deviceName, deviceUserName, DeviceCommunicationProtocol.Autodetect)
        {
        }

        public byte ModbusAddress { get; set; }
    }
}
