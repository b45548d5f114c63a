/*
 * Pairs a device date and time with a time zone, storing both as given without converting one by
 * the other.
 */
using System;

namespace Configurer.CommonObjects.Services
{
    public class DeviceTimeInfo
    {
        public DeviceTimeInfo(DateTime dateTime, TimeZoneInfo timeZone)
        {
            DateTime = dateTime;
            TimeZone = timeZone;
        }

        public DateTime DateTime { get; private set; }

        public TimeZoneInfo TimeZone { get; private set; }
    }
}
