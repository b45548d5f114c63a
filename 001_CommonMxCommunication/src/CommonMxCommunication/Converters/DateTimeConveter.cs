/*
 * Converts a raw unsigned count of seconds after ProtocolDefaultValues.BaseProtocolDate into a
 * full date and time, and back again, keeping the time of day that DateConveter drops.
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
    public class DateTimeConveter : UnsignedModbusConverter
	{
		public DateTimeConveter(int dataLength) : base(dataLength)
		{
		}

		public override object Convert(byte[] rawValue)
		{
			var ticks = ConvertUnsigned(rawValue);
		    return ProtocolDefaultValues.BaseProtocolDate.AddSeconds(ticks);
		}

		public override byte[] ConvertBack(object value)
		{
            DateTime t = (DateTime)value;
            // Any fractional second is lost in the ulong cast, so a value written and read again
            // can differ by less than a second.
            var total = (ulong)t.Subtract(ProtocolDefaultValues.BaseProtocolDate).TotalSeconds;
            return ConvertBackUnsigned(total);
        }

		public override string ValueType => $"{Resources.ConfigurationProtocol_DateTimeValueType} {DataLength*8}";
	}
}
