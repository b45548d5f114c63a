using System;
using System.Collections.Generic;
using System.IO;
using Configurer.CommonObjects.Firmware;
using Jalmenex.Configuration;
using NuGet;

namespace CommonFileConfigurationCommunication.Services.Firmware
{
    /// <summary>
    /// Installs downloaded firmware packages: the package itself goes to the protocol's
    /// configuration folder and, where the protocol has firmware files, its files to the firmware
    /// folder, each under Title\Id.Version. Results are keyed by package Id.
    /// </summary>
    public class FirmwareAutoDownloader
    {
        public Dictionary<string, DownloadResult> DownloadJalmenexPackages(IEnumerable<IPackage> packages)
        {
            return Install(packages, Default.JalmenexDevicesConfigurationPath, Default.JalmenexFirmwareFilesPath);
        }

        public Dictionary<string, DownloadResult> DownloadAutoDetectionPackages(IEnumerable<IPackage> packages)
        {
            return Install(packages, Default.AutoDetectionDevicesConfigurationPath, Default.AutoDetectionFirmwareFilesPath);
        }

        public Dictionary<string, DownloadResult> DownloadModbusPackages(IEnumerable<IPackage> packages)
        {
            return Install(packages, Default.ModbusDevicesConfigurationPath, null);
        }

        public Dictionary<string, DownloadResult> DownloadHartPackages(IEnumerable<IPackage> packages)
        {
            return Install(packages, Default.HartDevicesConfigurationPath, null);
        }

        private static Dictionary<string, DownloadResult> Install(IEnumerable<IPackage> packages, string configurationPath, string firmwarePath)
        {
            var results = new Dictionary<string, DownloadResult>();
            foreach (var package in packages)
            {
                var folder = Path.Combine(package.Title ?? string.Empty, $"{package.Id}.{package.Version}");
                try
                {
                    var configFolder = Directory.CreateDirectory(Path.Combine(configurationPath, folder)).FullName;
                    using (var source = package.GetStream())
                    using (var target = File.Create(Path.Combine(configFolder, $"{package.Id}.{package.Version}.nupkg")))
                        source.CopyTo(target);

                    if (firmwarePath != null)
                    {
                        foreach (var file in package.GetFiles())
                        {
                            var filePath = Path.Combine(firmwarePath, folder, file.Path);
                            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                            using (var source = file.GetStream())
                            using (var target = File.Create(filePath))
                                source.CopyTo(target);
                        }
                    }

                    results[package.Id] = DownloadResult.Success;
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is InvalidOperationException)
                {
                    results[package.Id] = ex is InvalidOperationException ? DownloadResult.NoConnection : DownloadResult.Error;
                }
            }

            return results;
        }
    }
}
