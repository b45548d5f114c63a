/*
 * Builds the chart Start message: IsDataSatisfied matches the Start tag, and GetMessage copies the
 * InitialChartModel's Date into an InitialChartMessage and serializes it.
 */
using Newtonsoft.Json;
using Jalmenex.GraphicsUtility.Models;
using Jalmenex.GraphicsUtility.Services;

namespace Jalmenex.GraphicsUtility.InitialChartMessages
{
    public class InitialChartMessageResolver : IConfigurerMessageResolver
    {
        public string GetMessage(GraphicsCommunicationModelBase data)
        {
            // Any other model class carrying the Start tag yields an empty string rather than
            // JSON.
            if (!(data is InitialChartModel model))
            {
                return string.Empty;
            }

            var message = new InitialChartMessage(model.Date);
            var json = JsonConvert.SerializeObject(message);
            return json;
        }

        public bool IsDataSatisfied(GraphicsCommunicationModelBase data)
        {
            return data.ConfigurerMessageType == ConfigurerMessageType.Start;
        }
    }
}
