/*
 * Covers the plain element types Float, Unsigned, Signed, Date, Time, DateTime, Stream and
 * IpAddress. The resolver requires ParameterCommunication. With a converter attached, the
 * converter's exact runtime type must be the one mapped to the parameter's type. With no
 * converter, the parameter type only has to be in the list. GetConverterData reads the value type
 * from any converter, but takes a data length only from signed, unsigned and float Modbus
 * converters.
 */
using Configurer.CommonObjects.ConfigurationClasses;
using CommonMxCommunication.Communications;
using CommonMxCommunication.Converters;
using Jalmenex.GraphicsUtility.Messages.Protocols.AutodetectProtocol.Converter.Models;
using ElementType = Configurer.CommonObjects.ConfigurationClasses.ElementType;

namespace Jalmenex.GraphicsUtility.Messages.Protocols.AutodetectProtocol.Converter.Resolvers;

public class AutodetectDefaultConverterDataResolver : IAutodetectConverterDataResolver
{
    /// <summary>
    /// Consulted only when the parameter has no converter. When a converter is present, the map
    /// below decides instead.
    /// </summary>
    private readonly List<ElementType> _types =
    [
        ElementType.Float,
        ElementType.Unsigned,
        ElementType.Signed,
        ElementType.Date,
        ElementType.Time,
        ElementType.DateTime,
        ElementType.Stream,
        ElementType.IpAddress
    ];

    public bool IsForParameter(Parameter parameter)
    {
        if (parameter.CommunicationParameters is not ParameterCommunication parameterCommunication)
        {
            return false;
        }

        var cnv = parameterCommunication.Converter;

        if (cnv != null)
        {
            // Element types left out of this map, such as Enum, FixPoint or String, are rejected
            // here, so they fall to their own resolvers.
            Dictionary<ElementType, Type> parameterTypeToConverterType = new()
            {
                { ElementType.Float, typeof(FloatModbusConveter) },
                { ElementType.Unsigned, typeof(UnsignedModbusConverter) },
                { ElementType.Signed, typeof(SignedModbusConverter) },
                { ElementType.Date, typeof(DateConveter) },
                { ElementType.DateTime, typeof(DateTimeConveter) },
                { ElementType.Time, typeof(TimeConverter) },
                { ElementType.Stream, typeof(StreamConveter) },
                { ElementType.IpAddress, typeof(IpAddressConverter) },
            };
            if (!parameterTypeToConverterType.TryGetValue(parameter.ParameterType, out Type exectedConverterType))
            {
                return false;
            }

            // The check uses exact type equality, so a subclass of the expected converter does not
            // match. For example, a Float parameter with a FloatModbusConveter gives true, while a
            // Float parameter with a DateConveter gives false.
            var actualConverterType = cnv.GetType();
            return actualConverterType == exectedConverterType;
        }

        return _types.Contains(parameter.ParameterType);
    }

    public AutodetectConverterDataBase GetConverterData(Parameter parameter)
    {
        var converter = (parameter.CommunicationParameters as ParameterCommunication)?.Converter;
        var valType = converter?.ValueType ?? string.Empty;
        // Date, time, stream and IP address converters, a missing converter, and any other type
        // all get a data length of 0. A subclass of one of the three listed converters takes the
        // first arm it matches.
        var dataLength = converter switch
        {
            SignedModbusConverter signedModbusConverter => signedModbusConverter.DataLength,
            UnsignedModbusConverter unsignedModbusConverter => unsignedModbusConverter.DataLength,
            FloatModbusConveter floatModbusConveter => floatModbusConveter.DataLength,
            _ => 0
        };
        return new AutodetectConverterDataBase(valType, dataLength);
    }
}
