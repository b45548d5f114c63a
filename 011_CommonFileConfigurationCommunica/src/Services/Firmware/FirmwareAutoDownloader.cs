/*
 * Copies each NuGet package and the files inside it to disk for one protocol. Every public method
 * passes its own configuration root to Install, and the Jalmenex and auto-detection methods also
 * pass a firmware root and a layout flag. Packages are handled one at a time. An I/O, access or
 * invalid-operation failure is recorded for that package and the loop moves on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Configurer.CommonObjects.Firmware;
using Jalmenex.Configuration;
using NuGet;

namespace CommonFileConfigurationCommunication.Services.Firmware
{
    /// <summary>
    /// Installs downloaded firmware packages: the package and its files (by their paths in it, so
    /// that the protocol's plug-in finds its configurations there) go to the protocol's
    /// configuration folder under Title\Id.Version and, where the protocol has firmware files,
    /// the package and its files to the firmware folder, where the downloaders look for them
    /// (Jalmenex: Title\Id.Version; auto-detection: Title\Id\Id.Version). Results are keyed by
    /// package Id.
    /// </summary>
    public class FirmwareAutoDownloader
    {
        public Dictionary<string, DownloadResult> DownloadJalmenexPackages(IEnumerable<IPackage> packages)
        {
            return Install(packages, Default.JalmenexDevicesConfigurationPath, Default.JalmenexFirmwareFilesPath, false);
        }

        public Dictionary<string, DownloadResult> DownloadAutoDetectionPackages(IEnumerable<IPackage> packages)
        {
            return Install(packages, Default.AutoDetectionDevicesConfigurationPath, Default.AutoDetectionFirmwareFilesPath, true);
        }

        public Dictionary<string, DownloadResult> DownloadModbusPackages(IEnumerable<IPackage> packages)
        {
            // No firmware root is given, so Modbus packages, and HART packages below, go only to
            // the configuration folder.
            return Install(packages, Default.ModbusDevicesConfigurationPath, null, false);
        }

        public Dictionary<string, DownloadResult> DownloadHartPackages(IEnumerable<IPackage> packages)
        {
            return Install(packages, Default.HartDevicesConfigurationPath, null, false);
        }

        private static Dictionary<string, DownloadResult> Install(IEnumerable<IPackage> packages, string configurationPath, string firmwarePath, bool firmwareUnderId)
        {
            var results = new Dictionary<string, DownloadResult>();
            foreach (var package in packages)
            {
                // The relative folder is Title\Id.Version; for example, title T, id P and version
                // 1.0 give T\P.1.0. A null title drops that segment.
                var folder = Path.Combine(package.Title ?? string.Empty, $"{package.Id}.{package.Version}");
                try
                {
                    // Listed once because the files are written twice.
                    var files = package.GetFiles().ToList();
                    Save(package.GetStream, Path.Combine(configurationPath, folder, $"{package.Id}.{package.Version}.nupkg"));
                    // Each file keeps its path inside the package, subfolders included.
                    foreach (var file in files)
                        Save(file.GetStream, Path.Combine(configurationPath, folder, file.Path));

                    if (firmwarePath != null)
                    {
                        // With firmwareUnderId the id adds a level: T\P\P.1.0 instead of T\P.1.0.
                        var firmwareFolder = Path.Combine(firmwarePath, firmwareUnderId ? Path.Combine(package.Title ?? string.Empty, package.Id, $"{package.Id}.{package.Version}") : folder);
                        Save(package.GetStream, Path.Combine(firmwareFolder, $"{package.Id}.{package.Version}.nupkg"));
                        // Here files are flattened to their file name, so two files with the same
                        // name in different package folders overwrite each other.
                        foreach (var file in files)
                            Save(file.GetStream, Path.Combine(firmwareFolder, Path.GetFileName(file.Path)));
                    }

                    // A repeated package id replaces the earlier result.
                    results[package.Id] = DownloadResult.Success;
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is InvalidOperationException)
                {
                    // Exceptions of other types escape Install and lose all results; files already
                    // written stay on disk.
                    results[package.Id] = ex is InvalidOperationException ? DownloadResult.NoConnection : DownloadResult.Error;
                }
            }

            return results;
        }

        /// <summary>
        /// Each call opens a fresh stream from content and disposes both streams. File.Create
        /// overwrites an existing file.
        /// </summary>
        private static void Save(Func<Stream> content, string filePath)
        {
            // Creates the whole folder chain; folders that already exist cause no error.
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            using (var source = content())
            using (var target = File.Create(filePath))
                source.CopyTo(target);
        }
    }
}
