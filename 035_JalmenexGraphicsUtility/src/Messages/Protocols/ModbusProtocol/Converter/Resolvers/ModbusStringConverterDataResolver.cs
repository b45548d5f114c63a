/*
 * Builds string converter data for String parameters from the parameter's StringConverter: value
 * type, data length and table number.
 */
using System.Collections.Generic;
using Configurer.CommonObjects.ConfigurationClasses;
using Adjustment.ModbusConfigurations.Converters;
using Jalmenex.GraphicsUtility.AddParameterMesage.Models;
using Jalmenex.GraphicsUtility.Messages.Protocols.ModbusProtocol.Converter.Models;

namespace Jalmenex.GraphicsUtility.Messages.Protocols.ModbusProtocol.Converter.Resolvers
{
    public class ModbusStringConverterDataResolver : IModbusConverterDataResolver
    {
        /// <summary>
        /// Only String parameters; GetConverterData itself does not check the type.
        /// </summary>
        private HashSet<ElementType> types = new HashSet<ElementType>
        {
            ElementType.String
        };

        /// <summary>
        /// A missing or non-string converter yields empty converter data.
        /// </summary>
        public ModbusConverterDataBase GetConverterData(Parameter parameter)
        {
            var converter = GetTypedConverter(parameter);

            var dataLength = converter?.GetDataLength() ?? 0;
            var valType = converter?.ValueType ?? string.Empty;
            // GetTable supplies the table number carried into ModbusStringConverterData; without a
            // converter it is 0.
            var table = converter?.GetTable() ?? 0;

            return new ModbusStringConverterData(valType, dataLength, table);
        }

        public bool IsForParameter(Parameter parameter)
        {
            return types.Contains(parameter.ParameterType);
        }

        /// <summary>
        /// The as-cast turns a converter of another type into null, which GetConverterData maps to
        /// empty data.
        /// </summary>
        private static StringConverter GetTypedConverter(Parameter parameter)
        {
            return parameter.GetTypedModbusConverter() as StringConverter;
        }
    }
}
