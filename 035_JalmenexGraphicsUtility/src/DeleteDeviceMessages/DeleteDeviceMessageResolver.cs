/*
 * Turns a remove-device request into the JSON sent to the chart; IsDataSatisfied picks this
 * resolver by the RemoveDevice type tag alone.
 */
using Newtonsoft.Json;
using Jalmenex.GraphicsUtility.Models;
using Jalmenex.GraphicsUtility.Services;

namespace Jalmenex.GraphicsUtility.DeleteDeviceMessages
{
    public class DeleteDeviceMessageResolver : IConfigurerMessageResolver
    {
        public string GetMessage(GraphicsCommunicationModelBase data)
        {
            // Matching is by tag only, so another model class carrying RemoveDevice lands here and
            // gets a JSON object holding only its type, with no device ids.
            if (!(data is RemoveDevicesModel changeSizeModel))
            {
                var baseType = data.ConfigurerMessageType;
                var messageType = new ConfigurerMessageBase(baseType);
                return JsonConvert.SerializeObject(messageType);
            }

            var message = new DeleteDevicesMessage(changeSizeModel.DeviceIds);
            var json = JsonConvert.SerializeObject(message);
            return json;
        }

        public bool IsDataSatisfied(GraphicsCommunicationModelBase data)
        {
            return data.ConfigurerMessageType == ConfigurerMessageType.RemoveDevice;
        }
    }
}
