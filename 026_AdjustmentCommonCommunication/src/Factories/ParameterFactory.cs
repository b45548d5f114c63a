/*
 * Turns a calibration configuration parameter into a device communication parameter through the
 * IParameterConvertor entry point. The value type string is mapped to an element type, which then
 * drives both the choice of Modbus converter and the conversion of the configured default value.
 * For Modbus settings, the read and write commands select the register or coil class that carries
 * the value; other communication kinds go to the overload that takes the whole parameter. Unknown
 * type names throw instead of falling back to a default.
 */
namespace Adjustment.CommonCommunication.Factories
{
    using System;
    using System.Linq;

    using Adjustment.CommonCommunication.Communications;
    using Adjustment.ModbusConfigurations;
    using Adjustment.ModbusConfigurations.Communications;
    using Adjustment.ModbusConfigurations.Converters;

    using Calibration.Configuration;
    using Calibration.Configuration.Communications;
    using Calibration.Configuration.DataTypes;

    using CalibrationUtilityTool.CommonObject;
    using Configurer.CommonObjects.CommunicationClasses;
    using Configurer.CommonObjects.ConfigurationClasses;
    using global::CommonMxCommunication.DeviceStructs;
    using Jalmenex.Common.Tools;
    using Jalmenex.CommonConfiguration;
    using Configurer.CommonObjects.ValueTypes;
    using Jalmenex.Common.Tools.Logging;

    using ElementType = Configurer.CommonObjects.ConfigurationClasses.ElementType;
    using Enum = Configurer.CommonObjects.ValueTypes.Enum;

    /// <summary>
    ///     Фабрика по созданию параметров для общения с прибором
    /// </summary>
    internal partial class ParameterFactory : IParameterConvertor
    {
        #region Public Methods and Operators

        /// <summary>
        ///     метод для создания параметра для общения с прибором
        /// </summary>
        /// <param name="parameter">конфигурационные данные о параметре</param>
        /// <returns></returns>
        public Configurer.CommonObjects.ConfigurationClasses.Parameter Convert(
            Calibration.Configuration.CalibrationTree.Base.Parameter parameter)
        {
            return CreateParameter(parameter);
        }

        #endregion

        #region Methods

        /// <summary>
        ///     метод для создания параметра для общения с прибором
        /// </summary>
        /// <param name="configParameter">конфигурационные данные о параметре</param>
        /// <returns></returns>
        private Configurer.CommonObjects.ConfigurationClasses.Parameter CreateParameter(
            Calibration.Configuration.CalibrationTree.Base.Parameter configParameter)
        {
            // Resolved first because both the converter and the default value depend on it. An
            // unknown type name throws here, before anything is built.
            var type = GetType(configParameter.ValueType);

            // The desired view is fixed at None on this path, so converters built here never use
            // the FloatWithErrorCode view that GetDesiredView maps Temperature to.
            ElementDesiredView desired = ElementDesiredView.None;

            // The name passed on is empty, matching the empty name given to the returned
            // parameter. The result can be null when the Modbus entry has no usable command.
            IParametersCommunication communication =
                configParameter.Communication is ModbusCommunication ? CreateCommunication((ModbusCommunication)configParameter.Communication, string.Empty , type, desired) : CreateCommunication(configParameter, type);
             var value = ConvertDefaultValue(configParameter.Value, type);

            return new Configurer.CommonObjects.ConfigurationClasses.Parameter(
                string.Empty, 
                type, 
                communication, 
                value);
        }

        private static ElementType GetType(string valueType)
        {
            ConfigValueType type;
            // Parsing ignores case, so "float" and "FLOAT" both match. Enum.TryParse also accepts
            // numeric text; a number with no named member falls to the default branch and throws
            // ArgumentOutOfRangeException.
            if (!System.Enum.TryParse(valueType, true, out type))
            {
                throw new ArgumentException(valueType);
            }

            // Integer becomes Signed, Uinteger becomes Unsigned and Enumeration becomes Enum; no
            // source type maps to Variant.
            switch (type)
            {
                case ConfigValueType.Boolean:
                    return ElementType.Bool;
                case ConfigValueType.Byte:
                    return ElementType.Byte;
                case ConfigValueType.DateTime:
                    return ElementType.DateTime;
                case ConfigValueType.FixPoint:
                    return ElementType.FixPoint;
                case ConfigValueType.Enumeration:
                    return ElementType.Enum;
                case ConfigValueType.Float:
                    return ElementType.Float;
                case ConfigValueType.Integer:
                    return ElementType.Signed;
                case ConfigValueType.String:
                    return ElementType.String;
                case ConfigValueType.Uinteger:
                    return ElementType.Unsigned;
                default:
                    throw new ArgumentOutOfRangeException(valueType);
            }
        }

        private static ElementDesiredView GetDesiredView(string valueType)
        {
            // A missing view name counts as None, so only unrecognised non-empty text fails.
            if (string.IsNullOrEmpty(valueType))
            {
                valueType = DesiredView.None.ToString();
            }

            DesiredView type;
            if (!System.Enum.TryParse(valueType, true, out type))
            {
                // The bad name is logged as a warning before the throw, so it is recorded even if
                // a caller catches the exception.
                JalmenexLogging.LogWarnMessage(typeof(ParameterFactory), "GetDesiredView", valueType, "Parameter valueType mismatch", "");
                throw new ArgumentException(valueType);
            }

            switch (type)
            {
                case DesiredView.None:
                    return ElementDesiredView.None;
                // Temperature is the only name that maps to FloatWithErrorCode. Any other parsed
                // value except None throws.
                case DesiredView.Temperature:
                    return ElementDesiredView.FloatWithErrorCode;
                default:
                    throw new ArgumentOutOfRangeException(valueType);
            }
        }

        private static object ConvertDefaultValue(object configurationValue, ElementType type)
        {
            switch (type)
            {
                case ElementType.Float:
                    // Convert.ToDecimal returns 0 for null and throws for text that is not a
                    // number.
                    return System.Convert.ToDecimal(configurationValue);
                case ElementType.FixPoint:
                    // The value must already be the configuration FixPoint type, or the cast
                    // throws. Its value is cast to long, and its point position is copied
                    // unchanged.
                    var val = (Jalmenex.CommonConfiguration.DataTypes.FixPoint)configurationValue;
                    return new Configurer.CommonObjects.ValueTypes.FixPoint((long)val.Value, val.PointPosition);
                case ElementType.Unsigned:
                    // A negative configured value throws OverflowException, because it cannot fit
                    // an unsigned 64-bit integer.
                    return System.Convert.ToUInt64(configurationValue);
                case ElementType.Signed:
                    return System.Convert.ToInt64(configurationValue);
                case ElementType.Enum:
                    // Each configuration entry becomes a name and id pair. An empty list makes
                    // First throw InvalidOperationException.
                    var enumList =
                        ((Jalmenex.CommonConfiguration.DataTypes.Enumeration)configurationValue).Values.Select(
                            e => new Enum(e.Name, e.Id)).ToList();
                    // The option list is sorted by value, but the selection is the first entry in
                    // configuration order. For example, ids 3 then 1 give options 1, 3 with 3
                    // selected.
                    return
                        new Configurer.CommonObjects.ValueTypes.EnumValue(enumList.OrderBy(en => en.Value).ToList(), enumList.First(), 0);
                case ElementType.Byte:
                case ElementType.DateTime:
                case ElementType.Bool:
                case ElementType.Variant:
                    // These types pass through unchanged, so the configured object must already
                    // have the matching runtime type.
                    return configurationValue;
                case ElementType.String:
                    // Null, empty and whitespace-only strings all become an empty string. A value
                    // that is not a string makes the cast throw.
                    if (!string.IsNullOrWhiteSpace((string)configurationValue))
                    {
                        return configurationValue;
                    }
                    return string.Empty;
                default:
                    throw new ArgumentOutOfRangeException("type", type, null);
            }
        }

        private static IParametersCommunication CreateCommunication(ModbusCommunication communication, string paramName, ElementType type, ElementDesiredView desired)
        {
            // With neither command set there is nothing to read or write, so no communication
            // object is made.
            if (communication.ModbusReadCommand == null && communication.ModbusWriteCommand == null)
            {
                return null;
            }

            // Length counts 16-bit registers, so the converter gets a byte count: 2 registers give
            // 4 bytes.
            var modbusConverter = ModbusConverterFactory.GetConverter(
                type, 
                (int)communication.Length * 2, 
                desired,
                ErrorCodeStringCollection.Strings);

            // This read-only branch runs only when no write command is set. When both commands are
            // set, the write command alone decides the class below.
            if (communication.ModbusWriteCommand == null && communication.ModbusReadCommand != null)
            {
                // Discrete inputs and input registers take no flag argument. Byte and word order
                // settings go only to the register classes.
                switch (communication.ModbusReadCommand)
                {
                    case ModbusReadCommand.ReadCoil:
                        return new ModbusCoilsCommunication(paramName, communication.Id, communication.Register, communication.Length, modbusConverter, false);
                    case ModbusReadCommand.ReadDiscreteInputs:
                        return new ModbusDiscreteInputsCommunication(paramName, communication.Id, communication.Register, communication.Length, modbusConverter);
                    case ModbusReadCommand.ReadHoldingRegisters:
                        return new ModbusHoldingRegistryCommunication(paramName, communication.Id, communication.Register, communication.Length, modbusConverter, false, communication.IsLittleEndian, communication.IsLittleEndianWords);
                    case ModbusReadCommand.ReadInputRegisters:
                        return new ModbusInputRegistersCommunication(paramName, communication.Id, communication.Register, communication.Length, modbusConverter, communication.IsLittleEndian, communication.IsLittleEndianWords);
                }
            }

            if (communication.ModbusWriteCommand != null)
            {
                switch (communication.ModbusWriteCommand)
                {
                    // The boolean after the converter is false for single-item commands and true
                    // only for the multiple-coil and multiple-register writes.
                    case ModbusWriteCommand.WriteSingleCoil:
                        return new ModbusCoilsCommunication(paramName, communication.Id, communication.Register, communication.Length, modbusConverter, false);
                    case ModbusWriteCommand.WriteSingleRegister:
                        return new ModbusHoldingRegistryCommunication(paramName, communication.Id, communication.Register, communication.Length, modbusConverter, false, communication.IsLittleEndian, communication.IsLittleEndianWords);
                    case ModbusWriteCommand.WriteMultipleCoils:
                        return new ModbusCoilsCommunication(paramName, communication.Id, communication.Register, communication.Length, modbusConverter, true);
                    case ModbusWriteCommand.WriteMultipleRegisters:
                        return new ModbusHoldingRegistryCommunication(paramName, communication.Id, communication.Register, communication.Length, modbusConverter, true, communication.IsLittleEndian, communication.IsLittleEndianWords);
                }
            }

            // Reached when a command value matches no case, so the caller gets null here as well
            // as when no command is set.
            return null;
        }

        #endregion
    }
}
