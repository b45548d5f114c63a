/*
 * Reads and writes little-endian signed integers of DataLength bytes, sign-extended to 64 bits.
 * Derived converters reuse ConvertSigned and ConvertBackSigned.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using FenleLix.Localization.Properties;

namespace CommonMxCommunication.Converters
{
    [DataContract]
    public class SignedModbusConverter : BaseSimpleTypeConverter
    {
        [DataMember]
        public readonly int DataLength;

        public SignedModbusConverter(int dataLength)
        {
            DataLength = dataLength;
        }
        
        protected long ConvertSigned(byte[] rawValue)
        {
            // The sign comes from the top bit of the last used byte. When it is set, the bytes
            // above DataLength are filled with 0xFF, so two bytes {0xFE, 0xFF} become -2 rather
            // than 65534. BitConverter follows machine byte order, so this assumes little-endian.
            var signFlag = (rawValue.Take(DataLength).Last() & 0x80) == 0x80;
            var numerals = new byte[8];
            
            if (signFlag)
            {
                for (var i = 7; i >= DataLength; i--)
                {
                    numerals[i] = 0xFF;
                }
            }
            
            for (var i = 0; i < DataLength; i++)
            {
                numerals[i] = rawValue[i];
            }
            
            return BitConverter.ToInt64(numerals, 0);
        }

        public override object Convert(byte[] rawValue)
        {
            return ConvertSigned(rawValue);
        }

        protected byte[] ConvertBackSigned(long value)
        {
            // Keeps only the low DataLength bytes, so values outside that range wrap: 40000 in two
            // bytes reads back as -25536.
            return BitConverter.GetBytes(value).Take(DataLength).ToArray();
        }

        public override byte[] ConvertBack(object value)
        {
            // The unboxing cast needs a boxed long; a boxed int throws InvalidCastException.
            return ConvertBackSigned((long)value);
        }

        public override string ValueType => string.Format("{0} {1}", Resources.ConfigurationProtocol_SignedValueType,
            DataLength*8);
    }
}
