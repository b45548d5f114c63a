/*
 * Builds ModbusParameterMessage objects for parameters whose communication settings are
 * ModbusParameterCommunication, and throws for any other. GetParameterMessage copies the address,
 * data length and byte and word order from those settings. It derives the read command from the
 * settings' concrete subtype and turns the value into a default-value string. Finally it attaches
 * converter data from the resolver that accepts the parameter's element type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Configurer.CommonObjects.ConfigurationClasses;
using Jalmenex.GraphicsUtility.AddParameterMesage.Models;
using Jalmenex.GraphicsUtility.AddParameterMesage.Services;
using Jalmenex.GraphicsUtility.Exceptions;
using Jalmenex.GraphicsUtility.Messages.Protocols.ModbusProtocol.Converter.Models;
using Jalmenex.GraphicsUtility.Messages.Protocols.ModbusProtocol.Converter.Resolvers;

namespace Jalmenex.GraphicsUtility.Messages.Protocols.ModbusProtocol
{
    public class ModbusParameterMessageResolver : IParameterMessageResolver
    {
        /// <summary>
        /// The four type sets do not overlap, so at most one resolver accepts a given parameter.
        /// Element types in none of the sets fall through to the default created in
        /// GetConverterDataResolver.
        /// </summary>
        private readonly IEnumerable<IModbusConverterDataResolver> _converterDataResolvers =
            new List<IModbusConverterDataResolver>
            {
                new ModbusEnumConverterDataResolver(),
                new ModbusFixPointConverterDataResolver(),
                new ModbusStringConverterDataResolver(),
                new ModbusDefaultConverterDataResolver()
            };

        public bool IsParameterSatisfied(Parameter parameter)
        {
            return parameter.CommunicationParameters is Adjustment.ModbusConfigurations.Communications
                .ModbusParameterCommunication;
        }

        public ParameterMessage GetParameterMessage(Parameter parameter)
        {
            var modbusCommunication =
                parameter.CommunicationParameters as Adjustment.ModbusConfigurations.Communications
                    .ModbusParameterCommunication;

            if (modbusCommunication == null)
                throw new ParameterCommunicationNotFoundException("Communication is null for " + parameter.Name);

            var defaultValue = GetParameterDefaultValue(parameter);
            var parameterMessage = new ModbusParameterMessage(parameter.Id, parameter.Name, parameter.FullName,
                parameter.ParameterType, defaultValue)
            {
                ModbusAddress = modbusCommunication.ModbusAddress,
                ModbusReadCommand = GetModbusReadCommand(modbusCommunication),
                DataLength = modbusCommunication.DataLength,
                IsLittleEndian = modbusCommunication.IsLittleEndian,
                IsLittleEndianWords = modbusCommunication.IsLittleEndianWords
            };

            // GetConverterDataResolver never returns null, so GetConverterData always runs. The
            // chosen resolver may still throw, as the fixed-point one does for a value that is not
            // a FixPoint.
            var converterData = GetConverterDataResolver(parameter).GetConverterData(parameter);
            parameterMessage.ModbusConverterData = converterData;

            return parameterMessage;
        }

        private string GetParameterDefaultValue(Parameter parameter)
        {
            var value = parameter.Value;

            // For an enum, the selected index picks a possible-value entry when it is below the
            // count; for example, index 1 of two entries picks the second. Otherwise the EnumValue
            // object itself is converted to text.
            if (parameter.ParameterType == ElementType.Enum)
            {
                var enumValue = parameter.Value as Configurer.CommonObjects.ValueTypes.EnumValue;

                if (enumValue.SelectedValue.Value < enumValue.ElementPossibleValues.Count)
                    value = enumValue.ElementPossibleValues[enumValue.SelectedValue.Value];
            }

            return value.ToString();
        }

        private static CommonConfiguration.Communications.ModbusReadCommand GetModbusReadCommand(
            Adjustment.ModbusConfigurations.Communications.ModbusParameterCommunication paramCommunication)
        {
            // The read command follows the runtime subtype of the settings: coils, discrete inputs
            // and holding registers each map to their own read command.
            switch (paramCommunication)
            {
                case Adjustment.ModbusConfigurations.Communications.ModbusCoilsCommunication _:
                    return CommonConfiguration.Communications.ModbusReadCommand.ReadCoil;
                case Adjustment.ModbusConfigurations.Communications.ModbusDiscreteInputsCommunication _:
                    return CommonConfiguration.Communications.ModbusReadCommand.ReadDiscreteInputs;
                case Adjustment.ModbusConfigurations.Communications.ModbusHoldingRegistryCommunication _:
                    return CommonConfiguration.Communications.ModbusReadCommand.ReadHoldingRegisters;
                // Any other subtype, including the base ModbusParameterCommunication itself, is
                // read as input registers.
                default:
                    return CommonConfiguration.Communications.ModbusReadCommand.ReadInputRegisters;
            }
        }

        private IModbusConverterDataResolver GetConverterDataResolver(Parameter parameter)
        {
            // Reached only when no listed resolver accepts the element type. A new default
            // resolver then still supplies a type and a length.
            return _converterDataResolvers.FirstOrDefault(r => r.IsForParameter(parameter))
                   ?? new ModbusDefaultConverterDataResolver();
        }
    }
}
