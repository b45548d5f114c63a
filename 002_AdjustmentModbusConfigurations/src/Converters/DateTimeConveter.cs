/*
 * Stores a date and time as an unsigned little-endian count of seconds since the fixed epoch in
 * the code; reading keeps the time of day.
 */
using System;
using System.Runtime.Serialization;

namespace Adjustment.ModbusConfigurations.Converters {
   [DataContract]
   public class DateTimeConveter : UnsignedModbusConverter {
      public DateTimeConveter(int dataLength) : base(dataLength) {
      }

      public override object Convert(byte[] rawValue) {
         var unsigned = ConvertUnsigned(rawValue);
         return new DateTime(2000, 1, 1).AddSeconds(unsigned);
      }

      public override byte[] ConvertBack(object value) {
         var date = (DateTime) value;
         // Fractional seconds are dropped, then the count is cut to its low DataLength bytes.
         var unsigned = (ulong) date.Subtract(new DateTime(2000, 1, 1)).TotalSeconds;
         return ConvertBackUnsigned(unsigned);
      }

      public override string ValueType => $"DateTime {DataLength * 8}";
   }
}
