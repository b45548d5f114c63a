/*
 * Converts float values to and from the "STORED_DOT" device format through ConverterStoredDot, in
 * BCD or binary. Writing goes from float through decimal to double and wraps the result in a
 * FixedPoint built with Digit. Reading takes the decoded value as a double and narrows it to
 * float.
 */
using System;
using System.Runtime.Serialization;
using OwenioNet.DataConverter.Converter;
using OwenioNet.DataConverter.Types;

namespace CommonFileConfigurationCommunication.Communications.JalmenexConverters
{
    /// <summary>
    /// Преобразователь после интерпретации данных, вычитанных и массива байт, интерпретирует вычитанное значение в FixPoint
    /// </summary>
    [DataContract]
    public class StoredDotConverter : JalmenexIoConverterWrapper
    {
        /// <summary>
        /// Passed as the first FixedPoint constructor argument on every write.
        /// </summary>
        public const byte Digit = 4;

        [DataMember]
        private FormatStorageType _format;

        public FormatStorageType Format => _format;

        public StoredDotConverter(bool isBcd)
        {
            _format = isBcd ? FormatStorageType.Bcd : FormatStorageType.Bin;
            JalmenexType = "STORED_DOT";
            // No fixed byte length is set, because the converter takes only the format.
            DataLength = -1;
        }

        private ConverterStoredDot _converter;

        public override byte[] Convert(object value)
        {
            if (_converter == null)
            {
                _converter = new ConverterStoredDot(_format);
            }
            // Convert.ToDecimal(float) keeps at most 7 significant digits. So 0.1f becomes 0.1m
            // and then the double 0.1, instead of the float's exact binary value.
            var val = System.Convert.ToDecimal((float)value);
            var numToTransfer = new FixedPoint(Digit, decimal.ToDouble(val));
            return _converter.Convert(numToTransfer);
        }

        public override object ConvertBack(byte[] bytes, object oldValue)
        {
            if (_converter == null)
            {
                _converter = new ConverterStoredDot(_format);
            }
            // The double result is narrowed to float to match what Convert accepts.
            return System.Convert.ToSingle(_converter.ConvertBack(bytes).AsDouble());
        }
    }
}
