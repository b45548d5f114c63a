/*
 * Builds a JalmenexDeviceMessage from a device with Jalmenex communication settings, copying the
 * ID, both names and the address with its length type. IsForDevice and GetDevice test the same
 * type, so a device accepted by IsForDevice never hits the exception path.
 */
namespace Jalmenex.GraphicsUtility.Messages.Protocols.JalmenexProtocol
{
    using AddParameterMesage.Models;
    using AddParameterMesage.Services;
    using CommonFileConfigurationCommunication.Communications;
    using Configurer.CommonObjects.ProjectClasses;
    using Exceptions;

    public class JalmenexDeviceMessageResolver : IDeviceMessageResolver
    {
        /// <summary>
        /// Throws when the device communication is not Jalmenex. Null names become empty strings.
        /// </summary>
        public DeviceMessage GetDevice(Device device)
        {
            if (!(device.DeviceCommunication is DeviceJalmenexCommunication jalmenexComm))
            {
                // The text says the settings are null, but any communication object that is not
                // Jalmenex also ends up here.
                throw new DeviceCommunicationSettingsNotDefinedException("CommunicationSettings is null for " + device.DeviceName);
            }

            string devName = device.DeviceName ?? string.Empty;
            string userDevName = device.UserDeviceName ?? string.Empty;
            return new JalmenexDeviceMessage(device.Id, devName, userDevName)
            {
                Address = jalmenexComm.GetAddress(),
                AddressLengthType = jalmenexComm.GetAddressLengthType(),
            };
        }

        public bool IsForDevice(Device device)
        {
            return device.DeviceCommunication is DeviceJalmenexCommunication;
        }
    }
}
