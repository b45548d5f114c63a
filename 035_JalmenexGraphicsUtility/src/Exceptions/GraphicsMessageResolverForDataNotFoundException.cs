/*
 * Thrown by the messaging service when no resolver accepts a model; the message embeds the whole
 * model serialized to JSON.
 */
namespace Jalmenex.GraphicsUtility.Exceptions
{
    using Newtonsoft.Json;
    using Jalmenex.GraphicsUtility.Models;

    internal class GraphicsMessageResolverForDataNotFoundException : GraphicsUtilityExceptionBase
    {
        internal GraphicsMessageResolverForDataNotFoundException(GraphicsCommunicationModelBase data)
            : base(string.Concat("Service for ", JsonConvert.SerializeObject(data), " not found"))
        {
        }
    }
}
