/*
 * Reads and writes the device-matching configuration as XML, and parses a JSON list of
 * device-matching entries from a sequence of strings. Reading falls back to a default file when
 * the requested one does not exist, while saving always overwrites or creates the given path.
 */
using Calibration.DeviceMatching.Models;
using Jalmenex.Configuration;
using Jalmenex.Common.Tools.Serialization;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;

namespace Calibration.DeviceMatching
{
    public static class DeviceMatchingProvider
    {
        public static DeviceMatchingContainer ReadDeviceMachingConfiguration(string filePath)
        {
            // When filePath is absent, the default file is opened instead, and FileMode.Open still
            // throws if that one is missing too.
            using (FileStream stream = new FileStream(File.Exists(filePath) ? filePath : Default.DefaultCalibrationDeviceMatchingFile, FileMode.Open))
            {
                var serializer = new XmlSerializer(typeof(DeviceMatchingContainer));

                return (DeviceMatchingContainer)serializer.Deserialize(stream);
            }
        }

        public static void SaveDeviceMachingConfiguration(string filePath, DeviceMatchingContainer configuration)
        {
            // FileMode.Create truncates an existing file, so earlier content is fully replaced.
            using(FileStream stream = new FileStream(filePath,FileMode.Create))
            {
                var serializer = new XmlSerializer(typeof(DeviceMatchingContainer), DeviceMatchingContainer.KnownType);

                serializer.Serialize(stream, configuration);
            }
        }

        public static ContainerProtocolMatchingParameter ReadContainerProtocolMatching(IEnumerable<string> data)
        {
            // Only the second string is parsed, so input like ["x", "{...}"] parses "{...}", and
            // fewer than two strings makes First throw.
            return (ContainerProtocolMatchingParameter)global::Jalmenex.Common.Tools.Serialization.Serialization.DeserializeJson(data.Skip(1).First(), typeof(ContainerProtocolMatchingParameter), null);
        }
    }
}
