/*
 * Reads a device's firmware version and, when the versions mapping points to a different
 * configuration version, builds a replacement device from the matching configuration. The version
 * comes from readable parameters that have a VersionInfoOption, and DeviceVersionsProcessor turns
 * it into a configuration version. If that equals the selected version, the given device is kept.
 * Otherwise a configuration is looked up, loaded through ILoadDeviceConfiguration, built by
 * ConstructDeviceService with the same communication settings, and checked for being online.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommonFileConfigurationCommunication.Communications;
using CommonFileConfigurationCommunication.Options;
using CommonFileConfigurationCommunication.ViewModels;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.DeviceInfoClasses;
using Configurer.CommonObjects.ProjectClasses;
using CommunicationsUiControls.ViewModels;
using FileConfigurationCommunication.ApplicationLayer.Interfaces;
using FileConfigurationCommunication.ApplicationLayer.Services;
using FileConfigurationCommunication.InfrastructureLayer.ConfigurationVersions;
using FenleLix.Localization.Properties;

namespace FileConfigurationCommunication.InfrastructureLayer.Services
{
	internal class DiscoverValidVersionDeviceService
	{
		private readonly CommonProtocolViewModel _commonProtocolViewModel;
		private readonly ILoadDeviceConfiguration _loadDeviceConfigurationService;
		private readonly ConstructDeviceService _constructDeviceService;

		public DiscoverValidVersionDeviceService(CommonProtocolViewModel commonProtocolViewModel,
			ILoadDeviceConfiguration loadDeviceConfigurationService,
			ConstructDeviceService constructDeviceService)
		{
			_commonProtocolViewModel = commonProtocolViewModel ?? throw new ArgumentNullException(nameof(commonProtocolViewModel));
			_loadDeviceConfigurationService = loadDeviceConfigurationService ?? throw new ArgumentNullException(nameof(loadDeviceConfigurationService));
			_constructDeviceService = constructDeviceService ?? throw new ArgumentNullException(nameof(constructDeviceService));
		}

		/// <summary>
		/// Returns the same device when the mapped version equals the selected one, a newly built
		/// device otherwise, and null when no version parameter was read or no configuration matches
		/// or loads.
		/// </summary>
		public async Task<Device> DiscoverDevice(Device deviceWithInvalidVersion, DeviceConfigurationViewModel configuration,
			SerialPortDeviceCommunicationSettings communicationSettings, DeviceVersionsProcessor deviceVersionsProcessor,
			CancellationToken cancellationToken)
		{
			Device discoveredDevice = null;
			var additionalStatuses = new List<AdditionalStatus>();
			// Only readable parameters with communication parameters and a VersionInfoOption are
			// read. If none update, the method returns null.
			var version = await deviceWithInvalidVersion.DeviceCommunication
				.UpdateParameters(deviceWithInvalidVersion.AllDeviceParameters.Where(par => (par.AccessRights == AccessRights.Read ||
					par.AccessRights == AccessRights.ReadWrite) && par.CommunicationParameters != null &&
					par.Options.Any(option => option is VersionInfoOption)));
			if (version.UpdatedParameters.Any())
			{
				var confViewModel =
					_commonProtocolViewModel.DeviceConfigs.FirstOrDefault(conf => conf.Name == configuration.Name);
				string normalVersion = confViewModel?.Version;
				// The first updated parameter's value, as text, is taken as the device firmware
				// version.
				string deviceVersion = version.UpdatedParameters.FirstOrDefault().Value.ToString();
				// normalVersion is the version of the first configuration with the selected name,
				// and it serves as the fallback. It is null when no configuration has that name
				// and no mapping applies.
				string normalizedVersion = deviceVersionsProcessor.GetConfigurationVersion(normalVersion, deviceVersion);
				if (normalizedVersion == configuration.Version)
				{
					discoveredDevice = deviceWithInvalidVersion;
				}
				else
				{
					// Name and version are matched by substring, not equality, and the first match
					// in DeviceConfigs order wins. A null normalizedVersion matches nothing, which
					// leads to a null return.
					var config = _commonProtocolViewModel.DeviceConfigs
						.FirstOrDefault(conf => normalizedVersion != null && conf.Name.Contains(configuration.Name) && conf.Version.Contains(normalizedVersion));
					if (config == null)
					{
						return null;
					}
					var deviceConfiguration =
						await _loadDeviceConfigurationService.LoadConfigurationAsync(config, cancellationToken);
					if (deviceConfiguration == null)
					{
						return null;
					}
					discoveredDevice = _constructDeviceService.ConstructDeviceFromConfiguration(
						deviceConfiguration, config.Category, config.Name, communicationSettings, additionalStatuses);
					// The rebuilt device gets a fresh online check, because it was constructed
					// from another configuration and its status is not inherited from the old
					// device.
					var onlineStatus = await discoveredDevice.DeviceCommunication.CheckIsOnline();
					discoveredDevice.IsDeviceOnline = onlineStatus != DeviceOnlineStatus.Offline;
                    if (discoveredDevice.IsDeviceOnline)
					{
						discoveredDevice.IsDeviceConflict = onlineStatus == DeviceOnlineStatus.OnlineTreeMismatch;
						if (discoveredDevice.IsDeviceConflict)
						{
							additionalStatuses.Add(new AdditionalStatus(ErrorLevel.Waring,
								Resources.FileConfiguration_ConflictDetectOnSearch));
						}
					}
					else
					{
						// An offline rebuilt device is still returned, not null, with
						// IsDeviceOnline false, so callers must check that flag themselves.
						additionalStatuses.Add(new AdditionalStatus(ErrorLevel.Waring,
							Resources.FileConfiguration_DeviceOfflineWarning));
						return discoveredDevice;
					}
				}
			}

			return discoveredDevice;
		}
	}
}
