/*
 * Chooses a Modbus value converter from an ElementType and a data length. CustomParameterFactory
 * uses it when building Modbus parameter communications. Unlike ConverterFactory, it takes the
 * float error-code choice from the desired view and the error-code strings from the caller. It
 * returns null for Stream and has no FixPoint or Enum case, so those types throw.
 */
using System;
using System.Collections.Generic;
using Configurer.CommonObjects.ConfigurationClasses;
using CommonMxCommunication.Converters;
using CommonMxCommunication.DeviceStructs;
using CommonMxCommunication.Interfaces;

namespace CommonMxCommunication.Factories
{
    /// <summary>
    /// Класс с методом для получения конверторов для разных типов данных COM
    /// </summary>
    public static class ModbusConverterFactory
    {
        /// <summary>
        /// Достает конверт в соответствии с типом (ElementType)
        /// </summary>
        /// <param name="type">Тип параметра</param>
        /// <param name="dataLength">длина параметра</param>
        /// <param name="desired">Предпочтительный тип отображения параметра</param>
        /// <param name="errorCodeStrings">Коды ошибок (типизированные)</param>
        /// <returns>Конвертер</returns>
        public static IModbusValueConverter GetConverter(ElementType type, int dataLength, ElementDesiredView desired, Dictionary<int, string> errorCodeStrings)
        {
            switch (type)
            {
                case ElementType.Float:
                    // Only FloatWithErrorCode wraps the float converter with the caller's
                    // error-code strings; any other view gives the plain float converter.
                    if (desired == ElementDesiredView.FloatWithErrorCode)
                    {
                        return new DecimalWithErrorCodeConveter<FloatModbusConveter>(dataLength, errorCodeStrings);
                    }
                    return new FloatModbusConveter(dataLength);

                case ElementType.Unsigned:
                    return new UnsignedModbusConverter(dataLength);

                case ElementType.Signed:
                    return new SignedModbusConverter(dataLength);

                case ElementType.DateTime:
                    return new DateTimeConveter(dataLength);

                case ElementType.Date:
                    return new DateConveter(dataLength);

                case ElementType.Time:
                    return new TimeConverter(dataLength);

                case ElementType.String:
                    return new StringConverter(dataLength);

                case ElementType.Stream:
                    // Stream gets no converter, so callers receive null and must handle it.
                    return null;

                case ElementType.IpAddress:
                    return new IpAddressConverter();

                // FixPoint and Enum have no case here, so they land in this throw along with any
                // unknown value.
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }
    }
}
