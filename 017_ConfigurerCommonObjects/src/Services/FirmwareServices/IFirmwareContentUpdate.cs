/*
 * Holds the firmware selection state: firmware choices and packages, each in a dictionary keyed by
 * string, plus the current firmware, category and version. ChangeSelectedFirmwareToUpdate sets the
 * selection directly, and SelectFirmwareToUpdate sets it from device info.
 */
using System.Collections.Generic;
using Configurer.CommonObjects.DeviceInfoClasses;
using NuGet;
using UIThemes;

namespace Configurer.CommonObjects.Services.FirmwareServices
{
    public interface IFirmwareContentUpdate
    {
        Dictionary<string, List<IFirmwareContent>> FirmwaresDict { get; }
        Dictionary<string, IPackage> PackagesDict { get; }

        IFirmwareContent SelectedFirmware { get; set; }
        string FirmwareCategory { get; set; }
        string SelectedVersion { get; set; }
        IEnumerable<IFirmwareContent> Firmwares { get; }

        void ChangeSelectedFirmwareToUpdate(IFirmwareContent firmware, string version);
        void SelectFirmwareToUpdate(DeviceInfoData deviceInfo);
    }
}
