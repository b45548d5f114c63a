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

        /// <summary>
        /// Shorter formats are treated as the high bytes of a little-endian float, with the missing
        /// low mantissa bytes set to zero. For example, 2 bytes {a,b} become {0,0,a,b}.
        /// </summary>
        public override object Convert(byte[] rawValue)
        {
            switch (_dataLength)
            {
                case 2:
                    return (decimal) BitConverter.ToSingle(new byte[] {0, 0, rawValue[0], rawValue[1]}, 0);
                case 3:
                    return (decimal) BitConverter.ToSingle(new byte[] {0, rawValue[0], rawValue[1], rawValue[2]}, 0);
                case 4:
                    // Casting to decimal throws OverflowException for NaN, infinity, or values
                    // beyond the decimal range.
                    return (decimal) BitConverter.ToSingle(rawValue, 0);
                case 8:
                    return (decimal) BitConverter.ToDouble(rawValue, 0);
                default:
                    throw new ArgumentOutOfRangeException(ValueTypes.Float.ToString());
            }
        }

        public override byte[] ConvertBack(object value)
        {
            // For 2 and 3 bytes this drops the low bytes, which mirrors Convert; any precision
            // held in them is lost.
            if (_dataLength < 5)
                return BitConverter.GetBytes((float) (decimal) value).Skip(4 - _dataLength).ToArray();
            return BitConverter.GetBytes((double) (decimal) value).ToArray();
        }

        public override string ValueType => string.Format("{0} {1}", Resources.ConfigurationProtocol_FloatValueType,
            _dataLength*8);
    }
}
