/*
 * Builds the autodetect fixed-point description for FixPoint parameters whose converter is a
 * FixPointConverter. IsForParameter requires both conditions. GetConverterData copies the value
 * type, data length and point position, using an empty string and zeros when the converter is
 * absent.
 */
using Configurer.CommonObjects.ConfigurationClasses;
using CommonMxCommunication.Communications;
using CommonMxCommunication.Converters;
using Jalmenex.GraphicsUtility.Messages.Protocols.AutodetectProtocol.Converter.Models;
using ElementType = Configurer.CommonObjects.ConfigurationClasses.ElementType;

namespace Jalmenex.GraphicsUtility.Messages.Protocols.AutodetectProtocol.Converter.Resolvers;

public class AutodetectFixPointConverterDataResolver : IAutodetectConverterDataResolver
{
    private const ElementType _elementType = ElementType.FixPoint;

    public bool IsForParameter(Parameter parameter)
    {
        // A FixPointConverter attached to a parameter of another element type is not accepted.
        return GetAutodetectConverterData(parameter) != null && parameter.ParameterType == ElementType.FixPoint;
    }

    public AutodetectConverterDataBase GetConverterData(Parameter parameter)
    {
        FixPointConverter autodetectConverterData = GetAutodetectConverterData(parameter);
        string valType = autodetectConverterData?.ValueType ?? string.Empty;
        var dataLength = autodetectConverterData?.DataLength ?? 0;
        // Without a FixPointConverter, the result is an empty value type, a data length of 0 and a
        // point position of 0.
        var pointPosition = autodetectConverterData?.PointPosition ?? 0;
        return new AutodetectFixPointConverterData(valType, dataLength, pointPosition);
    }

    private static FixPointConverter GetAutodetectConverterData(Parameter parameter)
    {
        return (parameter.CommunicationParameters as ParameterCommunication)?.Converter as FixPointConverter;
    }
}
