/*
 * Decodes IEEE floats of 2, 3, 4 or 8 bytes into decimal, falling back to float or double for NaN
 * and infinity, and encodes values back to the same length. Short fields hold only the high bytes
 * of a 32-bit float, so they lose mantissa precision.
 */
using System;
using System.Linq;

using System.Runtime.Serialization;

namespace Adjustment.ModbusConfigurations.Converters {
   [DataContract]
   public class FloatModbusConveter : BaseSimpleTypeConverter {
      [DataMember]
      private readonly int _dataLength;

      public FloatModbusConveter(int dataLength) {
         _dataLength = dataLength;
      }

      public override object Convert(byte[] rawValue) {
         switch (_dataLength) {
            case 2: {
               // The two raw bytes become the top half of a float, with zeros as the low mantissa;
               // on a little-endian host raw {0x80,0x3F} reads as 1.0.
               var convArr = new byte[] {0, 0, rawValue[0], rawValue[1]};
               return ToValue(BitConverter.ToSingle(convArr, 0));
            }
            case 3: {
               var convArr = new byte[] {0, rawValue[0], rawValue[1], rawValue[2]};
               return ToValue(BitConverter.ToSingle(convArr, 0));
            }
            case 4: {
               return ToValue(BitConverter.ToSingle(rawValue, 0));
            }
            case 8: {
               return ToValue(BitConverter.ToDouble(rawValue, 0));
            }
            default:
               throw new ArgumentOutOfRangeException("Float");
         }
      }

      // NaN and infinity are returned as float or double, since casting them to decimal throws
      // OverflowException.
      private static object ToValue(float single) => float.IsNaN(single) || float.IsInfinity(single) ? (object) single : (decimal) single;

      private static object ToValue(double dbl) => double.IsNaN(dbl) || double.IsInfinity(dbl) ? (object) dbl : (decimal) dbl;

      public override byte[] ConvertBack(object value) {
         if (_dataLength < 5) {
            // Skipping the low bytes keeps the ones Convert expects: 1.0 gives {0,0,0x80,0x3F},
            // and a 2-byte field keeps {0x80,0x3F}.
            return BitConverter.GetBytes(System.Convert.ToSingle(value)).Skip(4 - _dataLength).ToArray();
         }

         return BitConverter.GetBytes(System.Convert.ToDouble(value)).ToArray();
      }

      public override string ValueType => $"Float {_dataLength * 8}";

      public int GetDataLength() => _dataLength;
   }
}
