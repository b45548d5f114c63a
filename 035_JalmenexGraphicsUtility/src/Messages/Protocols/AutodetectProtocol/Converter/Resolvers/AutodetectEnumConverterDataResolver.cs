/*
 * Builds the autodetect enum description for Enum parameters that carry an EnumConverter.
 * IsForParameter requires both the converter and the Enum element type. GetConverterData takes the
 * value type, data length, bounds and strings from the converter. If the converter or its strings
 * are absent, it falls back to the titles of the parameter value's possible values, and it uses 0
 * for any missing number.
 */
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.ValueTypes;
using CommonMxCommunication.Communications;
using CommonMxCommunication.Converters;
using Jalmenex.GraphicsUtility.Messages.Protocols.AutodetectProtocol.Converter.Models;
using ElementType = Configurer.CommonObjects.ConfigurationClasses.ElementType;

namespace Jalmenex.GraphicsUtility.Messages.Protocols.AutodetectProtocol.Converter.Resolvers;

public class AutodetectEnumConverterDataResolver : IAutodetectConverterDataResolver
{
    public bool IsForParameter(Parameter parameter)
    {
        return GetAutodetectConverterData(parameter) != null && parameter.ParameterType == ElementType.Enum;
    }

    public AutodetectConverterDataBase GetConverterData(Parameter parameter)
    {
        EnumConverter autodetectConverterData = GetAutodetectConverterData(parameter);
        EnumValue enumValue = parameter.Value as EnumValue;
        // The titles come from the EnumValue's possible values. When Value is not an EnumValue,
        // the list is empty rather than null.
        List<string> possibleValues = ((enumValue == null) ? null : (from x in enumValue.ElementPossibleValues
            select x.Title).ToList()) ?? new List<string>();
        string valType = autodetectConverterData?.ValueType ?? string.Empty;
        int dataLength = autodetectConverterData?.DataLength ?? 0;
        // The converter's own strings win. The titles are used only when there is no converter or
        // its Strings is null. For example, a missing converter plus possible values titled A and
        // B gives the list [A, B] with bounds 0 and 0.
        List<string?> strings = autodetectConverterData?.Strings ?? possibleValues;
        long maxValue = autodetectConverterData?.MaximumValue ?? 0;
        long minValue = autodetectConverterData?.MinimumValue ?? 0;
        return new AutodetectEnumConverterData(valType, dataLength, minValue, maxValue, strings);
    }

    private static EnumConverter GetAutodetectConverterData(Parameter parameter)
    {
        return (parameter.CommunicationParameters as ParameterCommunication)?.Converter as EnumConverter;
    }
}
