/*
 * Decodes and encodes unsigned little-endian integers; reading combines every byte it is given,
 * while writing keeps only the low DataLength bytes.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Adjustment.ModbusConfigurations.Converters {
   [DataContract]
   public class UnsignedModbusConverter : BaseSimpleTypeConverter {
      [DataMember]
      public readonly int DataLength;

      public UnsignedModbusConverter(int dataLength) {
         DataLength = dataLength;
      }

      protected UInt64 ConvertUnsigned(byte[] rawValue) {
         int pos = 0;
         UInt64 dest = 0;
         foreach (var item in rawValue) {
            UInt64 shiftVal = item;
            // Each byte lands eight bits higher than the one before, so {0x34,0x12} gives 0x1234,
            // which is 4660.
            dest = dest | shiftVal << pos;
            pos += 8;
         }

         return dest;
      }

      public override object Convert(byte[] rawValue) {
         return ConvertUnsigned(rawValue);
      }

      protected byte[] ConvertBackUnsigned(ulong value) {
         return BitConverter.GetBytes(value).Take(DataLength).ToArray();
      }

      public override byte[] ConvertBack(object value) {
         // The value must be a boxed ulong; other boxed types fail the unboxing cast.
         return ConvertBackUnsigned((ulong) value);
      }

      public override string ValueType => $"Unsigned {DataLength * 8}";
   }
}
