/*
 * Builds HartParameterMessage objects for parameters whose communication settings are
 * HartParameterCommunication, and throws for any other. Each message gets a default-value string,
 * the configured read parameter and a read command parsed from a name.
 */
using System;
using System.Linq;
using Configurer.CommonObjects.ConfigurationClasses;
using Jalmenex.CommonConfiguration.Communications;
using Jalmenex.Common.HartConfigurations.Communications;
using Jalmenex.GraphicsUtility.AddParameterMesage.Models;
using Jalmenex.GraphicsUtility.AddParameterMesage.Services;
using Jalmenex.GraphicsUtility.Exceptions;

namespace Jalmenex.GraphicsUtility.Messages.Protocols.HartProtocol
{
    public class HartParameterMessageResolver : IParameterMessageResolver
    {
        public bool IsParameterSatisfied(Parameter parameter)
        {
            return parameter.CommunicationParameters is HartParameterCommunication;
        }

        public ParameterMessage GetParameterMessage(Parameter parameter)
        {
            var hartParameterCommunication =
                parameter.CommunicationParameters as HartParameterCommunication;

            if (hartParameterCommunication == null)
                throw new ParameterCommunicationNotFoundException("Communication is null for " +
                                                                          parameter.Name);

            var defaultValue = GetParameterDefaultValue(parameter);

            // The result of TryParse is ignored. A name that matches no HartReadCommand member, or
            // a null name, leaves hartReadCommand at default(HartReadCommand), the enum's zero
            // value.
            Enum.TryParse<HartReadCommand>(hartParameterCommunication.ReadFunctionName, out var hartReadCommand);
            var parameterMessage = new HartParameterMessage(parameter.Id, parameter.Name, parameter.FullName,
                                                            parameter.ParameterType, defaultValue)
            {
                HartReadCommand = hartReadCommand,
                ReadParameter = hartParameterCommunication.ReadParameter,                
            };


            return parameterMessage;
        }

        private string GetParameterDefaultValue(Parameter parameter)
        {
            var value = parameter.Value;

            if (parameter.ParameterType == ElementType.Enum)
            {
                var enumValue = parameter.Value as Configurer.CommonObjects.ValueTypes.EnumValue;

                // An enum uses the possible-value entry at the selected index when that index is
                // below the count; for instance, index 0 picks the first entry. Otherwise the
                // EnumValue itself is converted to text.
                if (enumValue.SelectedValue.Value < enumValue.ElementPossibleValues.Count)
                    value = enumValue.ElementPossibleValues[enumValue.SelectedValue.Value];

            }

            // Any other type yields the value's own ToString form.
            return value.ToString();
        }
    }
}
