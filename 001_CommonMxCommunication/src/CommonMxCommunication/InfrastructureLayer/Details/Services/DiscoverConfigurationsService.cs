/*
 * Walks the auto-detection folder three levels deep, as group, model and version. For each package
 * file it reads the attribute line and builds a file-based configuration from its quoted key
 * values. A package that cannot be read or parsed is logged and skipped, so one bad file never
 * stops the scan.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.Interfaces;
using FenleLix.Localization.Properties;
using Jalmenex.Common.Tools.Logging;

namespace CommonMxCommunication.InfrastructureLayer.Details.Services
{
    /// <summary>
    /// Finds the Mx configuration packages (*owencfg) under the auto-detection folder, laid out as
    /// group\model\version\package; line 2 of a package names its program file.
    /// </summary>
    public class DiscoverConfigurationsService
    {
        public IEnumerable<IDeviceConfiguration> DiscoverConfigurations()
        {
            var result = new List<IDeviceConfiguration>();
            var root = Jalmenex.Configuration.Default.AutoDetectionDevicesConfigurationPath;
            if (!Directory.Exists(root))
            {
                // A missing root folder yields an empty list instead of an exception.
                return result;
            }

            foreach (var groupPath in Directory.GetDirectories(root))
            {
                var groupFolder = Path.GetFileName(groupPath);
                // The group's display name comes from the resource named "GroupName" plus the
                // folder name. If there is no such resource, the folder name itself is used.
                var groupName = Resources.ResourceManager.GetString("GroupName" + groupFolder) ?? groupFolder;
                foreach (var modelPath in Directory.GetDirectories(groupPath))
                foreach (var versionPath in Directory.GetDirectories(modelPath))
                foreach (var file in Directory.GetFiles(versionPath).Where(f => f.EndsWith("owencfg")))
                {
                    try
                    {
                        // A file with fewer than two lines makes First throw. The catch below logs
                        // it and skips the file.
                        var line = File.ReadLines(file).Skip(1).First();
                        // Takes the value inside the first quotes after key=. A missing key gives
                        // an empty string, because a failed match has an empty group.
                        string Read(string key) => Regex.Match(line, key + @"=""(.*?)""").Groups[1].Value;
                        var id = Read("UniqueId");
                        var name = Read("Name");
                        // An empty id becomes Guid.Empty, and a malformed id throws and is
                        // skipped. An empty name falls back to the file name. Path is resolved
                        // relative to the package's own folder.
                        result.Add(new FileDeviceConfiguration(id == "" ? Guid.Empty : Guid.Parse(id),
                            Path.GetFileName(modelPath), name == "" ? Path.GetFileName(file) : name, groupName,
                            Read("Version"), Read("Hash"), Path.Combine(Path.GetDirectoryName(file), Read("Path"))));
                    }
                    catch (Exception ex)
                    {
                        JalmenexLogging.LogErrorException(typeof(DiscoverConfigurationsService), nameof(DiscoverConfigurations), file, ex);
                    }
                }
            }
            return result;
        }
    }
}
