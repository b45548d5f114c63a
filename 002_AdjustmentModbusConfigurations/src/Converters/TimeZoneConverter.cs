/*
 * Stores a time zone as its signed base UTC offset in minutes, using the signed byte layout of its
 * base class.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Adjustment.ModbusConfigurations.Converters {
   [DataContract]
   public class TimeZoneConverter : SignedModbusConverter {
      public TimeZoneConverter(int dataLength) : base(dataLength) {
      }

      public override object Convert(byte[] rawValue) {
         var minutes = ConvertSigned(rawValue);
         // Several zones can share an offset, so reading picks the first match in the system list;
         // 60 picks the first zone one hour ahead, and an unmatched offset gives UTC.
         var tzi = TimeZoneInfo.GetSystemTimeZones()
                              .FirstOrDefault(tz => tz.BaseUtcOffset == TimeSpan.FromMinutes(minutes));
         return tzi ?? TimeZoneInfo.Utc;
      }

      public override byte[] ConvertBack(object value) {
         var minutes = System.Convert.ToInt64(((TimeZoneInfo) value).BaseUtcOffset.TotalMinutes);
         return ConvertBackSigned(minutes);
      }
   }
}
