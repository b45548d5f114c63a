using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using CommonFileConfigurationCommunication.Communications.Loaders;
using CommonMxCommunication.Services;
using Configurer.CommonObjects.DeviceInfoClasses;
using Configurer.CommonObjects.Firmware;
using Configurer.CommonObjects.ProjectClasses;
using Configurer.CommonObjects.Services;
using Configurer.CommonObjects.Services.FirmwareServices;
using FenleLix.Localization.Properties;
using Jalmenex.Common.Tools.Logging;
using NuGet;
using LocalPackage = Configurer.CommonObjects.Firmware.LocalPackage;

namespace CommonFileConfigurationCommunication.Services.Firmware
{
    /// <summary>
    /// Firmware update of a file-configuration device whose file names a local-update firmware
    /// service (the PR200 loader for Jalmenex devices): the chosen firmware file is handed to the
    /// device's firmware loader, which writes it and reports progress. It also gives the device's
    /// name, version and firmware category, and its packages (tagged Jalmenex, Id the device name)
    /// on the feed and among the downloaded ones, as the update wizard asks every device for.
    /// </summary>
    [DataContract(IsReference = true)]
    public class FirmwareLocalUpdateService : IFirmwareUpdateService, IFirmwareAutoUpdateService
    {
        [DataMember]
        private readonly IFirmwareLoader _loader;
        private IFirmwareFileUpdate _fileFirmwareUpdate;
        private IFirmwareContentUpdate _contentFirmwareUpdate;

        public FirmwareLocalUpdateService(IFirmwareLoader loader, string firmwareCategory)
        {
            _loader = loader;
            _contentFirmwareUpdate = new FirmwareContentUpdateLocal(null) {FirmwareCategory = firmwareCategory};
        }

        public string Name => nameof(FirmwareLocalUpdateService);

        public string UpdateInfoMessage => Resources.FirmwareAutoUpdate_StartUpdatingTxt;

        public string UpdateFinalMessage { get; set; }

        public IEnumerable<AdditionalUpdateServiceCommand> AdditionalCommands => Enumerable.Empty<AdditionalUpdateServiceCommand>();

        public IFirmwareFileUpdate FileFirmwareUpdate => _fileFirmwareUpdate ?? (_fileFirmwareUpdate = new FirmwareFileUpdate());

        public IFirmwareContentUpdate ContentFirmwareUpdate => _contentFirmwareUpdate ?? (_contentFirmwareUpdate = new FirmwareContentUpdateLocal(null));

        public bool IsUpdateProgressReportable => true;

        /// <summary>The firmware chosen from the content if any, else the file.</summary>
        public Task<bool> UpdateFirmware(IProgress<int> progress = null)
        {
            return UpdateFirmware(ContentFirmwareUpdate.SelectedFirmware != null ? UpdateType.BySelection : UpdateType.FromFile, progress);
        }

        public async Task<bool> UpdateFirmware(UpdateType updateType, IProgress<int> progress = null)
        {
            var path = updateType == UpdateType.FromFile ? FileFirmwareUpdate.FilePath : (ContentFirmwareUpdate.SelectedFirmware as FirmwareContentFile)?.Path;
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return false;
            return await _loader.UpdateFirmware(path, progress);
        }

        public Task<DeviceInfoData> GetDeviceInfo(Device device) =>
            Task.FromResult(new DeviceInfoData(device.DeviceName, device.DeviceCommunication.Version, ContentFirmwareUpdate.FirmwareCategory));

        public Task<IPackage> GetPackageToDownload(string deviceName, string version) =>
            FirmwareAutoUpdateService.FindLatestPackage(Resources.Jalmenex, deviceName, version);

        /// <summary>
        /// The newest package downloaded for the device (configuration folder Title\Id.Version),
        /// its loader program beside it in the firmware folder.
        /// </summary>
        public Task<IPackage> GetPackageToUpdate(Device device) => Task.Run<IPackage>(() =>
        {
            var root = Jalmenex.Configuration.Default.JalmenexDevicesConfigurationPath;
            if (!Directory.Exists(root))
                return null;
            return Directory.GetDirectories(root)
                .SelectMany(title => Directory.GetDirectories(title, device.DeviceName + ".*"))
                .SelectMany(folder => Directory.GetFiles(folder, "*.nupkg"))
                .Select(file => new LocalPackage(file)
                {
                    PackagePath = Directory.GetFiles(Path.Combine(Jalmenex.Configuration.Default.JalmenexFirmwareFilesPath,
                        Path.GetFileName(Path.GetDirectoryName(Path.GetDirectoryName(file))), Path.GetFileName(Path.GetDirectoryName(file))), "*.exe").FirstOrDefault()
                })
                .Where(package => package.PackagePath != null && FirmwareAutoUpdateService.IsNewer(package.Version, device.DeviceCommunication.Version))
                .OrderByDescending(package => package.Version)
                .FirstOrDefault();
        });

        private class FirmwareFileUpdate : IFirmwareFileUpdate
        {
            public string FileFormatFilter => "Firmware loader (*.exe)|*.exe";

            public IReadOnlyList<string> AllowedFileFormats { get; } = new[] {".exe"};

            public string FilePath { get; set; }
        }
    }
}
