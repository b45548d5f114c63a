/*
 * Exception carrying the address and id of a device in conflict, plus two flags; the second
 * constructor also wraps an inner exception.
 */
using System;

namespace Configurer.CommonObjects.Exceptions
{
    public class DeviceConflictException : Exception
    {
        public Guid DeviceId { get;  }
        public string DeviceAddress { get; }
        public bool IsMxDevice { get; }
        public bool IsRequestSerial { get; }

        /// <summary>
        /// No message is passed to the base, so Message is the default exception text.
        /// </summary>
        public DeviceConflictException(string deviceAddress, Guid deviceId, bool isMxDevice = false, bool isRequestSerial = false)
        {
            DeviceAddress = deviceAddress;
            DeviceId = deviceId;
            IsMxDevice = isMxDevice;
            IsRequestSerial = isRequestSerial;
        }

        /// <summary>
        /// Here the address doubles as the exception message, and IsRequestSerial always stays
        /// false.
        /// </summary>
        public DeviceConflictException(string deviceAddress, Guid deviceId, Exception innerException, bool isMxDevice = false) : base(deviceAddress, innerException)
        {
            DeviceAddress = deviceAddress;
            DeviceId = deviceId;
            IsMxDevice = isMxDevice;
        }
    }
}
