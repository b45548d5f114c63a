/*
 * Scans the installed configuration folders on disk and builds a view model for every
 * configuration file that can be read. The expected layout is protocol folder, then catalog, then
 * device directory, then version directories, then files. Catalogs and device directories without
 * subfolders are skipped. A file whose metadata cannot be read is logged and left out, so one bad
 * file does not stop the scan.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Configurer.CommonObjects.ConfigurationClasses;
using CommunicationsUiControls.ViewModels;
using Jalmenex.Common.Tools.Logging;
using Jalmenex.Configuration;
using FenleLix.Localization.Properties;
using Jalmenex.CommonConfiguration;

namespace FileConfigurationCommunication.InfrastructureLayer.Services;

internal sealed class DiscoverConfigurationsService
{
	private const string ConfigFileExtension = "owencfg";
	
	/// <summary>
	/// The configurations of every protocol this plug-in serves (Modbus, Jalmenex, HART), each from
	/// its own folder, where the downloaded packages of that protocol are installed.
	/// </summary>
	public IEnumerable<DeviceConfigurationViewModel> DiscoverConfigurations()
	{
		// Protocol folders that do not exist are skipped; ToList makes the disk scan happen once,
		// at call time, instead of on each enumeration.
		return new[] {Default.ModbusDevicesConfigurationPath, Default.JalmenexDevicesConfigurationPath, Default.HartDevicesConfigurationPath}
			.Where(Directory.Exists)
			.SelectMany(DiscoverConfigurationsForProtocol)
			.ToList();
	}

	private IEnumerable<DeviceConfigurationViewModel> DiscoverConfigurationsForProtocol(string protocolConfigurationsPath)
	{
		List<DeviceConfigurationViewModel> configurations = [];

		foreach (string catalog in Directory.GetDirectories(protocolConfigurationsPath))
		{
			if (Directory.EnumerateDirectories(catalog).Any())
			{
				string group = GetDeviceGroup(catalog);

				configurations.AddRange(DiscoverDeviceConfigurationsInCatalog(catalog, group));
			}
		}

		return configurations;
	}

	private IEnumerable<DeviceConfigurationViewModel> DiscoverDeviceConfigurationsInCatalog(string catalog, string group)
	{
		List<DeviceConfigurationViewModel> deviceConfigurationViewModels = [];

		foreach (string directory in Directory.GetDirectories(catalog))
		{
			if (Directory.EnumerateDirectories(directory).Any())
			{
				foreach (string catalogVersion in Directory.EnumerateDirectories(directory))
				{
					// The device directory, not the version folder, is passed on as the catalog,
					// so the configuration is named after the device directory.
					deviceConfigurationViewModels.AddRange(Directory.GetFiles(catalogVersion)
						.Select(fileName => CreateDeviceConfigurationViewModel(directory, fileName, group))
						.Where(deviceConfigurationViewModel => deviceConfigurationViewModel != null)!);
				}
			}
		}
		return deviceConfigurationViewModels;
	}

	private DeviceConfigurationViewModel? CreateDeviceConfigurationViewModel(string catalog, string fileName, string group)
	{
		// The extension check is case-sensitive, so a name ending in upper-case letters is
		// skipped.
		if (!fileName.EndsWith(ConfigFileExtension)) return null;

		try
		{
			return new DeviceConfigurationViewModel(
				CreateFileDeviceConfiguration(catalog, fileName, group),
				Resources.FileConfiguration_ProtocolName, fileName);
		}
		catch (Exception exc)
		{
			// Any exception from reading metadata or building the view model lands here; the file
			// is logged and skipped.
			JalmenexLogging.LogErrorException(typeof (DiscoverConfigurationsService), nameof (CreateDeviceConfigurationViewModel), fileName, exc);
			return null;
		}
	}

	private static string GetDeviceGroup(string catalog)
	{
		try
		{
			// Looks up the resource key "GroupName" followed by the catalog folder's name, for
			// example GroupNameSensors for ...\Sensors; when no resource exists or the lookup
			// throws, the folder name itself is the group.
			return Resources.ResourceManager.GetString(Path.GetFileName("GroupName" + Path.GetFileName(catalog))) ??
			       Path.GetFileName(catalog);
		}
		catch (Exception)
		{
			return Path.GetFileName(catalog);
		}
	}

	private static FileDeviceConfiguration CreateFileDeviceConfiguration(string catalog, string fileName, string group)
	{
		ConfigurationReader.ReadMetaData(fileName, out var guid, out var name, out var version, out var modificationDate);
		// Splits on backslash only and keeps the last segment, for example "Modbus\Sensors\TRM"
		// gives "TRM".
		var directoryName = catalog.Split('\\').Last();

		return new FileDeviceConfiguration(guid, directoryName, name, group, version, modificationDate, fileName);
	}
}
