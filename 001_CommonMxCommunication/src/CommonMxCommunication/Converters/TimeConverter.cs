/*
 * Treats an unsigned raw value as a count of seconds and returns it as a TimeSpan.
 */
using System;
using System.Runtime.Serialization;
using CommonMxCommunication.Converters;
using FenleLix.Localization.Properties;

namespace CommonMxCommunication.Converters
{
    [DataContract]
    public class TimeConverter : UnsignedModbusConverter
    {
        public TimeConverter(int dataLength) : base(dataLength)
        {
        }

        public override object Convert(byte[] rawValue)
        {
            return TimeSpan.FromSeconds(ConvertUnsigned(rawValue));
        }

        public override byte[] ConvertBack(object value)
        {
            var time = (TimeSpan) value;
            // The cast drops fractions, so 90.7 seconds is written as 90.
            var uTotalSeconds = (ulong) time.TotalSeconds;
            return ConvertBackUnsigned(uTotalSeconds);
        }

        /// <summary>
        /// Size in bits, e.g. 32 for four bytes.
        /// </summary>
        public override string ValueType => string.Format("{0} {1}", Resources.ConfigurationProtocol_TimeValueType,
            DataLength*8);
    }
}
