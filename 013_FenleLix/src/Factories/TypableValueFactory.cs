/*
 * Turns a parameter's or an attribute's value into the tree's editable value. A parameter shown in
 * Bin view with a value becomes a bit mask over its attributes; every other value goes through
 * Create, which picks a wrapper by the value's runtime type. Numeric wrappers keep the exact type,
 * so an edit returns an int for an int and a ushort for a ushort.
 */
using System;
using System.Net;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.ValueTypes;
using FenleLix.ViewModels.TreeViewModelDataTypes;
using PluginsCommonAccessLibrary;
using PluginsCommonAccessLibrary.BaseValueTypes;
using Attribute = Configurer.CommonObjects.ConfigurationClasses.Attribute;

namespace FenleLix.Factories
{
    /// <summary>
    /// Builds the tree's typed value of a parameter or attribute from the value's own type, so
    /// that an edit hands the same type back to the model; a bit mask is shown as one when the
    /// parameter asks for it.
    /// </summary>
    public class TypableValueFactory : ITypableValueFactory
    {
        public ITypableValue CreateITypableValue(Parameter parameter)
        {
            // A Bin parameter with no value falls through to Create and shows as an empty string.
            if (parameter.DesiredView == ElementDesiredView.Bin && parameter.Value != null)
            {
                // The value is widened to an unsigned 64-bit number for the mask: a byte value 5
                // becomes 5UL, with the attributes and the name passed along.
                return new BitMaskViewModel(Convert.ToUInt64(parameter.Value), parameter.Attributes, parameter.Name);
            }
            return Create(parameter.Value);
        }

        public ITypableValue CreateITypableValue(Attribute attribute)
        {
            // Attributes never get the bit mask view; only the value's type decides.
            return Create(attribute.Value);
        }

        private static ITypableValue Create(object value)
        {
            // A boxed value matches only its own type, so an int never matches the long case; the
            // order of cases therefore matters only for null first and default last.
            switch (value)
            {
                case null:
                    // Null shows as an empty text, not as a missing value.
                    return new StringValue(string.Empty);
                case EnumValue enumValue:
                    return new EnumerationViewModel(enumValue);
                case FixPoint fixPoint:
                    return new FixpointViewModel(fixPoint);
                case IPAddress ipAddress:
                    return new IpValue(ipAddress);
                case float single:
                    return new NumericValue<float>(single);
                case double number:
                    return new NumericValue<double>(number);
                case decimal number:
                    return new NumericValue<decimal>(number);
                case long number:
                    return new NumericValue<long>(number);
                case ulong number:
                    return new NumericValue<ulong>(number);
                case int number:
                    return new NumericValue<int>(number);
                case uint number:
                    return new NumericValue<uint>(number);
                case short number:
                    return new NumericValue<short>(number);
                case ushort number:
                    return new NumericValue<ushort>(number);
                case byte number:
                    return new NumericValue<byte>(number);
                case bool flag:
                    // A bool goes into the same generic numeric wrapper as the numbers.
                    return new NumericValue<bool>(flag);
                case DateTime dateTime:
                    return new NumericValue<DateTime>(dateTime);
                case TimeSpan timeSpan:
                    return new NumericValue<TimeSpan>(timeSpan);
                default:
                    // Strings and every type not listed, such as sbyte or char, become text: sbyte
                    // -3 gives "-3", so an edit hands back a string.
                    return new StringValue(value.ToString());
            }
        }
    }
}
