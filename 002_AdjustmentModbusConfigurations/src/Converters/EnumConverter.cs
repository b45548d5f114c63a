/*
 * Converts between raw bytes and an EnumValue; reading needs the previous EnumValue, because only
 * it carries the list of allowed values.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Configurer.CommonObjects.ValueTypes;

namespace Adjustment.ModbusConfigurations.Converters {
   [DataContract]
   public class EnumConverter : IModbusValueConverter {
      public object Convert(byte[] rawValue) {
         throw new NotSupportedException();
      }

      public byte[] ConvertBack(object value) {
         // Uses host byte order, and the selected value is cut to 16 bits.
         var unsigned = BitConverter.GetBytes((ushort) ((EnumValue) value).SelectedValue.Value);
         return unsigned.ToArray();
      }

      public object Update(byte[] rawValue, object oldValue) {
         try {
            var val = (EnumValue) oldValue;
            // The unsigned decode uses the full length of rawValue, so bytes {2,0} look up the
            // allowed value 2.
            var unsignedConverter = new UnsignedModbusConverter(rawValue.Length);
            var eumVal = val.ElementPossibleValues
                            .First(en => en.Value == System.Convert.ToInt32(unsignedConverter.Convert(rawValue)));
            return new EnumValue(val.ElementPossibleValues, eumVal);
         } catch (Exception ex) {
            throw new ArgumentException(ex.Message, ex);
         }
      }

      public string ValueType => "EnumValue";

      /// <summary>
      /// ConvertBack always writes two bytes.
      /// </summary>
      public int GetDataLength() => 2;
   }
}
