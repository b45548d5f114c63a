/*
 * Resolver producing only a value type and a data length. IsForParameter accepts a fixed set of
 * element types, but GetConverterData works for any parameter. It is also the resolver
 * ModbusParameterMessageResolver creates when no resolver in its list accepts the parameter.
 */
using System;
using System.Collections.Generic;
using Configurer.CommonObjects.ConfigurationClasses;
using Jalmenex.GraphicsUtility.AddParameterMesage.Models;
using Jalmenex.GraphicsUtility.Messages.Protocols.ModbusProtocol.Converter.Models;

namespace Jalmenex.GraphicsUtility.Messages.Protocols.ModbusProtocol.Converter.Resolvers
{
    public class ModbusDefaultConverterDataResolver : IModbusConverterDataResolver
    {
        /// <summary>
        /// Enum, FixPoint and String are absent here and are left to their own resolvers. Element
        /// types outside every set still reach this class through the caller's fallback.
        /// </summary>
        private HashSet<ElementType> types = new HashSet<ElementType>
        {
            ElementType.Bool, ElementType.Float, ElementType.Signed, ElementType.IpAddress, ElementType.MacAdress,
            ElementType.Time, ElementType.Stream, ElementType.MSPLaboratory
        };

        public bool IsForParameter(Parameter parameter)
        {
            var elementType = parameter.ParameterType;

            return types.Contains(elementType);
        }

        public ModbusConverterDataBase GetConverterData(Parameter parameter)
        {
            var paramCommunication = parameter.GetTypedModbusParamCommunication();

            var converter = parameter.GetTypedModbusConverter();
            var valType = converter?.ValueType ?? string.Empty;
            // The length comes from the converter when its type is one listed below. IP address
            // and stream converters use the length stored in the communication settings instead. A
            // null or unlisted converter yields 0.
            var dataLength = converter switch
            {
                Adjustment.ModbusConfigurations.Converters.SignedModbusConverter s => s?.DataLength ?? 0,
                Adjustment.ModbusConfigurations.Converters.UnsignedModbusConverter s => s?.DataLength ?? 0,
                Adjustment.ModbusConfigurations.Converters.FloatModbusConveter s => s?.GetDataLength() ?? 0,
                Adjustment.ModbusConfigurations.Converters.EnumConverter s => s?.GetDataLength() ?? 0,
                Adjustment.ModbusConfigurations.Converters.StringConverter s => s?.GetDataLength() ?? 0,
                Adjustment.ModbusConfigurations.Converters.FixPointConverter s => s?.GetDataLength() ?? 0,
                Adjustment.ModbusConfigurations.Converters.IpAddressConverter _ => paramCommunication?.DataLength ?? 0,
                Adjustment.ModbusConfigurations.Converters.StreamConveter _ => paramCommunication?.DataLength ?? 0,
                _ => 0
            };

            return new ModbusConverterDataBase(valType, dataLength);
        }
    }
}
