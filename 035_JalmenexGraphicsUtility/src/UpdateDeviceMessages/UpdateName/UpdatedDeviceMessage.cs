/*
 * Device identity message tagged UpdatedDevice, holding the id, the DeviceName and the
 * UserDeviceName as separate fields; null names serialize as JSON null by default.
 */
using System;

namespace Jalmenex.GraphicsUtility.UpdateDeviceMessages.UpdateName
{
    public class UpdatedDeviceMessage : ConfigurerMessageBase
    {
        public UpdatedDeviceMessage(Guid deviceId, string deviceName, string userDeviceName) : base(ConfigurerMessageType.UpdatedDevice)
        {
            DeviceName = deviceName;
            DeviceId = deviceId;
            UserDeviceName = userDeviceName;
        }

        public Guid DeviceId { get; }
        public string DeviceName { get;  }
        public string UserDeviceName { get; }
    }
}
