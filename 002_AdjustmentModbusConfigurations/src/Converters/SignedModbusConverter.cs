/*
 * Decodes and encodes signed little-endian integers of DataLength bytes, from 1 to 8,
 * sign-extending short fields into a 64-bit value.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Adjustment.ModbusConfigurations.Converters {
   [DataContract]
   public class SignedModbusConverter : BaseSimpleTypeConverter {
      [DataMember]
      public readonly int DataLength;

      public SignedModbusConverter(int dataLength) {
         DataLength = dataLength;
      }

      protected Int64 ConvertSigned(byte[] rawValue) {
         // The top bit of the byte at DataLength - 1 is the sign, and rawValue must hold at least
         // DataLength bytes.
         var isSign = (rawValue.Take(DataLength).Last() & 0x80) == 0x80;
         var bytes = new byte[8];

         // start from MSBit set to 1
         if (isSign) {
            for (int i = 7; i >= DataLength; i--) {
               bytes[i] = 0xff;
            }
         }

         for (int i = 0; i < DataLength; i++) {
            bytes[i] = rawValue[i];
         }

         // With DataLength 2, raw {0xFE,0xFF} becomes {FE,FF,FF,FF,FF,FF,FF,FF} and reads as -2.
         return BitConverter.ToInt64(bytes, 0);
      }

      public override object Convert(byte[] rawValue) {
         return ConvertSigned(rawValue);
      }

      protected byte[] ConvertBackSigned(long value) {
         return BitConverter.GetBytes(value).Take(DataLength).ToArray();
      }

      public override byte[] ConvertBack(object value) {
         // The value must be a boxed long; other boxed integer types fail the unboxing cast.
         return ConvertBackSigned((long) value);
      }

      public override string ValueType => $"Signed {DataLength * 8}";
   }
}
