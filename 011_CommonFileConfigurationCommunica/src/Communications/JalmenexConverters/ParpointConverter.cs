/*
 * Passes Parpoint values to the library's ConverterParpoint in both directions, with the byte
 * length fixed at construction. Nothing is converted beyond the casts.
 */
using System;
using System.Runtime.Serialization;
using OwenioNet.DataConverter.Converter;
using OwenioNet.DataConverter.Types;

namespace CommonFileConfigurationCommunication.Communications.JalmenexConverters
{
    /// <summary>
    /// Преобразователь после интерпретации данных, вычитанных и массива байт, интерпретирует вычитанное значение в Parpoint
    /// </summary>
    [DataContract]
    public class ParpointConverter : JalmenexIoConverterWrapper
    {
        /// <summary>
        /// JalmenexType is left null here.
        /// </summary>
        public ParpointConverter(int size)
        {
            // DataLength is the only state, and the converter is rebuilt from it.
            DataLength = size;
        }

        /// <summary>
        /// Not serialized, so it is created on first use.
        /// </summary>
        private ConverterParpoint _converter;

        public override byte[] Convert(object value)
        {
            if (_converter == null)
            {
                _converter = new ConverterParpoint(DataLength);
            }
            // Throws InvalidCastException unless value is a Parpoint.
            return _converter.Convert((Parpoint)value);
        }

        public override object ConvertBack(byte[] bytes, object oldValue)
        {
            if (_converter == null)
            {
                _converter = new ConverterParpoint(DataLength);
            }
            // The library result is returned as is.
            return _converter.ConvertBack(bytes);
        }
    }
}
