/*
 * Maps a request model to the JSON text sent to the chart. It asks a fixed list of resolvers in
 * order and uses the first whose IsDataSatisfied accepts the model. The resolvers here match on
 * the model's type tag, so each tag is meant to have one resolver.
 */
namespace Jalmenex.GraphicsUtility.Services
{
    using System.Collections.Generic;
    using System.Linq;
    using Exceptions;
    using Newtonsoft.Json;
    using Jalmenex.GraphicsUtility;
    using Jalmenex.GraphicsUtility.AddParameterMesage.Services;
    using Jalmenex.GraphicsUtility.CloseChartMessage;
    using Jalmenex.GraphicsUtility.DeleteDeviceMessages;
    using Jalmenex.GraphicsUtility.InitialChartMessages;
    using Jalmenex.GraphicsUtility.Models;
    using Jalmenex.GraphicsUtility.PositionMessage;
    using Jalmenex.GraphicsUtility.UpdateDeviceMessages.UpdateConnection;
    using Jalmenex.GraphicsUtility.UpdateDeviceMessages.UpdateName;
    using Jalmenex.GraphicsUtility.WindowSizeMessages;

    public class GraphicsUtilityMessagingService : IGraphicsUtilityMessagingService
    {
        /// <summary>
        /// Order matters only when more than one resolver accepts the same model; the earlier entry
        /// wins.
        /// </summary>
        private readonly IEnumerable<IConfigurerMessageResolver> messageResolvers =
            new List<IConfigurerMessageResolver>
            {
                new WindowSizeMessageResolver(),
                new UpdateDeviceMessageResolver(),
                new DeleteDeviceMessageResolver(),
                new AddParameterMessageResolver(),
                new CloseChartMessageResolver(),
                new PositionMessageResolver(),
                new UpdateDeviceConnectionMessageResolver(),
                new InitialChartMessageResolver()
            };

        public string GetMessageToGraphics(GraphicsCommunicationModelBase data)
        {
            // No match throws GraphicsMessageResolverForDataNotFoundException, whose message
            // carries the model serialized as JSON.
            var resolver = messageResolvers.FirstOrDefault(x => x.IsDataSatisfied(data))
                           ?? throw new GraphicsMessageResolverForDataNotFoundException(data);
            
            return resolver.GetMessage(data);
        }
    }
}
