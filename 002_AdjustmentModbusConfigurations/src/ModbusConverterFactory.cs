/*
 * Picks the value converter for a configured element type and byte length.
 */
using System;
using System.Collections.Generic;
using Configurer.CommonObjects.ConfigurationClasses;

namespace Adjustment.ModbusConfigurations {
   public static class ModbusConverterFactory {
      public static Converters.IModbusValueConverter GetConverter(ElementType type, int dataLength, ElementDesiredView desired, Dictionary<int, string> errorCodeStrings) {
         switch (type) {
            case ElementType.Float:
               // Only this branch uses the desired view and the error-code table; a float field
               // then shows its listed error codes as text.
               if (desired == ElementDesiredView.FloatWithErrorCode) {
                  return new Converters.DecimalWithErrorCodeConveter<Converters.FloatModbusConveter>(dataLength, errorCodeStrings);
               }
               return new Converters.FloatModbusConveter(dataLength);
            case ElementType.FixPoint:
               return new Converters.FixPointConverter(dataLength);
            case ElementType.Unsigned:
               return new Converters.UnsignedModbusConverter(dataLength);
            case ElementType.Signed:
               return new Converters.SignedModbusConverter(dataLength);
            // The enum and IP address converters ignore dataLength: one writes two bytes and the
            // other uses the address's own byte count.
            case ElementType.Enum:
               return new Converters.EnumConverter();
            case ElementType.DateTime:
               return new Converters.DateTimeConveter(dataLength);
            case ElementType.Date:
               return new Converters.DateConveter(dataLength);
            case ElementType.Time:
               return new Converters.TimeConverter(dataLength);
            case ElementType.String:
               return new Converters.StringConverter(dataLength);
            case ElementType.OpcTime:
               // OpcTime yields no converter, so callers must handle null.
               return null;
            case ElementType.IpAddress:
               return new Converters.IpAddressConverter();
            default:
               // Any other element type, including values outside the enum, throws
               // ArgumentOutOfRangeException naming the type.
               throw new ArgumentOutOfRangeException(nameof(type), type, null);
         }
      }
   }
}
