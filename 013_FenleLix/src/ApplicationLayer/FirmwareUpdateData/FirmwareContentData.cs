/*
 * Immutable IFirmwareUpdateData that pairs firmware content with a version string; both are stored
 * as given, without null or format checks.
 */
using Configurer.CommonObjects.Services.FirmwareServices;
using System;

namespace FenleLix.ApplicationLayer.FirmwareUpdateData
{
    public class FirmwareContentData : IFirmwareUpdateData
    {
        public IFirmwareContent FirmwareContent { get; }
        public string Version { get; }

        public FirmwareContentData(IFirmwareContent firmwareContent, string version)
        {
            FirmwareContent = firmwareContent;
            Version = version;
        }
    }
}
