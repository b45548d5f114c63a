/*
 * Works like a float converter, but on read it first checks whether the device answered with a
 * single error byte. If it did, ConvertBack returns a string instead of a float. The string is the
 * text from the supplied dictionary for that code, or else a generic formatted message. Writing
 * never looks at the dictionary. Callers of ConvertBack must therefore accept either a float or a
 * string.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using OwenioNet.DataConverter.Converter;

namespace CommonFileConfigurationCommunication.Communications.JalmenexConverters
{
    /// <summary>
    /// Преобразователь после интерпретации данных, вычитанных и массива байт, интерпретирует вычитанное значение в float,
    /// помимо этого может вернуть строку из словаря <see cref="Strings"/> при соотвествии одному из ключ <see cref="IsErrorCode"/>
    /// </summary>
    [DataContract]
    public class FloatWithErrorCodeConverter : JalmenexIoConverterWrapper
    {
        /// <summary>
        /// Converters are not serialized and are created lazily on first use, as in the other
        /// converters.
        /// </summary>
        private ConverterFloatTimestamp _converterFt;
        private ConverterFloat _converterF;
        /// <summary>
        /// Maps error codes to display text. It may be null, and then every error code falls back
        /// to the generic message.
        /// </summary>
        [DataMember]
        private readonly IDictionary<int, string> _strings;

        [DataMember]
        private bool _hasTimeStamp;

        public bool HasTimeStamp => _hasTimeStamp;

        public IDictionary<int, string> Strings => _strings;

        public FloatWithErrorCodeConverter(int size, IDictionary<int,string> strings, bool timestamp)
        {
            DataLength = size;
            JalmenexType = "Float";
            _strings = strings;
            _hasTimeStamp = timestamp;
        }

        /// <summary>
        /// A reply counts as an error code only when it is exactly one byte whose high nibble is
        /// all ones, i.e. 0xF0 to 0xFF. For example, {0xF3} gives code 243, while {0x3F} or any
        /// longer array is treated as data. The method is virtual so a subclass can change the
        /// rule.
        /// </summary>
        protected virtual bool IsErrorCode(byte[] rawValue, out int code)
        {
            if (rawValue.Length == (int)1 && (rawValue[0] & 0xf0) == 0xf0)
            {
                code = rawValue[0];
                return true;
            }

            // -1 means no code. Callers read it only when true is returned.
            code = -1;
            return false;
        }

        public override byte[] Convert(object value)
        {
            if (_hasTimeStamp)
            {
                if (_converterFt == null)
                {
                    _converterFt = new ConverterFloatTimestamp(DataLength);
                }

                return _converterFt.Convert((float)value);
            }

            if (_converterF == null)
            {
                _converterF = new ConverterFloat(DataLength);
            }

            return _converterF.Convert((float)value);
        }

        public override object ConvertBack(byte[] bytes, object oldValue)
        {
            // The check runs before any float decoding, so a one-byte error reply never reaches
            // the float converters.
            if (IsErrorCode(bytes, out var code))
            {
                // The null-conditional with ?? false lets a null dictionary fall through to the
                // generic message without throwing.
                if (_strings?.ContainsKey(code) ?? false)
                {
                    return _strings[code];
                }

                // The code is passed as the single format argument of the Err resource string.
                return string.Format(Adjustment.CommonMxCommunication.Properties.ErrorCodeResources.Err,
                    code);
            }

            if (_hasTimeStamp)
            {
                if (_converterFt == null)
                {
                    _converterFt = new ConverterFloatTimestamp(DataLength);
                }

                // Only the Value of the timestamped result is returned, as a float.
                return (float)_converterFt.ConvertBack(bytes).Value;
            }

            if (_converterF == null)
            {
                _converterF = new ConverterFloat(DataLength);
            }

            return (float)_converterF.ConvertBack(bytes);
        }
    }
}
