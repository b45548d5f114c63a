/*
 * Helpers that read a parameter's Modbus communication settings and its value converter. They
 * return null instead of throwing when the settings are missing or of another type.
 */
using Configurer.CommonObjects.ConfigurationClasses;
using Adjustment.ModbusConfigurations.Communications;
using Adjustment.ModbusConfigurations.Converters;

namespace Jalmenex.GraphicsUtility.Messages.Protocols.ModbusProtocol.Converter
{
    internal static class ModbusConverterExtensions
    {
        internal static ModbusParameterCommunication GetTypedModbusParamCommunication(this Parameter parameter)
        {
            return parameter.CommunicationParameters as ModbusParameterCommunication;
        }

        internal static IModbusValueConverter GetTypedModbusConverter(this Parameter parameter)
        {
            // Null when the settings are not Modbus settings.
            return parameter.GetTypedModbusParamCommunication()
                ?.Converter;
        }
    }
}
