/*
 * Turns a device configured with DeviceHartCommunication into a HartDeviceMessage. IsForDevice
 * tests the same type that GetDevice casts to. A caller that checks first therefore avoids the
 * exception GetDevice throws when the communication settings are missing or of another type.
 */
using Configurer.CommonObjects.ProjectClasses;
using Jalmenex.GraphicsUtility.AddParameterMesage.Models;
using Jalmenex.GraphicsUtility.AddParameterMesage.Services;
using Jalmenex.GraphicsUtility.Exceptions;
using CommonFileConfigurationCommunication.Communications;

namespace Jalmenex.GraphicsUtility.Messages.Protocols.HartProtocol
{
    public class HartDeviceMessageResolver : IDeviceMessageResolver
    {
        public DeviceMessage GetDevice(Device device)
        {
            var communicationParameters = device.DeviceCommunication;

            var deviceCommunication = communicationParameters as DeviceHartCommunication;

            if (deviceCommunication == null)
                throw new DeviceCommunicationSettingsNotDefinedException("CommunicationSettings is null for " +
                                                                         device.DeviceName);

            // Null device names are replaced with empty strings.
            var deviceName = device.DeviceName ?? string.Empty;
            var deviceUserName = device.UserDeviceName ?? string.Empty;
            // The three HART settings are assigned unchanged from the settings object checked
            // above, which is known to be non-null at this point.
            var deviceMessage = new HartDeviceMessage(device.Id, deviceName, deviceUserName)
            {
                LongAddress = deviceCommunication?.LongAddress, SharedReadBuffer = deviceCommunication.SharedReadBuffer, ShortAddress = deviceCommunication.ShortAddress

            };
            return deviceMessage;
        }

        public bool IsForDevice(Device device)
        {
            // Also returns false when DeviceCommunication is null, because the is-test fails for
            // null.
            return device.DeviceCommunication
                is DeviceHartCommunication;
        }
    }
}
