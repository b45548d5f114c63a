/*
 * Adds no members. Its base registers it with XmlInclude for serialization.
 */
namespace Jalmenex.CommonConfiguration.ValueConversionSettings
{
    public class StringSettings : BaseConversationSettings
    {
    }
}
