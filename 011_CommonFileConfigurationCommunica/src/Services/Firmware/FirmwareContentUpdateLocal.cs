using System.Collections.Generic;
using Configurer.CommonObjects.Services.FirmwareServices;

namespace CommonFileConfigurationCommunication.Services.Firmware
{
    /// <summary>
    /// Local firmware content of a file-configuration device; selection as for Mx devices.
    /// </summary>
    public class FirmwareContentUpdateLocal : CommonMxCommunication.Services.FirmwareContentUpdateLocal
    {
        public FirmwareContentUpdateLocal(Dictionary<string, List<IFirmwareContent>> firmwares) : base(firmwares)
        {
        }
    }
}
