/*
 * Saves and loads a calibration case as a three-line text file: an identity line, then the
 * metadata JSON, then the case JSON. The case JSON is serialized with ConfigurationCase.KnownType.
 * Each read takes only the lines it needs, so metadata can be listed without parsing a case, and
 * both read paths skip the identity line.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jalmenex.Common.Tools.Serialization;

namespace Calibration.Configuration
{
    /// <summary>
    /// Case file of three lines: identity, metadata JSON, case JSON, each on a single line.
    /// </summary>
    public class ConfigurationCaseProviderJSON : IConfigurationCaseProvider
    {
        public string Identity => Jalmenex.Configuration.Default.CalibConfig.CaseId;

        public ConfigurationCase ReadConfiguration(string filePath)
        {
            // File.ReadLines is lazy, so Take(3) stops after the third line, and ToList finishes
            // reading before the file is closed.
            return ReadConfiguration(File.ReadLines(filePath).Take(3).ToList());
        }

        public void WriteConfiguration(string filePath, ConfigurationCaseMetadata metadata, ConfigurationCase data)
        {
            var fi = new FileInfo(filePath);
            // Creates any missing folders of the target path before writing.
            fi.Directory.Create();
            File.WriteAllLines(fi.FullName, new[]
            {
                Identity,
                Serialization.SerializeJson(metadata),
                Serialization.SerializeJson(data, ConfigurationCase.KnownType)
            });
        }

        public ConfigurationCaseMetadata ReadMetaData(string filePath)
        {
            return ReadMetaData(File.ReadLines(filePath).Take(2).ToList());
        }

        public ConfigurationCaseMetadata ReadMetaData(IEnumerable<string> data)
        {
            // Takes the second line. A file with fewer lines makes First throw
            // InvalidOperationException.
            return (ConfigurationCaseMetadata)Serialization.DeserializeJson(data.Skip(1).First(), typeof(ConfigurationCaseMetadata));
        }

        public ConfigurationCase ReadConfiguration(IEnumerable<string> data)
        {
            // The known types let the serializer restore the concrete node and communication
            // classes held in the case's lists.
            return (ConfigurationCase)Serialization.DeserializeJson(data.Skip(2).First(), typeof(ConfigurationCase), ConfigurationCase.KnownType);
        }
    }
}
