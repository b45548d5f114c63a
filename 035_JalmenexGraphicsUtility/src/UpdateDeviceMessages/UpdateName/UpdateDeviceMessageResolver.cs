/*
 * Serializes a device's identity for the chart: IsDataSatisfied matches the UpdatedDevice tag, and
 * GetMessage copies Id, DeviceName and UserDeviceName from the model's Device into an
 * UpdatedDeviceMessage.
 */
using Newtonsoft.Json;
using Jalmenex.GraphicsUtility.Models;
using Jalmenex.GraphicsUtility.Services;

namespace Jalmenex.GraphicsUtility.UpdateDeviceMessages.UpdateName
{
    public class UpdateDeviceMessageResolver : IConfigurerMessageResolver
    {
        public string GetMessage(GraphicsCommunicationModelBase data)
        {
            // A model of another class carrying this tag produces JSON with only the type tag.
            if (!(data is UpdateDeviceModel updateDevice))
            {
                var baseType = data.ConfigurerMessageType;
                var messageType = new ConfigurerMessageBase(baseType);
                return JsonConvert.SerializeObject(messageType);
            }

            // The Device is read directly, so it must be set on the model.
            var device = updateDevice.Device;
            var message = new UpdatedDeviceMessage(device.Id, device.DeviceName, device.UserDeviceName);

            return JsonConvert.SerializeObject(message);
        }

       
        public bool IsDataSatisfied(GraphicsCommunicationModelBase data)
        {
            return data.ConfigurerMessageType == ConfigurerMessageType.UpdatedDevice;
        }
    }
}
