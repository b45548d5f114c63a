/*
 * Picks a configuration version from a device's firmware version, using a JSON file stored beside
 * the configuration file. DeviceVersionsProcessor builds the JSON path from the configuration path
 * and loads it once into DeviceVersions, a list of VersionsMapping pairs. GetConfigurationVersion
 * then walks that list in order to choose a version.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using Configurer.CommonObjects.Firmware;
using Jalmenex.Configuration;
using Newtonsoft.Json;
using Jalmenex.Common.Tools.Logging;

namespace FileConfigurationCommunication.InfrastructureLayer.ConfigurationVersions
{
	[DataContract]
	public class VersionsMapping
	{
		[DataMember(Name = "configVersion", IsRequired = true)]
		public string ConfigurationVersion { get; set; }

		[DataMember(Name = "firmwareVersion", IsRequired = true)]
		public string FirmwareVersion { get; set; }
	}

	[DataContract]
	public class DeviceVersions
	{
		[DataMember(Name = "versions", IsRequired = true)]
		public List<VersionsMapping> VersionsMappings { get; set; }
	}

	public class DeviceVersionsProcessor
	{
		private readonly string _versionsPath;

		/// <summary>
		/// This checks the disk on every read instead of looking at Versions, so it can be true
		/// while Versions is null when the file exists but failed to parse.
		/// </summary>
		public bool AreManyVersions => File.Exists(_versionsPath);

		public DeviceVersions Versions { get; }

		public DeviceVersionsProcessor(string configFilePath)
		{
			// The path is the config path with its extension swapped, e.g. "dev.xml" becomes
			// "dev.json". It must be set before LoadProcessedDevices runs.
			_versionsPath = Path.ChangeExtension(configFilePath, "json");

			Versions = LoadProcessedDevices();
		}

		private DeviceVersions LoadProcessedDevices()
		{
			// Stays null when the file is missing or when reading or parsing throws. The exception
			// is logged and not rethrown.
			DeviceVersions result = null;
			try
			{
				if (File.Exists(_versionsPath))
				{
					JalmenexLogging.LogInfoMessage(GetType(), nameof(LoadProcessedDevices), null, $"Found versions json: {_versionsPath}");
					using (var sr = File.OpenText(_versionsPath))
					{
						result = JsonConvert.DeserializeObject<DeviceVersions>(sr.ReadToEnd());
					}
				}
			}
			catch (Exception ex)
			{
				JalmenexLogging.LogErrorException(typeof(DeviceVersionsProcessor), nameof(LoadProcessedDevices),
					string.Empty, string.Empty, ex);
			}
			return result;
		}

		public string GetConfigurationVersion(string baseVersion, string firmwareVersion)
		{
			string result = baseVersion;
			if (Versions?.VersionsMappings == null)
			{
				return result;
			}

			// List order decides the result: the last mapping before the first failing check wins.
			// With mappings A, B, C where only C fails, the result is B. An empty list or a
			// failing first mapping leaves baseVersion.
			foreach (var mapping in Versions.VersionsMappings)
			{
				var currentFwVersion = firmwareVersion.NormalizeFirmwareVersion();
				bool isEqualOrHigher = VersionChecker.IsCurrentVersionEqualOrHigher(mapping.FirmwareVersion.NormalizeFirmwareVersion(),
					currentFwVersion);
				if (!isEqualOrHigher)
				{
					return result;
				}

				result = mapping.ConfigurationVersion;
			}
			JalmenexLogging.LogInfoMessage(GetType(), nameof(GetConfigurationVersion), null, $"Found version: {result}");
			return result;
		}
	}
}
