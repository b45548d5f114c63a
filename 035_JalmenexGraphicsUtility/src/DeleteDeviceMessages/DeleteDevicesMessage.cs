/*
 * Remove-device message for the chart; Json.NET writes the set of device ids as a JSON array of
 * GUID strings.
 */
using System;
using System.Collections.Generic;

namespace Jalmenex.GraphicsUtility.DeleteDeviceMessages
{
    public class DeleteDevicesMessage : ConfigurerMessageBase
    {
        public DeleteDevicesMessage(HashSet<Guid> deviceIds) : base(ConfigurerMessageType.RemoveDevice)
        {
            DeviceIds = deviceIds;
        }

        public HashSet<Guid> DeviceIds { get; }
    }
}
