/*
 * Shows raw bytes as hyphen-separated hex text, so {0x0A,0xFF} becomes "0A-FF"; the value cannot
 * be written back.
 */
using System;
using System.Runtime.Serialization;

namespace Adjustment.ModbusConfigurations.Converters {
   [DataContract]
   public class StreamConveter : BaseSimpleTypeConverter {
      public override object Convert(byte[] rawValue) {
         return BitConverter.ToString(rawValue);
      }

      public override byte[] ConvertBack(object value) {
         throw new NotSupportedException();
      }

      public override string ValueType => string.Empty;
   }
}
