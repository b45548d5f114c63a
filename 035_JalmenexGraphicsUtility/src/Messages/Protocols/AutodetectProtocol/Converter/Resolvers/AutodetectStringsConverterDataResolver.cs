/*
 * Builds the autodetect string description for String parameters that carry a StringConverter.
 * IsForParameter checks both the converter type and the String element type. GetConverterData
 * copies the value type, the data length and the converter's locale ids into a fresh set.
 */
using Configurer.CommonObjects.ConfigurationClasses;
using CommonMxCommunication.Communications;
using CommonMxCommunication.Converters;
using Jalmenex.GraphicsUtility.Messages.Protocols.AutodetectProtocol.Converter.Models;
using ElementType = Configurer.CommonObjects.ConfigurationClasses.ElementType;

namespace Jalmenex.GraphicsUtility.Messages.Protocols.AutodetectProtocol.Converter.Resolvers;

public class AutodetectStringsConverterDataResolver : IAutodetectConverterDataResolver
{
    private const ElementType _elementType = ElementType.String;

    public bool IsForParameter(Parameter parameter)
    {
        return GetAutodetectConverterData(parameter) != null && parameter.ParameterType == ElementType.String;
    }

    public AutodetectConverterDataBase GetConverterData(Parameter parameter)
    {
        StringConverter autodetectConverterData = GetAutodetectConverterData(parameter);
        string valType = autodetectConverterData?.ValueType ?? string.Empty;
        var dataLength = autodetectConverterData?.DataLength ?? 0;
        // The set is copied, so the description does not share the converter's collection.
        // Duplicate locale ids collapse, so [1, 1, 2] becomes {1, 2}. Without a converter, the set
        // is empty.
        var localeIds = new HashSet<int>(autodetectConverterData?.Locales.ToHashSet() ?? new HashSet<int>());
        return new AutodetectStringConverterData(valType, dataLength, localeIds);
    }

    private static StringConverter GetAutodetectConverterData(Parameter parameter)
    {
        return (parameter.CommunicationParameters as ParameterCommunication)?.Converter as StringConverter;
    }
}
