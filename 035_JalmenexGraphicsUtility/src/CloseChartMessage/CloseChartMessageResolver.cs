/*
 * Serializes close-chart requests to JSON, carrying the confirmation flag when the model supplies
 * one.
 */
namespace Jalmenex.GraphicsUtility.CloseChartMessage
{
    using Models;
    using Newtonsoft.Json;
    using Services;

    public class CloseChartMessageResolver : IConfigurerMessageResolver
    {
        public string GetMessage(GraphicsCommunicationModelBase data)
        {
            if (!(data is CloseChartModel closeChartData))
            {
                // For a model that is not a CloseChartModel, only the base message with the
                // model's own type is sent, so no confirmation flag appears in the JSON.
                return JsonConvert.SerializeObject(new ConfigurerMessageBase(data.ConfigurerMessageType));
            }

            var closeChartMessage = new CloseChartMessage(closeChartData.ConfirmationRequired);
            // The message is serialized, so the JSON carries the message wire format.
            return JsonConvert.SerializeObject(closeChartMessage);
        }

        public bool IsDataSatisfied(GraphicsCommunicationModelBase data)
        {
            return data.ConfigurerMessageType == ConfigurerMessageType.CloseChart;
        }
    }
}
