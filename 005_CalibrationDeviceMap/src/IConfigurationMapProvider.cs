/*
 * Contract for loading and saving a device map and its metadata, either from a file path or from
 * lines already in memory; implementations may refuse operations with NotSupportedException, as
 * the XML provider does.
 */
using System.Collections.Generic;

namespace Calibration.DeviceMap
{
    public interface IConfigurationMapProvider
    {
        ConfigurationMap ReadConfiguration(string filePath);
        void SaveConfiguration(string filePath, ConfigurationMapMetadata metadata, ConfigurationMap data);
        ConfigurationMapMetadata ReadMetaData(string filePath);
        ConfigurationMap ReadConfiguration(IEnumerable<string> data);
        ConfigurationMapMetadata ReadMetaData(IEnumerable<string> data);
    }
}
