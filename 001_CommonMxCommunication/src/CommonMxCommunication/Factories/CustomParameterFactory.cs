/*
 * Turns a configuration-tree parameter into a Configurer Parameter. The value-type string is
 * mapped to an ElementType and the desired-view string to an ElementDesiredView. A communication
 * object is then built, for Modbus with a converter from ModbusConverterFactory, and the default
 * value is converted to the runtime type matching the element type. Convert is the
 * IParameterConvertor entry point and hands off to CreateParameter, which calls these helpers in
 * that order. Unknown type names and unsupported types throw, while an unparseable desired-view
 * string is logged before its switch decides.
 */
using System;
using System.Linq;
using CommonMxCommunication.Converters;
using CalibrationUtilityTool.CommonObject;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.ValueTypes;
using Jalmenex.Common.Tools.Logging;
using Jalmenex.CommonConfiguration;
using Jalmenex.CommonConfiguration.Communications;
using Calibration.Configuration.DataTypes;
using Jalmenex.CommonConfiguration.TreeNodes;
using CommonMxCommunication.Communications;
using CommonMxCommunication.DeviceStructs;
using CommonMxCommunication.Interfaces;
using ConfigParameter = Jalmenex.CommonConfiguration.TreeNodes.Parameter;
using Parameter = Configurer.CommonObjects.ConfigurationClasses.Parameter;
using Enum = Configurer.CommonObjects.ValueTypes.Enum;

namespace CommonMxCommunication.Factories
{
    public partial class CustomParameterFactory : IParameterConvertor
    {
        /// <summary>
        /// Entry point of IParameterConvertor; all of the work happens in CreateParameter.
        /// </summary>
        public Parameter Convert(Jalmenex.CommonConfiguration.TreeNodes.Parameter parameter)
        {
            return CreateParameter(parameter);
        }
        
        private Parameter CreateParameter(ConfigParameter configParameter)
        {
            // Type and desired view are resolved first because both the communication and the
            // default-value conversion depend on them, so a bad type name throws here before
            // anything is built.
            ElementType type = GetType(configParameter.ValueType);
            var desired = GetDesiredView(configParameter.DesiredView);
            IParametersCommunication communication;

            // Only Modbus communications use the desired view, where it picks the float error-code
            // converter.
            if (configParameter.Communication is ModbusCommunication)
            {
                communication = CreateCommunication(
                    (ModbusCommunication)configParameter.Communication,
                    configParameter.Name, 
                    type,
                    desired
                    );
            }
            else
            {
                // Non-Modbus communications go through the overload that takes the whole
                // configuration parameter and the type.
                communication = CreateCommunication(configParameter, type);
            }
            
            var defaultValue = ConvertDefaultValue(configParameter.DefaultValue, type);
            
            return new Parameter(
                configParameter.Name,
                type,
                communication,
                defaultValue
            );
        }

        private static ElementType GetType(string valueType)
        {
            // Parsing ignores case, so "integer" and "Integer" both match; a name outside
            // ConfigValueType throws ArgumentException carrying the raw string.
            if(!System.Enum.TryParse(valueType, true, out ConfigValueType type))
            {
                throw new ArgumentException(valueType);
            }
            
            // Integer maps to Signed and Uinteger to Unsigned; any parsed value without a case
            // below throws ArgumentOutOfRangeException.
            switch (type)
            {
                case ConfigValueType.Integer:
                    return ElementType.Signed;

                case ConfigValueType.Uinteger:
                    return ElementType.Unsigned;

                case ConfigValueType.Float:
                    return ElementType.Float;

                case ConfigValueType.String:
                    return ElementType.String;

                case ConfigValueType.Date:
                    return ElementType.Date;

                case ConfigValueType.DateTime:
                    return ElementType.DateTime;

                case ConfigValueType.TimeSpan:
                    return ElementType.Time;

                case ConfigValueType.FixPoint:
                    return ElementType.FixPoint;

                case ConfigValueType.Enumeration:
                    return ElementType.Enum;

                default:
                    throw new ArgumentOutOfRangeException(valueType);
            }
        }

        private static ElementDesiredView GetDesiredView(string valueType)
        {
            // A null or empty view is treated as None, so such parameters get the plain float
            // converter.
            if (string.IsNullOrEmpty(valueType))
                valueType = DesiredView.None.ToString();

            // A failed parse only logs a warning; type then holds DesiredView's default value, and
            // the switch below decides whether it maps or throws.
            if (!System.Enum.TryParse(valueType, true, out DesiredView type))
            {
                JalmenexLogging.LogWarnMessage(typeof(CustomParameterFactory), nameof(GetDesiredView), valueType, "Parameter valueType mismatch", "");
            }


            switch (type)
            {
                case DesiredView.None:
                    return ElementDesiredView.None;

                // Extended is the only view that turns on the float error-code variant.
                case DesiredView.Extended:
                    return ElementDesiredView.FloatWithErrorCode;

                default:
                    throw new ArgumentOutOfRangeException(valueType);
            }
        }
        
        private static object ConvertDefaultValue(object configurationValue, ElementType type)
        {
            switch (type)
            {
                case ElementType.Signed:
                    // Signed and Unsigned defaults are widened through Convert, so an int 5
                    // becomes 5L; non-convertible or out-of-range values, such as -1 for UInt64,
                    // make Convert throw.
                    return System.Convert.ToInt64(configurationValue);

                case ElementType.FixPoint:
                    // The configuration FixPoint is rebuilt as the Configurer FixPoint, with its
                    // Value cast to long and its PointPosition kept.
                    var fixpoint = (Jalmenex.CommonConfiguration.DataTypes.FixPoint)configurationValue;
                    
                    return new Configurer.CommonObjects.ValueTypes.FixPoint((long)fixpoint.Value, fixpoint.PointPosition);

                case ElementType.Unsigned:
                    return System.Convert.ToUInt64(configurationValue);
                    
                case ElementType.Float:
                    return System.Convert.ToDecimal(configurationValue);

                case ElementType.Enum:
                    var cfgEnumeration = (Jalmenex.CommonConfiguration.DataTypes.Enumeration) configurationValue;
                    // Each configuration entry becomes an Enum(Name, Id). The option list is
                    // sorted by Value, while the selected default is the first entry in
                    // configuration order, not the smallest Value. An empty Values list makes
                    // First throw InvalidOperationException.
                    var trueEnum = cfgEnumeration.Values.Select(e => new Enum(e.Name, e.Id)).ToList();
                    return new Configurer.CommonObjects.ValueTypes.EnumValue(
                        trueEnum.OrderBy(en => en.Value).ToList(),
                        trueEnum.First()
                    );

                case ElementType.String:
                    // Null, empty or whitespace-only strings become string.Empty, so the default
                    // is never null; the cast needs the value to be a string or null.
                    if(!string.IsNullOrWhiteSpace((string)configurationValue))
                        return configurationValue;
                    return string.Empty;
                    
                // DateTime, Date, Time and Stream defaults pass through unchanged.
                case ElementType.DateTime:
                    return configurationValue;

                case ElementType.Date:
                    return configurationValue;

                case ElementType.Time:
                    return configurationValue;

                case ElementType.Stream:
                    return configurationValue;

                // IpAddress has no case here and throws.
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
            
        }
        
        private static IParametersCommunication CreateCommunication(ModbusCommunication communication, string paramName, ElementType type, ElementDesiredView desired)
        {
            // With neither a read nor a write command the parameter gets no communication, and
            // null is returned.
            if (!communication.ModbusReadCommand.HasValue)
            {
                if (!communication.ModbusWriteCommand.HasValue)
                {
                    return null;
                }
            }
            // Length is doubled for both the converter and the communication, so Length 3 gives 6;
            // the ElementType is also cast numerically to ValueTypes for the communication.
            IModbusValueConverter converter = ModbusConverterFactory.GetConverter(type, (int) communication.Length * 2, desired, ErrorCodeStringCollection.Strings);

            return new ParameterCommunication(0, communication.Id, communication.Registry, (int) (communication.Length * 2), (ValueTypes) type, converter);


        }
    }
}
