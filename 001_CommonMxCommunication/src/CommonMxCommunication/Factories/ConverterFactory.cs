/*
 * Chooses a value converter for a device node from its ElementType, sizing most converters by the
 * node property's ValueSize. Float nodes look at a modificator with header 9 to choose between a
 * plain float converter and one that wraps it with error-code strings. FixPoint and Enum
 * converters receive the node itself rather than only a size. Types without a case throw
 * ArgumentOutOfRangeException.
 */
using System;
using System.Linq;
using Configurer.CommonObjects.ConfigurationClasses;
using CommonMxCommunication.Converters;
using CommonMxCommunication.DeviceStructs;
using CommonMxCommunication.Interfaces;

namespace CommonMxCommunication.Factories
{
    /// <summary>
    /// Класс с методом для получения конверторов для разных типов данных COM
    /// </summary>
    public static class ConverterFactory
    {
        /// <summary>
        /// Достает конверт в соответствии с типом (ElementType)
        /// </summary>
        /// <param name="elementType">Тип параметра</param>
        /// <param name="node">Узел</param>
        /// <returns>Конвертер</returns>
        public static IModbusValueConverter GetConverter(ElementType elementType, Node node)
        {
            // ValueSize is cast to int once and passed to each size-dependent converter; the
            // Stream, Enum and IpAddress converters do not take it.
            int dataSize = (int)node.Property.ValueSize;

            switch (elementType)
            {
                case ElementType.Float:
                    {
                        // Only the first modificator with Header 9 is considered, and its Value
                        // decides the float variant.
                        var mod = node.Modificators.FirstOrDefault(m => m.Header == 9);
                        if (mod.Value == null)
                        {
                            return new FloatModbusConveter(dataSize);
                        }

                        var types = mod.Value;
                        // A Value whose first element is 3 selects the error-code wrapper around
                        // FloatModbusConveter, using the shared ErrorCodeStringCollection strings;
                        // any other first element falls through to the plain float converter.
                        if (types != null && types[0] == 3)
                        {
                            return new DecimalWithErrorCodeConveter<FloatModbusConveter>(dataSize, ErrorCodeStringCollection.Strings);
                        }

                        return new FloatModbusConveter(dataSize);
                    }

                case ElementType.FixPoint:
                    return new FixPointConverter(dataSize, node);

                case ElementType.Unsigned:
                    return new UnsignedModbusConverter(dataSize);

                case ElementType.Signed:
                    return new SignedModbusConverter(dataSize);

                case ElementType.Date:
                    return new DateConveter(dataSize);

                case ElementType.DateTime:
                    return new DateTimeConveter(dataSize);

                case ElementType.Time:
                    return new TimeConverter(dataSize);

                case ElementType.String:
                    return new StringConverter(dataSize);

                case ElementType.Stream:
                    return new StreamConveter();

                case ElementType.Enum:
                    // The enum converter gets the node and the shared container strings instead of
                    // a size.
                    return new EnumConverter(node, ContainerStringCollection.Strings);

                case ElementType.IpAddress:
                    return new IpAddressConverter();

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
