/*
 * Turns a device whose communication settings are MxDeviceCommunication into an
 * AutodetectDeviceMessage. A caller can use IsForDevice to choose this resolver. GetDevice repeats
 * the same type check and throws when it fails, so calling it for another device raises an
 * exception rather than returning null.
 */
using Configurer.CommonObjects.ProjectClasses;
using Jalmenex.GraphicsUtility.AddParameterMesage.Models;
using Jalmenex.GraphicsUtility.AddParameterMesage.Services;
using Jalmenex.GraphicsUtility.Exceptions;
using Jalmenex.GraphicsUtility.Messages.Protocols.ModbusProtocol.Converter.Resolvers;
using CommonMxCommunication.Communications;

namespace Jalmenex.GraphicsUtility.Messages.Protocols.AutodetectProtocol
{
    public class AutodetectDeviceMessageResolver : IDeviceMessageResolver
    {
  
        public DeviceMessage GetDevice(Device device)
        {
            var communicationParameters = device.DeviceCommunication;

            var deviceCommunication = communicationParameters as MxDeviceCommunication;

            // A null DeviceCommunication also lands here, because the as-cast yields null.
            if (deviceCommunication == null)
            {
                throw new DeviceCommunicationSettingsNotDefinedException("CommunicationSettings is null for " + device.DeviceName);
            }

            // Null names become empty strings, so the message never holds null names.
            var deviceName = device.DeviceName ?? string.Empty;
            var deviceUserName = device.UserDeviceName ?? string.Empty;
            var deviceMessage = new AutodetectDeviceMessage(device.Id, deviceName, deviceUserName)
            {
                ModbusAddress = deviceCommunication.ModbusAddress
            };

            return deviceMessage;
        }

        public bool IsForDevice(Device device)
        {
            // Returns false when DeviceCommunication is null, because an is-test fails for null.
            return device.DeviceCommunication is MxDeviceCommunication;
        }
    }
}
