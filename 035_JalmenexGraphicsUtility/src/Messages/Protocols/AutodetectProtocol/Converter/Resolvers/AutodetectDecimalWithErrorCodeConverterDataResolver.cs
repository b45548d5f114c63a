/*
 * Selects parameters whose communication converter is a DecimalWithErrorCodeConveter over
 * FloatModbusConveter, and copies that converter's value type, data length and error-code strings
 * into an autodetect description. IsForParameter and GetConverterData share one lookup helper.
 * Missing pieces become an empty string, 0 and an empty dictionary, so GetConverterData never
 * returns null.
 */
using Configurer.CommonObjects.ConfigurationClasses;
using CommonMxCommunication.Communications;
using CommonMxCommunication.Converters;
using Jalmenex.GraphicsUtility.Messages.Protocols.AutodetectProtocol.Converter.Models;

namespace Jalmenex.GraphicsUtility.Messages.Protocols.AutodetectProtocol.Converter.Resolvers;

public class AutodetectDecimalWithErrorCodeConverterDataResolver : IAutodetectConverterDataResolver
{
    public bool IsForParameter(Parameter parameter)
    {
        return GetAutodetectConverterData(parameter) != null;
    }

    public AutodetectConverterDataBase GetConverterData(Parameter parameter)
    {
        DecimalWithErrorCodeConveter<FloatModbusConveter> autodetectConverterData = GetAutodetectConverterData(parameter);
        string valType = autodetectConverterData?.ValueType ?? string.Empty;
        var dataLength = autodetectConverterData?.DataLength ?? 0;
        // A new dictionary is built from the converter's strings, so the returned description does
        // not share the converter's collection. Without a converter, the dictionary is empty.
        var errorCodeStrings =
            new Dictionary<int, string>(autodetectConverterData?.Strings ??
                                        new Dictionary<int, string>());
        return new AutodetectDecimalWithErrorCodeConverterData(valType, dataLength, errorCodeStrings);
    }

    /// <summary>
    /// Returns null when CommunicationParameters is not a ParameterCommunication or when its
    /// converter is of another type.
    /// </summary>
    private static DecimalWithErrorCodeConveter<FloatModbusConveter> GetAutodetectConverterData(Parameter parameter)
    {
        return (parameter.CommunicationParameters as ParameterCommunication)?.Converter as
            DecimalWithErrorCodeConveter<FloatModbusConveter>;
    }
}
