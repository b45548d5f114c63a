/*
 * Stores a calendar date as an unsigned little-endian count of seconds since the fixed epoch in
 * the code, and drops the time of day when reading.
 */
using System;
using System.Runtime.Serialization;

namespace Adjustment.ModbusConfigurations.Converters {
   [DataContract]
   public class DateConveter : UnsignedModbusConverter {
      public DateConveter(int dataLength) : base(dataLength) {
      }

      public override object Convert(byte[] rawValue) {
         var unsigned = ConvertUnsigned(rawValue);
         var dt = new DateTime(2000, 1, 1).AddSeconds(unsigned);
         dt = dt.Date;
         return dt;
      }

      public override byte[] ConvertBack(object value) {
         var date = (DateTime) value;
         // Fractional seconds are truncated and only the low DataLength bytes are kept, so a
         // 2-byte field holds at most 65535 seconds.
         var unsigned = (ulong) date.Subtract(new DateTime(2000, 1, 1)).TotalSeconds;
         return ConvertBackUnsigned(unsigned);
      }

      public override string ValueType => $"Date {DataLength * 8}";
   }
}
