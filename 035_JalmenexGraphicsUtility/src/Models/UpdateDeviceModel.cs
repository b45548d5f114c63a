/*
 * Device update request tagged UpdatedDevice; its resolver reads the Device's Id, DeviceName and
 * UserDeviceName.
 */
using Configurer.CommonObjects.ProjectClasses;

namespace Jalmenex.GraphicsUtility.Models
{
    public class UpdateDeviceModel : GraphicsCommunicationModelBase
    {
        public UpdateDeviceModel(Device device) : base(ConfigurerMessageType.UpdatedDevice)
        {
            Device = device;
        }

        public Device Device { get; }
    }
}
