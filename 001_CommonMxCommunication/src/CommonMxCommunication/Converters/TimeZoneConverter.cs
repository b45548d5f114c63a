/*
 * Stores a time zone as a signed count of minutes from UTC, using only its base offset.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using CommonMxCommunication.Converters;


namespace CommonMxCommunication.Converters
{
    [DataContract]
    public class TimeZoneConverter : SignedModbusConverter
    {
        public TimeZoneConverter(int dataLength) : base(dataLength)
        {
        }

        public override object Convert(byte[] rawValue)
        {
            var minutes = ConvertSigned(rawValue);
            // Picks the first system zone with that base offset, or UTC if none matches. A zone
            // written back may therefore read as another zone sharing its offset.
            return TimeZoneInfo.GetSystemTimeZones().FirstOrDefault(tz => tz.BaseUtcOffset == TimeSpan.FromMinutes(minutes)) ?? TimeZoneInfo.Utc;
        }

        public override byte[] ConvertBack(object value)
        {
            // BaseUtcOffset ignores daylight saving, so the same minutes are written whatever the
            // date.
            var minutes = System.Convert.ToInt64(((TimeZoneInfo)value).BaseUtcOffset.TotalMinutes);
            return ConvertBackSigned(minutes);
        }
    }
}
