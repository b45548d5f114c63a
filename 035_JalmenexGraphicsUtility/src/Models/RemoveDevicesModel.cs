/*
 * Remove request tagged RemoveDevice; the id set is stored by reference, so later changes to it
 * still show.
 */
using System;
using System.Collections.Generic;

namespace Jalmenex.GraphicsUtility.Models
{
    public class RemoveDevicesModel : GraphicsCommunicationModelBase
    {
        public RemoveDevicesModel(HashSet<Guid> deviceIds) : base(ConfigurerMessageType.RemoveDevice)
        {
            DeviceIds = deviceIds;
        }

        public HashSet<Guid> DeviceIds { get; }
    }
}
