/*
 * Exception naming the address of an unreachable device. With an inner exception the address also
 * becomes Message; otherwise Message is the default text.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Configurer.CommonObjects.Exceptions
{
    public class DeviceOfflineException : Exception
    {
        public string DeviceAddress { get; private set; }

        public DeviceOfflineException(string deviceAddress)
        {
            DeviceAddress = deviceAddress;
        }

        public DeviceOfflineException(string deviceAddress, Exception innerException) : base(deviceAddress, innerException)
        {
            DeviceAddress = deviceAddress;
        }
    }
}
