namespace Jalmenex.GraphicsUtility.Messages.Protocols.JalmenexProtocol
{
    using System;
    using AddParameterMesage.Models;
    using OwenioNet.Types;

    /// <summary>
    /// Device message for the Jalmenex protocol, carrying its address and address length type.
    /// </summary>
    public class JalmenexDeviceMessage : DeviceMessage
    {
        public JalmenexDeviceMessage(Guid id, string deviceName, string userDeviceName)
            : base(id, deviceName, userDeviceName, AddParameterMesage.Models.DeviceCommunicationProtocol.Jalmenex)
        {
        }

        public int Address { get; set; }

        public AddressLengthType AddressLengthType { get; set; }
    }
}
