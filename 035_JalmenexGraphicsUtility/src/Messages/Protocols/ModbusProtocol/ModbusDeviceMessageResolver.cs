/*
 * Builds a ModbusDeviceMessage from a device with Modbus communication settings, copying the ID,
 * both names and the Modbus address. IsForDevice tests the same type as GetDevice, so devices it
 * accepts pass the check in GetDevice.
 */
namespace Jalmenex.GraphicsUtility.Messages.Protocols.ModbusProtocol
{
    using AddParameterMesage.Models;
    using AddParameterMesage.Services;
    using Adjustment.CommonCommunication.Communications;
    using Configurer.CommonObjects.ProjectClasses;
    using Exceptions;

    public class ModbusDeviceMessageResolver : IDeviceMessageResolver
    {
        public DeviceMessage GetDevice(Device device)
        {
            if (!(device.DeviceCommunication is DeviceModbusCommunication modbusComm))
            {
                throw new DeviceCommunicationSettingsNotDefinedException("CommunicationSettings is null for " + device.DeviceName);
            }

            // Null names become empty strings, so the message never carries a null name.
            string deviceName = device.DeviceName ?? string.Empty;
            string deviceUserName = device.UserDeviceName ?? string.Empty;
            return new ModbusDeviceMessage(device.Id, deviceName, deviceUserName)
            {
                ModbusAddress = modbusComm.ModbusAddress,
            };
        }

        public bool IsForDevice(Device device)
        {
            return device.DeviceCommunication is DeviceModbusCommunication;
        }
    }
}
