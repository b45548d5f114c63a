/*
 * XmlInclude lets XmlSerializer accept StringSettings wherever this base type is declared.
 */
namespace Jalmenex.CommonConfiguration.ValueConversionSettings
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    [XmlInclude(typeof(StringSettings))]
    public abstract class BaseConversationSettings
    {
    }
}
