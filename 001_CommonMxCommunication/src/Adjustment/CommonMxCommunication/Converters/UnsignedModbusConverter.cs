/*
 * Converts between an unsigned integer and its little-endian byte form, which is DataLength bytes
 * wide.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using FenleLix.Localization.Properties;

namespace CommonMxCommunication.Converters
{
    [DataContract]
    public class UnsignedModbusConverter : BaseSimpleTypeConverter
    {
        [DataMember] public readonly int DataLength;

        public UnsignedModbusConverter(int dataLength)
        {
            DataLength = dataLength;
        }

        protected ulong ConvertUnsigned(byte[] rawValue)
        {
            var result = 0UL;
            var shift = 0;
            // The first byte becomes the lowest byte of the result, so {0x34, 0x12} reads as
            // 0x1234.
            foreach (var j in rawValue)
            {
                var q = (ulong) j;
                result |= q << shift;
                shift += 8;
            }
            return result;
        }

        public override object Convert(byte[] rawValue)
        {
            return ConvertUnsigned(rawValue);
        }

        protected byte[] ConvertBackUnsigned(ulong value)
        {
            // BitConverter uses the host byte order, which matches ConvertUnsigned on
            // little-endian hosts. The high bytes are then dropped: with DataLength 2, 0x12345
            // gives {0x45, 0x23}.
            return BitConverter.GetBytes(value).Take(DataLength).ToArray();
        }

        public override byte[] ConvertBack(object value)
        {
            // The unboxing cast needs a boxed ulong. A boxed int or other type throws
            // InvalidCastException.
            return ConvertBackUnsigned((ulong)value);
        }

        public override string ValueType
        {
            // The width is shown in bits, so a DataLength of 2 shows as 16.
            get { return string.Format("{0} {1}", Resources.ConfigurationProtocol_UnsignedValueType , DataLength*8); }
        }
    }
}
