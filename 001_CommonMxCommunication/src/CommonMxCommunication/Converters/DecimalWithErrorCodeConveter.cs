/*
 * Wraps a simple type converter so that raw values flagged as error codes read as text instead of
 * numbers. The base converter of type T is built by reflection with the data length. Every
 * non-error read, every write and the value type go through it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using CommonMxCommunication.Interfaces;
using CommonMxCommunication.DeviceStructs;
using Adjustment.CommonMxCommunication.Properties;

namespace CommonMxCommunication.Converters
{
    [DataContract]
    public partial class DecimalWithErrorCodeConveter<T>: IModbusValueConverter
    where T : BaseSimpleTypeConverter
    {

        [DataMember]
        private readonly T _baseConvertor;

        [DataMember]
        protected readonly int _dataLength;

        [DataMember]
        private readonly IDictionary<int, string> _strings;

        public DecimalWithErrorCodeConveter(int dataLength, IDictionary<int, string> strings)
        {
            _dataLength = dataLength;
            _strings = strings;
            // T needs a public constructor taking one int; otherwise Activator.CreateInstance
            // throws here during construction.
            _baseConvertor = (T)Activator.CreateInstance(typeof(T), dataLength);
        }

        /// <summary>
        /// Only the last byte is tested. When its upper four bits are all set, the code is that
        /// whole byte: a two-byte value {0x00, 0xF3} gives code 243. Codes therefore range from 240
        /// to 255.
        /// </summary>
        protected virtual bool IsErrorCode(byte[] rawValue, out int code)
        {
            if ((rawValue[_dataLength - 1] & 0xF0) == 0xF0)
            {
                code = rawValue[_dataLength - 1];
                return true;
            }
            code = -1;
            return false;
        }

        public virtual object Convert(byte[] rawValue)
        {
            int code;
            if (IsErrorCode(rawValue, out code))
            {
                // A code without an entry in _strings, or a null table, falls back to the
                // formatted generic error text.
                if (_strings?.ContainsKey(code) ?? false)
                {
                    return _strings[code];
                }
                return string.Format(ErrorCodeResources.Err, code);
            }

            return _baseConvertor.Convert(rawValue);
        }

        public virtual byte[] ConvertBack(object value)
        {
            return _baseConvertor.ConvertBack(value);
        }

        /// <summary>
        /// oldValue is ignored; the result is recomputed from the raw bytes alone.
        /// </summary>
        public virtual object Update(byte[] rawValue, object oldValue)
        {
            return Convert(rawValue);
        }

        public string ValueType => _baseConvertor.ValueType;
    }
}
