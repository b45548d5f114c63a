/*
 * Reads and writes a fixed-point value as a signed integer of _dataLength bytes. The point
 * position is not on the wire and is kept from the previous FixPoint, so reading goes through
 * Update and Convert throws.
 */
using System;
using System.Runtime.Serialization;
using Adjustment.ModbusConfigurations.Converters;
using Configurer.CommonObjects.ValueTypes;

namespace Adjustment.ModbusConfigurations.Converters {
   [DataContract]
   public class FixPointConverter : IModbusValueConverter {
      [DataMember]
      private int _dataLength;

      public FixPointConverter(int dataLength) {
         _dataLength = dataLength;
      }

      public object Convert(byte[] rawValue) {
         throw new NotSupportedException();
      }

      public byte[] ConvertBack(object value) {
         var val = (FixPoint) value;
         return new SignedModbusConverter(_dataLength)
                   .ConvertBack(val.Value);
      }

      public object Update(byte[] rawValue, object oldValue) {
         var val = (FixPoint) oldValue;
         // Convert returns a boxed Int64, so the unboxing cast to long holds.
         return new FixPoint((long) new SignedModbusConverter(_dataLength).Convert(rawValue), val.PointPosition);
      }

      public string ValueType => $"FixPoint {_dataLength * 8}";

      public int GetDataLength() => _dataLength;
   }
}
