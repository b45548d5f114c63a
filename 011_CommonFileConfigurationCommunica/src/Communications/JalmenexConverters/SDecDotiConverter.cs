/*
 * Converts between a client FixPoint and the signed "DEC_dot_SGND" device encoding through
 * ConverterDecDotS, in BCD or binary. Writing builds a library FixedPoint from the value and the
 * absolute point position. Reading unpacks the mantissa and exponent back into a FixPoint.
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
    public class SDecDotiConverter : JalmenexIoConverterWrapper
    {
        [DataMember]
        private FormatStorageType _format;

        public FormatStorageType Format => _format;

        public SDecDotiConverter(bool isBcd)
        {
            _format = isBcd ? FormatStorageType.Bcd : FormatStorageType.Bin;
            JalmenexType = "DEC_dot_SGND";
            // No fixed byte length is set, because ConverterDecDotS takes only the format.
            DataLength = -1;
        }

        /// <summary>
        /// Not serialized, and rebuilt lazily from the serialized format.
        /// </summary>
        private ConverterDecDotS _converter;

        public override byte[] Convert(object value)
        {
            if (_converter == null)
            {
                _converter = new ConverterDecDotS(_format);
            }
            var tmpConvertTo = (FixPoint)value;
            // For example, FixPoint(125, -1) is handed over as FixedPoint(125, 1).
            return _converter.Convert(new FixedPoint((ulong)tmpConvertTo.Value, (byte)Math.Abs(tmpConvertTo.PointPosition)));
        }

        public override object ConvertBack(byte[] bytes, object oldValue)
        {
            if (_converter == null)
            {
                _converter = new ConverterDecDotS(_format);
            }
            FixedPoint tmp = _converter.ConvertBack(bytes);
            // The mantissa passes through int before long, so its low 32 bits are read as signed,
            // e.g. 0xFFFFFFFF comes back as -1. The exponent is negated back into the point
            // position.
            return new FixPoint((long)(int)((UnsignedFixedPoint)tmp).Mantissa, -((UnsignedFixedPoint)tmp).Exponent);
        }
    }
}
