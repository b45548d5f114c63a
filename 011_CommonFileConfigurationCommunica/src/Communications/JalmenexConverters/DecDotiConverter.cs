/*
 * Converts between a client FixPoint and the unsigned "DEC_dot" device encoding, stored as BCD or
 * binary. The choice depends on the constructor flag. Writing maps FixPoint to the library's
 * UnsignedFixedPoint, and reading maps it back. The point position is negated in each direction.
 */
using System;
using System.Runtime.Serialization;
using Configurer.CommonObjects.ValueTypes;
using OwenioNet.DataConverter.Converter;
using OwenioNet.DataConverter.Types;

namespace CommonFileConfigurationCommunication.Communications.JalmenexConverters
{
    /// <summary>
    /// Преобразователь после интерпретации данных, вычитанных и массива байт, интерпретирует вычитанное значение в FixPoint
    /// </summary>
    [DataContract]
    public class DecDotiConverter : JalmenexIoConverterWrapper
    {
        /// <summary>
        /// Serialized because it is the only input needed to rebuild the converter after
        /// deserialization.
        /// </summary>
        [DataMember]
        private FormatStorageType _format;

        public FormatStorageType Format => _format;

        public DecDotiConverter(bool isBcd)
        {
            _format = isBcd ? FormatStorageType.Bcd : FormatStorageType.Bin;
            _converter = new ConverterDecDotU(_format);
            JalmenexType = "DEC_dot";
            // No fixed byte length is given here, because ConverterDecDotU is built from the
            // format alone.
            DataLength = -1;
        }

        /// <summary>
        /// Not serialized, so after deserialization it starts null and is recreated lazily in
        /// Convert or ConvertBack.
        /// </summary>
        private ConverterDecDotU _converter;

        public override byte[] Convert(object value)
        {
            if (_converter == null)
            {
                _converter = new ConverterDecDotU(_format);
            }

            var tmpConvertTo = (FixPoint)value;
            // The point position becomes an absolute exponent, e.g. FixPoint(1234, -2) is written
            // as mantissa 1234 with exponent 2.
            return _converter.Convert(new UnsignedFixedPoint((ulong)tmpConvertTo.Value, (byte)Math.Abs(tmpConvertTo.PointPosition)));
        }

        public override object ConvertBack(byte[] bytes, object oldValue)
        {
            if (_converter == null)
            {
                _converter = new ConverterDecDotU(_format);
            }
            UnsignedFixedPoint tmp = _converter.ConvertBack(bytes);
            // The exponent is negated back, so mantissa 1234 with exponent 2 returns
            // FixPoint(1234, -2).
            return new FixPoint((long)tmp.Mantissa, -tmp.Exponent);
        }
    }
}
