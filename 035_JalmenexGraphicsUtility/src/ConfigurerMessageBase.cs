/*
 * Base for outgoing chart messages; serialized alone, it carries just the message type.
 */
namespace Jalmenex.GraphicsUtility
{
    public class ConfigurerMessageBase
    {
        public ConfigurerMessageBase(ConfigurerMessageType type)
        {
            ConfigurerMessageType = type;
        }

        public ConfigurerMessageType ConfigurerMessageType { get;  }

    }
}
