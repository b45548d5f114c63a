/*
 * Converts between raw HART byte arrays and the values shown for parameters. Reading goes through
 * Update: the simple converters ignore the old value and call Convert, while EnumHartConverter
 * needs the old EnumValue to find a matching choice. Signed and float values are read with
 * BitConverter in machine byte order, and unsigned ones with the first byte lowest. ValueType
 * gives the type name with its size in bits, or in bytes for strings.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using Configurer.CommonObjects.ValueTypes;
using Jalmenex.Common.Tools.Extensions;
using Jalmenex.Configuration;

namespace Jalmenex.Common.HartConfigurations.Converters
{
    [DataContract]
    public abstract class BaseSimpleTypeConverter : IHartValueConverter
    {
        public abstract object Convert(byte[] rawValue);

        public abstract byte[] ConvertBack(object value);

        /// <summary>
        /// The old value is ignored, so the result depends on rawValue alone.
        /// </summary>
        public object Update(byte[] rawValue, object oldValue)
        {
            return Convert(rawValue);
        }

        public abstract string ValueType { get; }
    }

    [DataContract]
    public class EnumHartConverter : IHartValueConverter
    {
        /// <summary>
        /// Reading must go through Update, which has the old EnumValue.
        /// </summary>
        public object Convert(byte[] rawValue)
        {
            throw new NotSupportedException();
        }

        public byte[] ConvertBack(object value)
        {
            var enumValue = (EnumValue) value;
            // Writes the selected element's Value as a single byte.
            return new[] { (byte)enumValue.SelectedValue.Value };
        }

        /// <summary>
        /// Decodes the raw bytes as an unsigned number and picks the possible value with that
        /// Value, e.g. raw [0x02] selects the element whose Value is 2. With no match, First throws
        /// and the catch builds a custom Enum named after the number, e.g. "7" for [0x07], keeping
        /// the old list of possible values.
        /// </summary>
        public object Update(byte[] rawValue, object oldValue)
        {
            try
            {
                var enumValue = (EnumValue) oldValue;
                var unsignedConverter = new UnsignedHartConverter(rawValue.Length);
                var newEnumValue = enumValue.ElementPossibleValues.First(en => en.Value == System.Convert.ToInt32(unsignedConverter.Convert(rawValue)));
                return new EnumValue(enumValue.ElementPossibleValues, newEnumValue, 0);
            }
            catch (Exception)
            {
                var enumValue = (EnumValue) oldValue;
                var newEnumValue = System.Convert.ToInt32(new UnsignedHartConverter(rawValue.Length).Convert(rawValue));
                var customEnumValue = new Configurer.CommonObjects.ValueTypes.Enum(newEnumValue.ToString(), newEnumValue);
                return new EnumValue(enumValue.ElementPossibleValues, customEnumValue, 0);
            }
        }

        public string ValueType
        {
            get { return "EnumValue"; }
        }
    }

    [DataContract]
    public class FloatHartConverter : BaseSimpleTypeConverter
    {
        [DataMember]
        private readonly int _dataLength;

        public FloatHartConverter(int dataLength)
        {
            _dataLength = dataLength;
        }

        /// <summary>
        /// For 2 and 3 bytes, the raw bytes fill the top of a four-byte buffer and the lower bytes
        /// stay zero. Lengths other than 2, 3, 4 or 8 throw.
        /// </summary>
        public override object Convert(byte[] rawValue)
        {
            switch (_dataLength)
            {
                case 2:
                    return BitConverter.ToSingle(new byte[] { 0, 0, rawValue[0], rawValue[1] }, 0);
                case 3:
                    return BitConverter.ToSingle(new byte[] { 0, rawValue[0], rawValue[1], rawValue[2] }, 0);
                case 4:
                    return BitConverter.ToSingle(rawValue, 0);
                case 8:
                    return BitConverter.ToDouble(rawValue, 0);
                default:
                    throw new ArgumentOutOfRangeException("_dataLength");
            }
        }

        public override byte[] ConvertBack(object value)
        {
            // For lengths under 5 the value must be a boxed float, otherwise a boxed double. Skip
            // drops the first bytes BitConverter gives, which mirrors Convert. With length 2,
            // [b0,b1,b2,b3] gives [b2,b3], and Convert puts them back at positions 2 and 3.
            if (_dataLength < 5)
            {
                return BitConverter.GetBytes(((float) value)).Skip(4 - _dataLength).ToArray();
            }
            return BitConverter.GetBytes(((double) value)).ToArray();
        }

        public override string ValueType
        {
            get { return String.Format("Float {0}", (_dataLength*8)); }
        }
    }

    [DataContract]
    public class SignedHartConverter : BaseSimpleTypeConverter
    {
        [DataMember]
        protected readonly int DataLength;

        public SignedHartConverter(int dataLength)
        {
            DataLength = dataLength;
        }

        protected long ConvertSigned(byte[] rawValue)
        {
            // The sign comes from the top bit of the last of the first DataLength bytes. When it
            // is set, bytes DataLength through 7 are filled with 255. On a little-endian machine
            // with length 2, [0xFE, 0xFF] gives -2 and [0xFE, 0x7F] gives 32766.
            var shouldExtend = (rawValue.Take(DataLength).Last() & 0x80) == 0x80;
            var temp = new byte[8];
            if (shouldExtend)
            {
                for (var i = 7; i >= DataLength; i--)
                {
                    temp[i] = 255;
                }
            }
            for (var i = 0; i < DataLength; i++)
            {
                temp[i] = rawValue[i];
            }
            return BitConverter.ToInt64(temp, 0);
        }

        public override object Convert(byte[] rawValue)
        {
            return ConvertSigned(rawValue);
        }

        protected byte[] ConvertBackSigned(long value)
        {
            return BitConverter.GetBytes(value).Take(DataLength).ToArray();
        }

        public override byte[] ConvertBack(object value)
        {
            // The value must be a boxed long; only the first DataLength of BitConverter's eight
            // bytes are kept.
            return ConvertBackSigned((long) value);
        }

        public override string ValueType
        {
            get { return String.Format("Signed {0}", (DataLength*8)); }
        }
    }

    [DataContract]
    public class StringHartConverter : BaseSimpleTypeConverter
    {
        [DataMember]
        private readonly int _dataLength;

        [DataMember]
        private readonly int _table;

        public StringHartConverter(int dataLength)
        {
            _dataLength = dataLength;
        }

        public override object Convert(byte[] rawValue)
        {
            var convertedValue = Encoding.GetEncoding(_table).GetString(rawValue.ToArray());
            // Characters listed in Config.InvalidCharachters are removed after decoding.
            return convertedValue.ReplaceAll(Config.InvalidCharachters, string.Empty);
        }

        public override byte[] ConvertBack(object value)
        {
            var rawArray = Encoding.GetEncoding(_table).GetBytes((string) value);

            // Shorter encodings are padded with zero bytes up to _dataLength, e.g. two encoded
            // bytes with length 4 gain two zeros. Longer encodings are returned at full length.
            if (rawArray.Length < _dataLength)
            {
                var additionalZeros = new byte[_dataLength - rawArray.Length];
                for (int i = 0; i < additionalZeros.Length; i++)
                {
                    additionalZeros[i] = 0;
                }

                rawArray = rawArray.Concat(additionalZeros).ToArray();
            }

            return rawArray;
        }

        public override string ValueType
        {
            get { return String.Format("String {0}", _dataLength); }
        }
    }

    [DataContract]
    public class UnsignedHartConverter : BaseSimpleTypeConverter
    {
        [DataMember]
        protected readonly int DataLength;

        public UnsignedHartConverter(int dataLength)
        {
            DataLength = dataLength;
        }

        protected ulong ConvertUnsigned(byte[] rawValue)
        {
            var currentOffset = 0;
            var result = 0UL;

            foreach (var b in rawValue)
            {
                // The first byte is the lowest, e.g. [0x34, 0x12] gives 0x1234. Every byte of
                // rawValue is used, not only DataLength of them.
                result |= ((UInt64)b << currentOffset);
                currentOffset += 8;
            }
            return result;
        }

        public override object Convert(byte[] rawValue)
        {
            return ConvertUnsigned(rawValue);
        }

        protected byte[] ConvertBackUnsigned(ulong value)
        {
            return BitConverter.GetBytes(value).Take(DataLength).ToArray();
        }

        public override byte[] ConvertBack(object value)
        {
            // The value must be a boxed ulong, and BitConverter's eight bytes are cut to
            // DataLength.
            return ConvertBackUnsigned((ulong) value);
        }

        public override string ValueType
        {
            get { return String.Format("Unsigned {0}", (DataLength*8)); }
        }
    }
}
