/*
 * Builds fixed-point converter data for FixPoint parameters. It takes the type and length from the
 * parameter's FixPointConverter and the point position from the parameter's value.
 */
using System.Collections.Generic;
using Configurer.CommonObjects.ConfigurationClasses;
using Adjustment.ModbusConfigurations.Converters;
using Jalmenex.GraphicsUtility.AddParameterMesage.Models;
using Jalmenex.GraphicsUtility.Messages.Protocols.ModbusProtocol.Converter.Models;

namespace Jalmenex.GraphicsUtility.Messages.Protocols.ModbusProtocol.Converter.Resolvers
{
    public class ModbusFixPointConverterDataResolver : IModbusConverterDataResolver
    {
        private HashSet<ElementType> types = new HashSet<ElementType>
        {
            ElementType.FixPoint
        };

        public ModbusConverterDataBase GetConverterData(Parameter parameter)
        {
            var converter = GetTypedConverter(parameter);

            var valType = converter?.ValueType ?? string.Empty;
            // A missing or different converter gives an empty type and length 0, but the point
            // position is still read from the value.
            var dataLength = converter?.GetDataLength() ?? 0;
            var pointPostion = GetPointPosition(parameter);

            return new ModbusFixPointConverterData(valType, dataLength, pointPostion);
        }

        public bool IsForParameter(Parameter parameter)
        {
            var elementType = parameter.ParameterType;

            return types.Contains(elementType);
        }

        private static int GetPointPosition(Parameter parameter)
        {
            // A direct cast, unlike the converter lookup. A value that is not a FixPoint throws
            // InvalidCastException, and a null value throws NullReferenceException on the next
            // line.
            var value = (Configurer.CommonObjects.ValueTypes.FixPoint) parameter.Value;

            return value.PointPosition;
        }

        private static FixPointConverter GetTypedConverter(Parameter parameter)
        {
            return parameter.GetTypedModbusConverter() as FixPointConverter;
        }
    }
}
