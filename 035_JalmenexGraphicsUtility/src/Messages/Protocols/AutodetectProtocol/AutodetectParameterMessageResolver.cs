/*
 * Builds AutodetectParameterMessage objects for parameters whose communication settings are
 * ParameterCommunication. GetParameterMessage copies the register and word length and turns the
 * parameter's value into a default-value string. It then takes converter data from the first
 * resolver in an ordered list that accepts the parameter, or a base record with an empty type and
 * length 0 when none does.
 */
using Configurer.CommonObjects.ConfigurationClasses;
using Jalmenex.GraphicsUtility.AddParameterMesage.Models;
using Jalmenex.GraphicsUtility.AddParameterMesage.Services;
using Jalmenex.GraphicsUtility.Exceptions;
using Jalmenex.GraphicsUtility.Messages.Protocols.AutodetectProtocol.Converter.Models;
using Jalmenex.GraphicsUtility.Messages.Protocols.AutodetectProtocol.Converter.Resolvers;
using System.Collections.Generic;
using System.Linq;
using CommonMxCommunication.Communications;

namespace Jalmenex.GraphicsUtility.Messages.Protocols.AutodetectProtocol
{
    public class AutodetectParameterMessageResolver : IParameterMessageResolver
    {
        /// <summary>
        /// GetConverterData takes the first resolver whose IsForParameter returns true, so an
        /// earlier entry takes precedence over any later one that would also accept the parameter.
        /// </summary>
        private readonly IEnumerable<IAutodetectConverterDataResolver> _converterDataResolvers =
            new List<IAutodetectConverterDataResolver>()
            {
            new AutodetectDecimalWithErrorCodeConverterDataResolver(),
            new AutodetectFixPointConverterDataResolver(),
            new AutodetectStringsConverterDataResolver(),
            new AutodetectEnumConverterDataResolver(),
            new AutodetectDefaultConverterDataResolver()
            };

        public bool IsParameterSatisfied(Parameter parameter)
        {
            return parameter.CommunicationParameters is ParameterCommunication;
        }

        public ParameterMessage GetParameterMessage(Parameter parameter)
        {
            var communicationParameters = parameter.CommunicationParameters;

            var modbusCommunication = communicationParameters as ParameterCommunication;
            if (modbusCommunication == null)
            {
                throw new ParameterCommunicationNotFoundException("Communication not defined for " + parameter.Name);
            }

            var defaultValue = GetParameterDefaultValue(parameter);
            var parameterMessage = new AutodetectParameterMessage(parameter.Id, parameter.Name, parameter.FullName, parameter.ParameterType, defaultValue)
            {
                ModbusRegistry = modbusCommunication.ModbusRegistry,
                WordsLength = modbusCommunication.WordsLength,
                AutodetectConverterData = GetConverterData(parameter)
            };

            return parameterMessage;
          }

        private string GetParameterDefaultValue(Parameter parameter)
        {
            var value = parameter.Value;

            // For an enum, the selected index is swapped for the matching entry of the possible
            // values; an index at or past the count keeps the raw EnumValue. For example, index 2
            // with three possible values picks the third entry.
            if (parameter.ParameterType == ElementType.Enum)
            {
                var enumValue = parameter.Value as Configurer.CommonObjects.ValueTypes.EnumValue;

                if (enumValue.SelectedValue.Value < enumValue.ElementPossibleValues.Count)
                    value = enumValue.ElementPossibleValues[enumValue.SelectedValue.Value];
            }

            // Returns the string form of the chosen object, so the message carries text rather
            // than the typed value.
            return value.ToString();
        }

        private AutodetectConverterDataBase GetConverterData(Parameter parameter)
        {
            var converter = _converterDataResolvers
                .FirstOrDefault(conv => conv.IsForParameter(parameter));

            if (converter != null)
                return converter.GetConverterData(parameter);

            // No resolver matched, so the data has an empty type and length 0.
            return new AutodetectConverterDataBase(string.Empty, 0);
        }
    }
}
