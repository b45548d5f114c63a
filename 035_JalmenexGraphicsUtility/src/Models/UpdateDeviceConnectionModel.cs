/*
 * Connection update request tagged UpdateDeviceConnection; its resolver derives protocol and
 * connection details from the Device.
 */
using Configurer.CommonObjects.ProjectClasses;

namespace Jalmenex.GraphicsUtility.Models
{
    public class UpdateDeviceConnectionModel : GraphicsCommunicationModelBase
    {
        public UpdateDeviceConnectionModel(Device device) : base(ConfigurerMessageType.UpdateDeviceConnection)
        {
            Device = device;
        }

        public Device Device { get; }
    }
}
