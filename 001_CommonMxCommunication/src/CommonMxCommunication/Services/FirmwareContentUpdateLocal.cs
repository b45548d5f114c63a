/*
 * Offers local firmware files grouped by version string. Selection picks the newest version,
 * ordered semantically, and the first checked file in it. PackagesDict stays empty because nothing
 * is downloaded.
 */
using System.Collections.Generic;
using System.Linq;
using Configurer.CommonObjects.DeviceInfoClasses;
using Configurer.CommonObjects.Services.FirmwareServices;
using NuGet;

namespace CommonMxCommunication.Services
{
    /// <summary>
    /// Firmware content found on this computer, grouped by version; no package is downloaded.
    /// </summary>
    public class FirmwareContentUpdateLocal : IFirmwareContentUpdate
    {
        public FirmwareContentUpdateLocal(Dictionary<string, List<IFirmwareContent>> firmwares)
        {
            // A null dictionary becomes an empty one, so Firmwares and SelectFirmwareToUpdate
            // never meet null.
            FirmwaresDict = firmwares ?? new Dictionary<string, List<IFirmwareContent>>();
        }

        public Dictionary<string, List<IFirmwareContent>> FirmwaresDict { get; }

        public Dictionary<string, IPackage> PackagesDict { get; } = new Dictionary<string, IPackage>();

        public IFirmwareContent SelectedFirmware { get; set; }

        public string FirmwareCategory { get; set; }

        public string SelectedVersion { get; set; }

        /// <summary>
        /// Yields nothing when no version is selected or the selected version has no entry.
        /// </summary>
        public IEnumerable<IFirmwareContent> Firmwares =>
            SelectedVersion != null && FirmwaresDict.TryGetValue(SelectedVersion, out var firmwares) ? firmwares : Enumerable.Empty<IFirmwareContent>();

        public void ChangeSelectedFirmwareToUpdate(IFirmwareContent firmware, string version)
        {
            SelectedVersion = version;
            SelectedFirmware = firmware;
        }

        /// <summary>
        /// Takes the device's category and the newest version, and in it the first checked firmware.
        /// </summary>
        public void SelectFirmwareToUpdate(DeviceInfoData deviceInfo)
        {
            FirmwareCategory = deviceInfo.Category;
            // An empty dictionary leaves SelectedVersion null, so Firmwares is empty and
            // SelectedFirmware below is null.
            SelectedVersion = FirmwaresDict.Keys.OrderByDescending(key => key, new VersionComparer()).FirstOrDefault();
            // Null when no file of the newest version is checked. Older versions are not searched.
            SelectedFirmware = Firmwares.FirstOrDefault(firmware => firmware.IsChecked);
        }

        private class VersionComparer : IComparer<string>
        {
            /// <summary>
            /// When both strings parse as semantic versions, 1.10 sorts above 1.9. If either fails
            /// to parse, the comparison is ordinal, where "1.9" sorts above "1.10".
            /// </summary>
            public int Compare(string x, string y)
            {
                return SemanticVersion.TryParse(x, out var a) && SemanticVersion.TryParse(y, out var b)
                    ? a.CompareTo(b)
                    : string.CompareOrdinal(x, y);
            }
        }
    }
}
