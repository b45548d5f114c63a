/*
 * Splits the checked firmware entries into package lists by protocol tag: Modbus, Jalmenex,
 * auto-detection and HART. All four methods apply the same filter with a different resource string
 * as the tag, and each returns a new list of the matching entries' packages in collection order. A
 * package whose tags name several protocols lands in several lists.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NuGet;
using FenleLix.Localization.Properties;

namespace FenleLix.FirmwareAutoUpdateModels
{
    public static class PackagesSelector
    {
        public static IReadOnlyList<IPackage> SelectModbusPackages(ObservableCollection<AutoUpdateFirmwareInfo> firmwares)
        {
            // Entries with null Tags are skipped instead of failing. Because IPackage.Tags is a
            // single string, Contains is a substring match over the whole tag text, not a per-tag
            // comparison.
            return firmwares
                .Where(firmwareInfo => firmwareInfo.IsChecked && firmwareInfo.Package.Tags != null && firmwareInfo.Package.Tags.Contains(Resources.Modbus))
                .Select(firmware => firmware.Package)
                .ToList();
        }

        public static IReadOnlyList<IPackage> SelectJalmenexPackages(ObservableCollection<AutoUpdateFirmwareInfo> firmwares)
        {
            return firmwares
                .Where(firmwareInfo => firmwareInfo.IsChecked && firmwareInfo.Package.Tags != null && firmwareInfo.Package.Tags.Contains(Resources.Jalmenex))
                .Select(firmware => firmware.Package)
                .ToList();
        }

        public static IReadOnlyList<IPackage> SelectAutoDetectionPackages(ObservableCollection<AutoUpdateFirmwareInfo> firmwares)
        {
            return firmwares
                .Where(firmwareInfo => firmwareInfo.IsChecked && firmwareInfo.Package.Tags != null && firmwareInfo.Package.Tags.Contains(Resources.AutoDetection))
                .Select(firmware => firmware.Package)
                .ToList();
        }

        public static IReadOnlyList<IPackage> SelectHartPackages(ObservableCollection<AutoUpdateFirmwareInfo> firmwares)
        {
            return firmwares
                .Where(firmwareInfo => firmwareInfo.IsChecked && firmwareInfo.Package.Tags != null && firmwareInfo.Package.Tags.Contains(Resources.Hart))
                .Select(firmware => firmware.Package)
                .ToList();
        }
    }
}
