/*
 * Converts strings to and from ASCII device bytes through ConverterAscii, with the length given at
 * construction. The converter is created lazily on first use in either direction.
 */
using System;
using System.Runtime.Serialization;
using OwenioNet.DataConverter.Converter;
using OwenioNet.DataConverter.Types;

namespace CommonFileConfigurationCommunication.Communications.JalmenexConverters
{
    /// <summary>
    /// Преобразователь после интерпретации данных, вычитанных и массива байт, интерпретирует вычитанное значение в string
    /// </summary>
    [DataContract]
    public class StringConverter : JalmenexIoConverterWrapper
    {
        public StringConverter(int size)
        {
            JalmenexType = "ASCII";
            DataLength = size;
        }

        /// <summary>
        /// Not serialized, so it is null after deserialization until first use.
        /// </summary>
        private ConverterAscii _converter;

        public override byte[] Convert(object value)
        {
            if (_converter == null)
            {
                _converter = new ConverterAscii(DataLength);
            }

            // Throws InvalidCastException unless value is a string.
            return _converter.Convert((string)value);
        }

        public override object ConvertBack(byte[] bytes, object oldValue)
        {
            if (_converter == null)
            {
                _converter = new ConverterAscii(DataLength);
            }

            // The decoded text is returned as produced by the library converter.
            return _converter.ConvertBack(bytes);
        }
    }
}
