/*
 * Base of the request models; resolvers choose which model to handle by its type tag.
 */
namespace Jalmenex.GraphicsUtility.Models
{
    public class GraphicsCommunicationModelBase
    {
        public GraphicsCommunicationModelBase(ConfigurerMessageType type)
        {
            ConfigurerMessageType = type;
        }

        public ConfigurerMessageType ConfigurerMessageType { get; }
    }
}
