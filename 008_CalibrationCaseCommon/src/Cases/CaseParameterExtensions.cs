/*
 * Turns a case tree node into the device's runtime parameter. It rebuilds the node as a
 * configuration-file parameter with the same tree ids, name, type and default value. It copies the
 * Modbus settings field by field and maps the read and write commands by enum name, then lets the
 * device's convertor build the result.
 */
using System;
using CalibrationUtilityTool.CommonObject;
using CaseParameter = Calibration.Configuration.TreeNodes.Parameter;
using DeviceParameter = Configurer.CommonObjects.ConfigurationClasses.Parameter;

namespace CalibrationCaseCommon.Cases
{
    public static class CaseParameterExtensions
    {
        /// <summary>
        /// The device value a case node names, made by the device's parameter convertor from the
        /// node as a configuration-file parameter (the Modbus commands carried over by name).
        /// </summary>
        public static DeviceParameter ToDeviceParameter(this CaseParameter parameter, Device device)
        {
            // A communication that is not Modbus gives null here, so the rebuilt parameter carries
            // no communication.
            var modbus = parameter.Communication as Calibration.Configuration.Communications.ModbusCommunication;
            // Each call gets a new Guid, so converting the same node twice yields parameters with
            // different ids.
            var configured = new Jalmenex.CommonConfiguration.TreeNodes.Parameter(parameter.TreeId, parameter.TreeParentId, Guid.NewGuid(), parameter.ValueType)
            {
                Name = parameter.Name,
                DefaultValue = parameter.DefaultValue,
                Communication = modbus == null
                    ? null
                    : new Jalmenex.CommonConfiguration.Communications.ModbusCommunication
                    {
                        Registry = modbus.Register,
                        Length = modbus.Length,
                        IsLittleEndian = modbus.IsLittleEndian,
                        IsLittleEndianWords = modbus.IsLittleEndianWords,
                        ModbusReadCommand = ByName<Jalmenex.CommonConfiguration.Communications.ModbusReadCommand>(modbus.ModbusReadCommand),
                        ModbusWriteCommand = ByName<Jalmenex.CommonConfiguration.Communications.ModbusWriteCommand>(modbus.ModbusWriteCommand)
                    }
            };
            return device.ParameterConvertor.Convert(configured);
        }

        private static T? ByName<T>(object value) where T : struct
        {
            // Matches by member name: a null command stays null, and a name that T lacks makes
            // Enum.Parse throw ArgumentException.
            return value == null ? (T?) null : (T) Enum.Parse(typeof(T), value.ToString());
        }
    }
}
