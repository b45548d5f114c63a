/*
 * Holds the protocol-independent part of a device description: names, ID and protocol are fixed at
 * construction by each protocol subclass, while the connection is filled in afterwards.
 */
namespace Jalmenex.GraphicsUtility.AddParameterMesage.Models
{
    using System;
    using GraphicsUtility.Messages.DeviceConnection;

    public abstract class DeviceMessage
    {
        protected DeviceMessage(Guid id, string deviceName, string userDeviceName, DeviceCommunicationProtocol communicationProtocol)
        {
            this.DeviceName = deviceName;
            this.UserDeviceName = userDeviceName;
            this.CommunicationProtocol = communicationProtocol;
            this.Id = id;
        }

        public string DeviceName { get; }

        public string UserDeviceName { get; }

        public DeviceCommunicationProtocol CommunicationProtocol { get; }

        public Guid Id { get; }

        /// <summary>
        /// Left settable because AddParameterMessageResolver attaches the connection after the
        /// protocol resolver has built the message.
        /// </summary>
        public Connection DeviceConnection { get; set; }
    }
}
