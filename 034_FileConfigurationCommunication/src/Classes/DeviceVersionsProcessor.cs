/*
 * Looks for a JSON table of device versions stored beside a configuration file and uses it to pick
 * a configuration version for a firmware version. Process must run first so that
 * GetConfigurationVersion has a loaded table. The lookup walks the mappings in order, taking each
 * mapping's configuration version while the version check passes and stopping at the first one
 * that fails.
 */
using System;
using System.IO;
using System.Linq;
using Configurer.CommonObjects.Firmware;
using FileConfigurationCommunication.ConfigurationVersions;
using Newtonsoft.Json;
using Jalmenex.Common.Tools.Logging;

namespace FileConfigurationCommunication.Classes
{
    public class DeviceVersionsProcessor
    {
        private string VersionsPath { get; set; }
        private DeviceVersions DeviceVersions { get; set; }
        /// <summary>
        /// Checks the file on each read, whether or not Process has run.
        /// </summary>
        public bool AreManyVersions => File.Exists(VersionsPath);

        public DeviceVersionsProcessor(string configFilePath)
        {
            // For example, "dir/dev.cfg" becomes "dir/dev.json".
            VersionsPath = Path.ChangeExtension(configFilePath, "json");
        }

        public void Process() => DeviceVersions = LoadProcessedDevices();

        private DeviceVersions LoadProcessedDevices()
        {
            DeviceVersions versions = null;
            try
            {
                if (File.Exists(VersionsPath))
                {
                    using (var sr = File.OpenText(VersionsPath))
                    {
                        versions = JsonConvert.DeserializeObject<DeviceVersions>(sr.ReadToEnd());
                    }
                }
            }
            catch (Exception e)
            {
                // A read or parse failure is logged, and null is returned.
                JalmenexLogging.LogErrorException(typeof(DeviceVersionsProcessor), nameof(LoadProcessedDevices), string.Empty, string.Empty, e);
            }
            return versions;
        }


        /// <summary>
        /// Returns baseVersion when Process has not loaded a table, because DeviceVersions stays null when the
        /// file is missing or fails to load.
        /// </summary>
        public string GetConfigurationVersion(string baseVersion, string firmwareVersion)
        {
            var result = baseVersion;
            if (DeviceVersions?.VersionsMappings == null)
                return result;
            foreach (var versionsMapping in DeviceVersions.VersionsMappings)
            {
                var current = Normalize(firmwareVersion);
                var mapping = Normalize(versionsMapping.FirmwareVersion);

                // On the first failed check, the last accepted value is kept, which is baseVersion
                // if none passed.
                if (!VersionChecker.IsCurrentVersionEqualOrHigher(mapping, current))
                    return result;

                result = versionsMapping.ConfigurationVersion;
            }
            return result;
        }

        /// <summary>
        /// Version.Parse needs at least a major and a minor part, so "5" and "5." both become 5.0,
        /// while "5.1" is parsed unchanged.
        /// </summary>
        private Version Normalize(string version) => 
            !version.Contains('.') ? Version.Parse(version + ".0") :
            version.EndsWith(".") ? Version.Parse(version + "0") :
            Version.Parse(version);
    }
}
