/*
 * Reads and writes IEEE floating-point values of 2, 3, 4 or 8 bytes and returns finite values as
 * decimal; any other length throws on read.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using FenleLix.Localization.Properties;
using CommonMxCommunication.DeviceStructs;

namespace CommonMxCommunication.Converters
{
    [DataContract]
    public partial class FloatModbusConveter : BaseSimpleTypeConverter
    {
        public FloatModbusConveter(int dataLength)
        {
            _dataLength = dataLength;
        }

        [DataMember]
        private readonly int _dataLength;

        public override object Convert(byte[] rawValue)
        {
            switch (_dataLength)
            {
                case 2:
                    // Short formats hold the high-order bytes of a single. On a little-endian
                    // machine the raw bytes fill the top of the four-byte buffer. So 1.5f
                    // (0x3FC00000) arrives as the two bytes {0xC0, 0x3F}, and the missing low
                    // bytes read as zero.
                    return ToValue(BitConverter.ToSingle(new byte[] {0, 0, rawValue[0], rawValue[1]}, 0));
                case 3:
                    return ToValue(BitConverter.ToSingle(new byte[] {0, rawValue[0], rawValue[1], rawValue[2]}, 0));
                case 4:
                    return ToValue(BitConverter.ToSingle(rawValue, 0));
                case 8:
                    return ToValue(BitConverter.ToDouble(rawValue, 0));
                default:
                    throw new ArgumentOutOfRangeException(ValueTypes.Float.ToString());
            }
        }

        // NaN and infinity are returned as float or double, since casting them to decimal throws
        // OverflowException; finite values beyond the decimal range still throw.
        private static object ToValue(float single) => float.IsNaN(single) || float.IsInfinity(single) ? (object) single : (decimal) single;

        private static object ToValue(double dbl) => double.IsNaN(dbl) || double.IsInfinity(dbl) ? (object) dbl : (decimal) dbl;

        public override byte[] ConvertBack(object value)
        {
            // Mirrors Convert: Skip drops the low-order bytes of the single, so lengths 2 and 3
            // lose mantissa precision on writes. Lengths from 5 up write all eight bytes of a
            // double.
            if (_dataLength < 5)
                return BitConverter.GetBytes(System.Convert.ToSingle(value)).Skip(4 - _dataLength).ToArray();
            return BitConverter.GetBytes(System.Convert.ToDouble(value)).ToArray();
        }

        public override string ValueType => string.Format("{0} {1}", Resources.ConfigurationProtocol_FloatValueType,
            _dataLength*8);
    }
}
