using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using Jalmenex.Common.Tools.Extensions;

namespace Adjustment.ModbusConfigurations.Converters {
   [DataContract]
   public class StringConverter : BaseSimpleTypeConverter {
      [DataMember]
      private readonly int _dataLength;

      [DataMember]
      private readonly int _table;

      const string NullTerminatedChar = "\0";

      public StringConverter(int dataLength) {
         _dataLength = dataLength;
      }

      public override object Convert(byte[] rawValue) {
         // _table is never set by the constructor, so its serialized or default value selects the
         // code page.
         var compliantString = Encoding.GetEncoding(_table).GetString(rawValue.ToArray());

         // Removes the characters configured as invalid, such as padding, after decoding.
         return JoinedEnumerable.ReplaceAll(compliantString, Config.InvalidCharachters, string.Empty);
      }

      public override byte[] ConvertBack(object value) {
         byte[] bytes = Encoding.GetEncoding(_table).GetBytes((string) value);

         // Shorter strings are padded with zero bytes to the fixed length; longer ones are
         // returned at full length.
         if (bytes.Length < _dataLength) {
            var cleanByteArray = new byte[_dataLength - bytes.Length];
            for (int i = 0; i < cleanByteArray.Length; i++) {
               cleanByteArray[i] = 0;
            }

            bytes = bytes.Concat(cleanByteArray).ToArray();
         }

         return bytes;
      }

      public override string ValueType => $"String {_dataLength}";
   }
}
