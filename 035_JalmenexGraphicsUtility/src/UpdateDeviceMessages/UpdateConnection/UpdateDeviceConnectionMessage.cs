/*
 * Outgoing connection update, tagged UpdateDeviceConnection, wrapping the protocol-specific
 * DeviceMessage that its resolver fills with the device's connection.
 */
using Jalmenex.GraphicsUtility.AddParameterMesage.Models;

namespace Jalmenex.GraphicsUtility.UpdateDeviceMessages.UpdateConnection
{
    public class UpdateDeviceConnectionMessage : ConfigurerMessageBase
    {
        public UpdateDeviceConnectionMessage(DeviceMessage deviceMessage)
         : base(ConfigurerMessageType.UpdateDeviceConnection)
        {
            DeviceMessage = deviceMessage;
        }

        public DeviceMessage DeviceMessage { get; set; }
    }
}
