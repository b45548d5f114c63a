/*
 * Builds enum converter data for Enum parameters. The value type and length come from the
 * parameter's EnumConverter, and the possible values come from its EnumValue, keyed by number.
 */
using System.Collections.Generic;
using System.Linq;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.ValueTypes;
using Adjustment.ModbusConfigurations.Converters;
using Jalmenex.GraphicsUtility.AddParameterMesage.Models;
using Jalmenex.GraphicsUtility.Messages.Protocols.ModbusProtocol.Converter.Models;

namespace Jalmenex.GraphicsUtility.Messages.Protocols.ModbusProtocol.Converter.Resolvers
{
    public class ModbusEnumConverterDataResolver : IModbusConverterDataResolver
    {
        private HashSet<ElementType> types = new HashSet<ElementType>
        {
            ElementType.Enum
        };

        public ModbusConverterDataBase GetConverterData(Parameter parameter)
        {
            var converter = GetTypedConverter(parameter);

            var valType = converter?.ValueType ?? string.Empty;
            // A converter that is missing or is not an EnumConverter gives an empty type and
            // length 0.
            var dataLength = converter?.GetDataLength() ?? 0;
            var possibleValues = GetPossibleValues(parameter);

            return new ModbusEnumConverterData(valType, dataLength, possibleValues);
        }

        public bool IsForParameter(Parameter parameter)
        {
            return types.Contains(parameter.ParameterType);
        }

        private Dictionary<long, string> GetPossibleValues(Parameter parameter)
        {
            // A value that is not an EnumValue gives an empty map. ToDictionary throws if two
            // possible values share a number, so each number must be unique.
            return (parameter.Value as EnumValue)?.ElementPossibleValues
                       .ToDictionary(x => (long)x.Value, x => x.Title)
                   ?? new Dictionary<long, string>();
        }

        /// <summary>
        /// Cast with as, so a converter of another type becomes null.
        /// </summary>
        private static EnumConverter GetTypedConverter(Parameter parameter)
        {
            return parameter.GetTypedModbusConverter() as EnumConverter;
        }
    }
}
