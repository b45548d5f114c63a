/*
 * Serializes a window position for the chart: IsDataSatisfied matches the Position tag, and
 * GetMessage copies Top and Left from a PositionModel into a PositionMessage.
 */
using Newtonsoft.Json;
using Jalmenex.GraphicsUtility.Models;
using Jalmenex.GraphicsUtility.Services;

namespace Jalmenex.GraphicsUtility.PositionMessage
{
    public class PositionMessageResolver : IConfigurerMessageResolver
    {
        public string GetMessage(GraphicsCommunicationModelBase data)
        {
            // A model of another class carrying the Position tag still yields JSON, holding just
            // the type tag.
            if (!(data is PositionModel positionModel)) {

                var baseType = data.ConfigurerMessageType;
                var messageType = new ConfigurerMessageBase(baseType);
                return JsonConvert.SerializeObject(messageType);
            }

            var message = new PositionMessage(positionModel.Top, positionModel.Left);
            var json = JsonConvert.SerializeObject(message);
            return json;
        }
        
        public bool IsDataSatisfied(GraphicsCommunicationModelBase data)
        {
            return data.ConfigurerMessageType == ConfigurerMessageType.Position;
        }
    }
}
