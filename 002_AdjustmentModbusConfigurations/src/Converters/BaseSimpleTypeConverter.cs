/*
 * Base for converters that need no previous value: Update discards oldValue and returns
 * Convert(rawValue), while subclasses supply Convert, ConvertBack and ValueType.
 */
using System.Runtime.Serialization;

namespace Adjustment.ModbusConfigurations.Converters {
   [DataContract]
   public abstract class BaseSimpleTypeConverter : IModbusValueConverter {
      #region IModbusValueConverter Members
      public abstract object Convert(byte[] rawValue);
      public abstract byte[] ConvertBack(object value);
      public abstract string ValueType { get; }

      public object Update(byte[] rawValue, object oldValue) {
         return Convert(rawValue);
      }
      #endregion
   }
}
