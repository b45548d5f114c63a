/*
 * Wraps another simple converter so that a reserved byte pattern in the field reads as a device
 * error code and is shown as text; all other data, and every write, go to the wrapped converter.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Adjustment.ModbusConfigurations.Converters {
   [DataContract]
   public class DecimalWithErrorCodeConveter<T> : IModbusValueConverter where T : BaseSimpleTypeConverter {
      [DataMember]
      private T _baseConvertor;

      [DataMember]
      protected readonly int _dataLength;

      [DataMember]
      readonly IDictionary<int, string> _strings;

      public DecimalWithErrorCodeConveter(int dataLength, IDictionary<int, string> strings) {
         _dataLength = dataLength;
         _strings = strings;
         // T needs a public constructor taking one int, or CreateInstance throws.
         _baseConvertor = (T) System.Activator.CreateInstance( typeof(T), dataLength);
      }

      protected virtual bool IsErrorCode(byte[] rawValue, out int code) {
         // The high four bits of the last field byte all set mark an error, and the whole byte is
         // the code, so codes run from 240 to 255; for example, 0xF3 gives 243.
         if ((rawValue[_dataLength - 1] & 0xF0) == 0xF0) {
            code = rawValue[_dataLength - 1];
            return true;
         }

         code = -1;
         return false;
      }

      public virtual object Convert(byte[] rawValue) {
         if (IsErrorCode(rawValue, out var code)) {
            // A null table or a code missing from it falls back to the CodeErr format string.
            if (_strings?.ContainsKey(code) == true) {
               return _strings[code];
            }

            return string.Format(Properties.Resources.CodeErr, code);
         }

         return _baseConvertor.Convert(rawValue);
      }

      public virtual object Update(byte[] rawValue, object oldValue) {
         return Convert(rawValue);
      }

      public virtual byte[] ConvertBack(object value) {
         return _baseConvertor.ConvertBack(value);
      }

      public string ValueType => _baseConvertor.ValueType;
   }
}
