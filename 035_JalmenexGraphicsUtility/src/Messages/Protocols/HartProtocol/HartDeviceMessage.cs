/*
 * Device message for the HART protocol, holding the short address, the long address and the shared
 * read buffer that HartDeviceMessageResolver copies from the device's HART settings.
 */
using System;
using Communication.HartLite;
using Jalmenex.Common.HartConfigurations.Auxiliary;
using Jalmenex.GraphicsUtility.AddParameterMesage.Models;

namespace Jalmenex.GraphicsUtility.Messages.Protocols.HartProtocol
{
    public class HartDeviceMessage : DeviceMessage
    {
        public HartDeviceMessage(Guid id, string deviceName, string deviceUserName)
            : base(id, deviceName, deviceUserName, DeviceCommunicationProtocol.Hart)
        {
        }

        public ShortAddress ShortAddress { get; set; }
        public LongAddress LongAddress { get; set; }
        public SharedReadBuffer SharedReadBuffer { get; set; }
    }
}
