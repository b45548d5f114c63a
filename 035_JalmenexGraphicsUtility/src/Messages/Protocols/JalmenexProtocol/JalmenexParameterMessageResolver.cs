/*
 * Builds the Jalmenex form of a configured parameter. The ID, name, type and a display default
 * come from the Parameter, while the channel, index, hash, data length and converter details come
 * from its Jalmenex communication settings. GetParamConverterData picks a converter-data subclass
 * and a JalmenexType by matching the converter's runtime type. The outer resolver calls
 * GetParameterMessage only after IsParameterSatisfied has returned true.
 */
namespace Jalmenex.GraphicsUtility.Messages.Protocols.JalmenexProtocol
{
    using System.Collections.Generic;
    using System.Linq;
    using AddParameterMesage.Models;
    using AddParameterMesage.Services;
    using CommonFileConfigurationCommunication.Communications;
    using CommonFileConfigurationCommunication.Communications.JalmenexConverters;
    using Configurer.CommonObjects;
    using Configurer.CommonObjects.ConfigurationClasses;
    using Configurer.CommonObjects.ValueTypes;
    using Converter;
    using OwenioNet.DataConverter.Types;
    using Enum = Configurer.CommonObjects.ValueTypes.Enum;

    public class JalmenexParameterMessageResolver : IParameterMessageResolver
    {
        public JalmenexParameterMessageResolver()
        {
        }

        /// <summary>
        /// Accepts only Jalmenex communication parameters, so the cast in GetParameterMessage
        /// assumes this check ran first.
        /// </summary>
        public bool IsParameterSatisfied(Parameter parameter)
        {
            return parameter.CommunicationParameters is JalmenexParameterCommunication;
        }

        public ParameterMessage GetParameterMessage(Parameter parameter)
        {
            // The as-cast yields a real object only because IsParameterSatisfied accepted this
            // parameter first.
            var paramComm = parameter.CommunicationParameters as JalmenexParameterCommunication;
            JalmenexIoConverterWrapper converter = paramComm.Converter;

            // For an enum the default is the text of the selected element; for other types it is
            // the value's ToString.
            object paramValue = this.GetParameterDefaultValue(parameter);

            // JalmenexConverterData must be assigned before JalmenexType, because the out variable
            // jalmenexType is set by that call and object initializer assignments run in order.
            return new JalmenexParameterMessage(parameter.Id, parameter.Name, parameter.FullName, parameter.ParameterType, paramValue)
            {
                ChanelIndex = paramComm?.ChannelIndex ?? default(int),
                Index = paramComm?.Index,
                Hash = paramComm?.Hash ?? string.Empty,
                JalmenexConverterData = GetParamConverterData(
                    paramComm,
                    parameter,
                    out JalmenexType jalmenexType),
                DataLength = converter.DataLength,
                JalmenexType = jalmenexType,
            };
        }

        /// <summary>
        /// Maps an enum selection to its element only when the selection is inside the list; any
        /// other selection keeps the raw value.
        /// </summary>
        private string GetParameterDefaultValue(Parameter parameter)
        {
            object paramValue = parameter.Value;

            if (parameter.ParameterType == ElementType.Enum)
            {
                var enumValue = parameter.Value as EnumValue;
                // With three possible values, a selection of 2 picks element 2, while a selection
                // of 3 fails this test and the raw value is kept.
                if (enumValue.SelectedValue.Value < enumValue.ElementPossibleValues.Count)
                {
                    paramValue = enumValue.ElementPossibleValues[enumValue.SelectedValue.Value];
                }
            }

            return paramValue.ToString();
        }

        /// <summary>
        /// Keys are the elements' Value widened to long and values are their Title; a non-enum
        /// value or a missing list gives an empty map, and duplicate Values make ToDictionary throw
        /// ArgumentException.
        /// </summary>
        private static Dictionary<long, string> GetPossibleEnumValues(Parameter parameter)
        {
            return (parameter.Value as EnumValue)?.ElementPossibleValues?.ToDictionary(
                       x => (long)x.Value,
                       x => x.Title) ??
                                  new Dictionary<long, string>();
        }

        /// <summary>
        /// Maps the converter type to converter data and a Jalmenex type. Unmatched converters keep
        /// plain data with ASCII. Case order matters wherever one converter type derives from
        /// another.
        /// </summary>
        private static JalmenexParameterConverterData GetParamConverterData(
            JalmenexParameterCommunication paramCommunication,
            Parameter parameter,
            out JalmenexType jalmenexType)
        {
            // Defaults used when no case matches: plain size-only data typed as ASCII.
            int dataLength = paramCommunication.Converter.DataLength;
            jalmenexType = JalmenexType.ASCII;
            var converterData =
                new JalmenexParameterConverterData(dataLength);

            // Pattern cases are tested top to bottom, and the first one whose type matches wins.
            switch (paramCommunication.Converter)
            {
                // The error-code variant also copies its Strings into a new dictionary, so later
                // changes to the converter do not reach this message.
                case FloatWithErrorCodeConverter floatWithErrorCodeConverter:
                {
                    converterData = new JalmenexFloatParameterConverterData(dataLength)
                    {
                        HasTimestamp = floatWithErrorCodeConverter.HasTimeStamp,
                        WithErrorCode = parameter.DesiredView ==
                                        ElementDesiredView.FloatWithErrorCode,
                        Strings = floatWithErrorCodeConverter.Strings.ToDictionary(x => x.Key, x => x.Value),
                    };
                    jalmenexType = JalmenexType.Float;
                    break;
                }

                case FloatConverter _:
                {
                    // Plain float converters leave Strings as the empty dictionary from the
                    // initializer.
                    converterData = new JalmenexFloatParameterConverterData(dataLength)
                    {
                        HasTimestamp = ((FloatConverter)paramCommunication.Converter).HasTimeStamp,
                        WithErrorCode = parameter.DesiredView ==
                                        ElementDesiredView.FloatWithErrorCode,
                    };
                    jalmenexType = JalmenexType.Float;
                    break;
                }

                case StoredDotConverter storedDotConverter:
                {
                    // The format comes from the converter and is carried along for the receiver to
                    // use.
                    converterData = new JalmenexFormattedParameterConverterData(storedDotConverter.Format, dataLength);
                    jalmenexType = JalmenexType.STORED_DOT;
                    break;
                }

                case DecDotiConverter decDotiConverter:
                {
                    converterData =
                        new JalmenexFormattedParameterConverterData(decDotiConverter.Format, dataLength)
                        {
                            FormatStorageType = decDotiConverter.Format,
                        };
                    jalmenexType = JalmenexType.DEC_dot;

                    break;
                }

                case SDecDotiConverter sdecDotiConverter:
                {
                    converterData =
                        new JalmenexFormattedParameterConverterData(sdecDotiConverter.Format, dataLength);
                    // Same data shape as DecDoti; only the Jalmenex type marks it as signed.
                    jalmenexType = JalmenexType.DEC_dot_SGND;

                    break;
                }

                case BoolConverter _:
                {
                    // The converter's BoolVals object is passed along as it is.
                    BoolValue boolVals = ((BoolConverter)paramCommunication.Converter).BoolVals;
                    converterData =
                        new JalmenexBoolParameterConverterData(dataLength)
                        {
                            BoolValue = boolVals,
                        };
                    jalmenexType = JalmenexType.Bool;
                    break;
                }

                case EnumConverter _:
                {
                    // Possible values are read from the parameter's EnumValue, not from the
                    // converter.
                    Dictionary<long, string> possibleValues = GetPossibleEnumValues(parameter);
                    converterData =
                        new JalmenexEnumParameterConverterData(dataLength, possibleValues);
                    jalmenexType = JalmenexType.Enum;
                    break;
                }

                case UbConverter _:
                {
                    // Unsigned and signed integers need only their size, so they use the base data
                    // class.
                    converterData = new JalmenexParameterConverterData(dataLength);

                    jalmenexType = JalmenexType.U;
                    break;
                }

                case IntConverter _:
                {
                    converterData = new JalmenexParameterConverterData(dataLength);

                    jalmenexType = JalmenexType.I;
                    break;
                }

                case ClkFrmConverter clkFrmConverter:
                {
                    FormatStorageType storageType = clkFrmConverter.Format;
                    byte clockTemplate = clkFrmConverter.ClockTemplate;
                    bool isHumanReadableDate = clkFrmConverter.IsHumanReadableDate;

                    // The converter's format, clock template and human-readable flag are all
                    // copied into the data.
                    converterData = new JalmenexDateTimeParameterConverterData(storageType, dataLength)
                    {
                        IsHumanReadableDate = isHumanReadableDate,
                        ClockTemplate = clockTemplate,
                    };

                    jalmenexType = JalmenexType.CLK_frm_DateTime;
                    break;
                }

                case TimeConverter timeConverter:
                {
                    FormatStorageType storageType = timeConverter.Format;
                    byte clockTemplate = timeConverter.ClockTemplate;
                    // FormatStorageType is passed to the constructor and set again in the
                    // initializer, both times to the same value.
                    converterData = new JalmenexTimeParameterConverterData(storageType, dataLength)
                    {
                        FormatStorageType = storageType,
                        ClockTemplate = clockTemplate,
                    };

                    jalmenexType = JalmenexType.CLK_frm_Time;

                    break;
                }

                case StringConverter _:
                {
                    // Gives the same result as the default, but with an explicit case.
                    converterData = new JalmenexParameterConverterData(dataLength);

                    jalmenexType = JalmenexType.ASCII;

                    break;
                }
            }

            return converterData;
        }
    }
}
