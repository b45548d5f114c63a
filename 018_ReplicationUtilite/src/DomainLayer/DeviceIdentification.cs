/*
 * A value object holding a device's identity value and its firmware version. Equality compares
 * both values through ValueObject, while IsSameDevice compares only DevValue, so a device still
 * matches itself after its version changes. CheckVersion compares only the numeric major.minor
 * part and throws DeviceVersionException on a mismatch, which ShouldStoreFirmware uses to decide
 * on a firmware write.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using ReplicationUtilite.ApplicationLayer;
using ReplicationUtilite.Properties;

namespace ReplicationUtilite.DomainLayer
{
    /// <summary>
    /// Объект-значение, идентифицирующий устройство
    /// </summary>
    public sealed class DeviceIdentification : ValueObject<DeviceIdentification>
    {
        public object DevValue { get; private set; }

        public object VerValue { get; private set; }

        internal DeviceIdentification(object devValue, object verValue)
        {
            DevValue = devValue;
            VerValue = verValue;
        }

        /// <summary>
        /// Атрибуты, по которым производится сравнение одного объекта с другими.
        /// </summary>
        /// <returns>
        /// Набор всех атрибутов
        /// </returns>
        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return DevValue;
            yield return VerValue;
        }

        public override String ToString()
        {
            return string.Format("{0} [DevValue={1}, VerValue={2}]", typeof(DeviceIdentification).Name,
                DevValue, VerValue);
        }

        public Boolean IsSameDevice(DeviceIdentification otherDevice)
        {
            return Equals(DevValue, otherDevice.DevValue);
        }

        public void CheckVersion(object otherDeviceFirmwareVersion)
        {
            // Only the first "digits.digits" run counts: "v1.05 build 7" yields "1.05", which as a
            // Version equals "1.5", so those two pass. A string with no such run throws
            // ArgumentException before any comparison is made.
            string otherValue = Regex.Match(otherDeviceFirmwareVersion.ToString(), @"[0-9]+\.[0-9]+",
                RegexOptions.Compiled).Value;

            if (string.IsNullOrWhiteSpace(otherValue))
                throw new ArgumentException("otherDeviceFirmwareVersion");

            string value = Regex.Match(VerValue.ToString(), @"[0-9]+\.[0-9]+", RegexOptions.Compiled).Value;

            if(string.IsNullOrWhiteSpace(value))
                throw new ArgumentException("VerValue");

            if(!new Version(otherValue).Equals(new Version(value)))
            {
                throw new DeviceVersionException(string.Format(Resources.String13, VerValue, otherDeviceFirmwareVersion));
            }
        }
    }
}
