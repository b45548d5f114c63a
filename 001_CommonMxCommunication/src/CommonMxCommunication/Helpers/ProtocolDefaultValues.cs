using System;
using CommonMxCommunication.DeviceStructs;
using CommonMxCommunication.Interfaces;

namespace CommonMxCommunication.Helpers
{
    /// <summary>
    /// Values a parameter takes when its node carries no default value.
    /// </summary>
    public static class ProtocolDefaultValues
    {
        /// <summary>
        /// Dates and times are counted in seconds from this date.
        /// </summary>
        public static DateTime BaseProtocolDate { get; } = new DateTime(2000, 1, 1);

        public static object GetDefaultValue(ValueTypes valueType, IModbusValueConverter converter)
        {
            switch (valueType)
            {
                case ValueTypes.Float:
                    return 0m;
                case ValueTypes.Unsigned:
                    return 0UL;
                case ValueTypes.Signed:
                    return 0L;
                case ValueTypes.DateTime:
                case ValueTypes.Date:
                    return BaseProtocolDate;
                case ValueTypes.Time:
                    return TimeSpan.Zero;
                case ValueTypes.String:
                case ValueTypes.Stream:
                    return string.Empty;
                default:
                    // Fixed point and enum values take their scale and choices from the converter.
                    return converter.Convert(new byte[8]);
            }
        }
    }
}
