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
               return (decimal) BitConverter.ToSingle(convArr, 0);
            }
            case 3: {
               var convArr = new byte[] {0, rawValue[0], rawValue[1], rawValue[2]};
               return (decimal) BitConverter.ToSingle(convArr, 0);
            }
            case 4: {
               return (decimal) BitConverter.ToSingle(rawValue, 0);
            }
            case 8: {
               return (decimal) BitConverter.ToDouble(rawValue, 0);
            }
            default:
               throw new ArgumentOutOfRangeException("Float");
         }
      }

      public override byte[] ConvertBack(object value) {
         if (_dataLength < 5) {
            // Drops the low-order bytes, the inverse of the zero padding in Convert, so precision
            // is lost for lengths under 4.
            return BitConverter.GetBytes((float) (decimal) value).Skip(4 - _dataLength).ToArray();
         }

         return BitConverter.GetBytes((double) (decimal) value).ToArray();
      }

      public override string ValueType => $"Float {_dataLength * 8}";

      public int GetDataLength() => _dataLength;
   }
}
