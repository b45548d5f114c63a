using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using CommonMxCommunication.Communications;
using Configurer.CommonObjects.DeviceInfoClasses;
using Configurer.CommonObjects.Firmware;
using Configurer.CommonObjects.ProjectClasses;
using Configurer.CommonObjects.Services.FirmwareServices;
using FenleLix.Localization.Properties;
using Jalmenex.Common.Tools.Logging;
using NuGet;
using LocalPackage = Configurer.CommonObjects.Firmware.LocalPackage;

namespace CommonMxCommunication.Services
{
    /// <summary>
    /// Firmware packages of an Mx device: a package's Id is the device name, its version the
    /// firmware version. Newer packages are looked for on the feed (tagged for auto-detection) and
    /// among the packages downloaded into the auto-detection firmware folder
    /// (Title\Id\Id.Version, the firmware file beside the package).
    /// </summary>
    [DataContract]
    public class FirmwareAutoUpdateService : IFirmwareAutoUpdateService, ICommunicationRequiredService
    {
        private const string FirmwareFileExtension = ".fw";

        public FirmwareAutoUpdateService(MxDeviceCommunication communication)
        {
            Communication = communication;
        }

        public string Name => nameof(FirmwareAutoUpdateService);

        [DataMember]
        public MxDeviceCommunication Communication { get; set; }

        public Task<IPackage> GetPackageToDownload(string deviceName, string version)
        {
            return FindLatestPackage(Resources.AutoDetection, deviceName, version);
        }

        /// <summary>
        /// The feed's latest package with this tag whose Id is the device's name, when it is newer
        /// than the device's version; null when there is none or the feed cannot be read.
        /// </summary>
        public static Task<IPackage> FindLatestPackage(string tag, string deviceName, string version)
        {
            return Task.Run(() =>
            {
                try
                {
                    return FirmwarePackageRepositoryFactory.GetInstance().GetPackages()
                        .Where(package => package.IsLatestVersion && package.Tags != null && package.Tags.Contains(tag))
                        .ToList()
                        .FirstOrDefault(package => string.Equals(package.Id, deviceName, StringComparison.CurrentCultureIgnoreCase) && IsNewer(package.Version, version));
                }
                catch (Exception ex)
                {
                    JalmenexLogging.LogErrorException(typeof(FirmwareAutoUpdateService), nameof(GetPackageToDownload), deviceName, ex);
                    return null;
                }
            });
        }

        public Task<IPackage> GetPackageToUpdate(Device device)
        {
            return Task.Run<IPackage>(() => Downloaded(Communication.Dev)
                .Where(package => IsNewer(package.Version, Communication.Ver))
                .OrderByDescending(package => package.Version)
                .FirstOrDefault());
        }

        /// <summary>The packages of a device downloaded into the firmware folder, with their firmware files.</summary>
        public static IEnumerable<LocalPackage> Downloaded(string deviceName)
        {
            var root = Jalmenex.Configuration.Default.AutoDetectionFirmwareFilesPath;
            if (!Directory.Exists(root) || string.IsNullOrEmpty(deviceName))
                return Enumerable.Empty<LocalPackage>();
            return Directory.GetDirectories(root)
                .Select(title => Path.Combine(title, deviceName))
                .Where(Directory.Exists)
                .SelectMany(Directory.GetDirectories)
                .SelectMany(folder => Directory.GetFiles(folder, "*.nupkg"))
                .Select(file => new LocalPackage(file)
                {
                    PackagePath = Directory.GetFiles(Path.GetDirectoryName(file)).FirstOrDefault(path => path.EndsWith(FirmwareFileExtension))
                })
                .Where(package => package.PackagePath != null)
                .ToList();
        }

        public Task<DeviceInfoData> GetDeviceInfo(Device device)
        {
            return Task.FromResult(new DeviceInfoData(Communication.Dev ?? device.DeviceName, Communication.Ver, Communication.AlgorithmGroup ?? Communication.Dev));
        }

        public static bool IsNewer(SemanticVersion packageVersion, string version)
        {
            return string.IsNullOrEmpty(version) ||
                   !VersionChecker.IsCurrentVersionEqualOrHigher(packageVersion.Version, VersionChecker.Normalize(version));
        }
    }
}
