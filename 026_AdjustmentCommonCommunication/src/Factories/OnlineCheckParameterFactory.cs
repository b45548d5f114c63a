/*
 * Supplies the fixed parameters used to check whether a Modbus device is online: device name,
 * version and factory id. Each is a string read from a block of 16 holding registers at a fixed
 * address, decoded by a string converter that also receives the shared error code texts. Each call
 * returns a new array, with empty default values and Guid.Empty as the id.
 */
namespace Adjustment.CommonCommunication.Factories
{
    using System;
    using System.Collections.Generic;

    using Adjustment.CommonCommunication.Communications;
    using Adjustment.ModbusConfigurations;
    using Adjustment.ModbusConfigurations.Communications;

    using global::CommonMxCommunication.DeviceStructs;
    using Configurer.CommonObjects.ConfigurationClasses;
    using FenleLix.Localization.Properties;

    static class OnlineCheckParameterFactory
    {
        #region Methods

        internal static IEnumerable<Parameter> GetModbusParameter()
        {
            // 16 registers of 2 bytes give the converter length of 32. The blocks cover 0xF000 to
            // 0xF00F, 0xF010 to 0xF01F and 0xF074 to 0xF083, so name and version sit back to back.
            // The final true sits in the argument position that ParameterFactory sets true only
            // for WriteMultipleRegisters.
            return new[]
                       {
                           new Parameter(
                               Resources.ConfigurationProtocol_DeviceNameParameterName,
                               ElementType.String,
                               new ModbusHoldingRegistryCommunication(Resources.ConfigurationProtocol_DeviceNameParameterName, Guid.Empty, 0xF000, 16,
                               ModbusConverterFactory.GetConverter(ElementType.String, 32, ElementDesiredView.None, ErrorCodeStringCollection.Strings), true),
                               string.Empty)
                               ,
                           new Parameter(
                               Resources.ConfigurationProtocol_DeviceVersionParameterName,
                               ElementType.String,
                               new ModbusHoldingRegistryCommunication(Resources.ConfigurationProtocol_DeviceVersionParameterName, Guid.Empty, 0xF010, 16, ModbusConverterFactory.GetConverter(ElementType.String, 32, ElementDesiredView.None, ErrorCodeStringCollection.Strings), true),
                               string.Empty),
                           new Parameter(
                               Resources.ConfigurationProtocol_DeviceFactoryIdParameterName,
                               ElementType.String,
                               new ModbusHoldingRegistryCommunication(Resources.ConfigurationProtocol_DeviceFactoryIdParameterName, Guid.Empty, 0xF074, 16, ModbusConverterFactory.GetConverter(ElementType.String, 32, ElementDesiredView.None, ErrorCodeStringCollection.Strings), true),
                               string.Empty)
                       };
        }

        #endregion
    }
}
