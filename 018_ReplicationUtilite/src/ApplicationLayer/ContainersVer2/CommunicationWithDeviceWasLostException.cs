/*
 * Thrown by the device-waiting loops when their try budget runs out before the device answers and
 * identifies. It carries no data beyond the message and the inner exception.
 */
using System;

namespace ReplicationUtilite.ApplicationLayer.ContainersVer2
{
    [Serializable]
    public class CommunicationWithDeviceWasLostException : Exception
    {
        public CommunicationWithDeviceWasLostException()
        {
        }

        public CommunicationWithDeviceWasLostException(string message)
            : base(message)
        {
        }

        public CommunicationWithDeviceWasLostException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Deserialization constructor, used when a [Serializable] exception is rebuilt from
        /// SerializationInfo, for example across an AppDomain boundary.
        /// </summary>
        protected CommunicationWithDeviceWasLostException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
