/*
 * Converts a common-configuration tree parameter into the configuration-file parameter and passes
 * it to CreateParameter. Value starts as the default value. A Modbus communication is copied field
 * by field, and any other kind of communication becomes null. A second method picks the
 * parameters' communication by protocol: the Jalmenex protocol throws, and everything else yields
 * none.
 */
namespace Adjustment.CommonCommunication.Factories
{
    using System;

    using Calibration.Configuration.Communications;

    using Configurer.CommonObjects.CommunicationClasses;
    using Configurer.CommonObjects.ConfigurationClasses;

    internal partial class ParameterFactory
    {
        #region Public Methods and Operators

        /// <summary>
        ///     метод для создания параметра файла конфигурации для общения с прибором; the Modbus
        ///     mapping is carried over by name, since the two command enums number their members
        ///     differently
        /// </summary>
        public Parameter Convert(Jalmenex.CommonConfiguration.TreeNodes.Parameter parameter)
        {
            // The as-cast gives null for any communication that is not Modbus, including a missing
            // one.
            var modbus = parameter.Communication as Jalmenex.CommonConfiguration.Communications.ModbusCommunication;
            // Value is seeded from DefaultValue as well, so the new parameter starts at its
            // default.
            return CreateParameter(
                new Calibration.Configuration.CalibrationTree.Base.Parameter
                    {
                        ValueType = parameter.ValueType,
                        DefaultValue = parameter.DefaultValue,
                        Value = parameter.DefaultValue,
                        Communication = modbus == null
                                            ? null
                                            : new ModbusCommunication
                                                  {
                                                      Register = modbus.Registry,
                                                      Length = modbus.Length,
                                                      IsLittleEndian = modbus.IsLittleEndian,
                                                      IsLittleEndianWords = modbus.IsLittleEndianWords,
                                                      ModbusReadCommand = modbus.ModbusReadCommand == null ? (ModbusReadCommand?)null : (ModbusReadCommand)System.Enum.Parse(typeof(ModbusReadCommand), modbus.ModbusReadCommand.ToString()),
                                                      ModbusWriteCommand = modbus.ModbusWriteCommand == null ? (ModbusWriteCommand?)null : (ModbusWriteCommand)System.Enum.Parse(typeof(ModbusWriteCommand), modbus.ModbusWriteCommand.ToString())
                                                  }
                    });
        }

        #endregion

        #region Methods

        /// <summary>
        ///     Only Modbus devices are served here; the Jalmenex protocol is not implemented, as in
        ///     the device and service factories.
        /// </summary>
        private static IParametersCommunication CreateCommunication(
            Calibration.Configuration.CalibrationTree.Base.Parameter configParameter,
            ElementType type)
        {
            // This check is the only branch, so a Modbus communication falls through to null the
            // same as no communication.
            if (configParameter.Communication is JalmenexCommunication)
            {
                // Callers reach this only for a Jalmenex communication; the element type is not
                // consulted.
                throw new NotImplementedException();
            }

            // Every communication that is not Jalmenex yields null, whatever the element type.
            return null;
        }

        #endregion
    }
}
