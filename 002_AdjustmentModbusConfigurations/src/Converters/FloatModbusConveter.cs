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

      /// <summary>
      /// Short lengths are widened to a single-precision float by filling the missing low-order
      /// bytes with zeros, e.g. 2 bytes keep only the upper half of the float.
      /// </summary>
      public override object Convert(byte[] rawValue) {
         switch (_dataLength) {
            case 2: {
               var convArr = new byte[] {0, 0, rawValue[0], rawValue[1]};
               var single = BitConverter.ToSingle(convArr, 0);
               if (float.IsNaN(single) || float.IsInfinity(single)) return single;
               return (decimal) single;
            }
            case 3: {
               var convArr = new byte[] {0, rawValue[0], rawValue[1], rawValue[2]};
               var single = BitConverter.ToSingle(convArr, 0);
               if (float.IsNaN(single) || float.IsInfinity(single)) return single;
               return (decimal) single;
            }
            case 4: {
               var single = BitConverter.ToSingle(rawValue, 0);
               if (float.IsNaN(single) || float.IsInfinity(single)) return single;
               return (decimal) single;
            }
            case 8: {
               var dbl = BitConverter.ToDouble(rawValue, 0);
               if (double.IsNaN(dbl) || double.IsInfinity(dbl)) return dbl;
               return (decimal) dbl;
            }
            default:
               throw new ArgumentOutOfRangeException("Float");
         }
      }

      public override byte[] ConvertBack(object value) {
         if (_dataLength < 5) {
            // Drops the low-order bytes, the inverse of the zero padding in Convert, so precision
            // is lost for lengths under 4.
            return BitConverter.GetBytes(System.Convert.ToSingle(value)).Skip(4 - _dataLength).ToArray();
         }

         return BitConverter.GetBytes(System.Convert.ToDouble(value)).ToArray();
      }

      public override string ValueType => $"Float {_dataLength * 8}";

      public int GetDataLength() => _dataLength;
   }
}
