/*
 * Stores a duration as an unsigned little-endian count of whole seconds in DataLength bytes.
 */
using System;
using System.Runtime.Serialization;
using Adjustment.ModbusConfigurations.Converters;
using Configurer.CommonObjects.ValueTypes;

namespace Adjustment.ModbusConfigurations.Converters {
   [DataContract]
   public class TimeConverter : UnsignedModbusConverter {
      public TimeConverter(int dataLength) : base(dataLength) {
      }

      public override object Convert(byte[] rawValue) {
         var unsigned = ConvertUnsigned(rawValue);
         return TimeSpan.FromSeconds(unsigned);
      }

      public override byte[] ConvertBack(object value) {
         var date = (TimeSpan) value;
         // Fractional seconds are dropped, so 90.7 seconds is written as 90, and only the low
         // DataLength bytes are kept.
         var unsigned = (ulong) date.TotalSeconds;
         return ConvertBackUnsigned(unsigned);
      }

      public override string ValueType => $"Time {DataLength * 8}";
   }
}
