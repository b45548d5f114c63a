/*
 * Stores an IP address with its bytes reversed, so raw bytes {a,b,c,d} read as address d.c.b.a;
 * the length must be one that IPAddress accepts, such as 4 for IPv4.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Adjustment.ModbusConfigurations.Converters {
   [DataContract]
   public class IpAddressConverter : BaseSimpleTypeConverter {
      public override object Convert(byte[] rawValue) {
         return new System.Net.IPAddress(rawValue.Reverse().ToArray());
      }

      public override byte[] ConvertBack(object value) {
         return ((System.Net.IPAddress) value).GetAddressBytes().Reverse().ToArray();
      }

      public override string ValueType => "Unsigned 32";
   }
}
