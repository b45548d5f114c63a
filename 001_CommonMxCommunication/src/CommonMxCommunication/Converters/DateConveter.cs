/*
 * Converts a raw unsigned count of seconds after ProtocolDefaultValues.BaseProtocolDate into a
 * date, and back again, using the unsigned helpers of the base converter for the byte layout.
 */
#region

using System;
using System.Runtime.Serialization;
using CommonMxCommunication.Converters;
using FenleLix.Localization.Properties;
using CommonMxCommunication.Helpers;

#endregion

namespace CommonMxCommunication.Converters
{
	[DataContract]
	public class DateConveter : UnsignedModbusConverter
	{
		public DateConveter(int dataLength) : base(dataLength)
		{
		}

		public override object Convert(byte[] rawValue)
		{
            var ticks = ConvertUnsigned(rawValue);
			var dateTime = ProtocolDefaultValues.BaseProtocolDate.AddSeconds(ticks);
			// Drops the time of day, so a raw value of 90000 (one day and one hour) reads as the
			// base date plus one day at midnight.
			dateTime = dateTime.Date;
			return dateTime;
		}

		public override byte[] ConvertBack(object value)
		{
			DateTime t = (DateTime) value;
			// TotalSeconds is a double and the cast to ulong drops any fractional second before it
			// is written back.
			var total = (ulong) t.Subtract(ProtocolDefaultValues.BaseProtocolDate).TotalSeconds;
            return ConvertBackUnsigned(total);
        }

		/// <summary>
		/// The label ends with the value's width in bits, for example 32 for a four-byte value.
		/// </summary>
		public override string ValueType => $"{Resources.ConfigurationProtocol_DateValueType} {DataLength*8}";
	}
}
