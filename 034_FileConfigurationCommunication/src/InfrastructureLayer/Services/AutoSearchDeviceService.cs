/*
 * Looks for a single device at one address on a serial channel by trying the known device
 * configurations one after another. For each configuration, AutoDiscoverDeviceService decides
 * whether the device answers. FindDeviceOfValidVersionAsync then narrows an online result to a
 * matching configuration version, reads its parameters and attributes, and attaches warning
 * statuses. The search does not stop at the first hit: every online candidate is processed, and
 * the first non-null result in configuration order is returned. Cancellation ends the loop early.
 */
using System.Threading;
using System.Threading.Tasks;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ProjectClasses;
using CommonFileConfigurationCommunication.Factories;
using Configurer.CommonObjects.ConfigurationClasses;
using Jalmenex.Common.Tools.Logging;
using System.Collections.Generic;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.DeviceInfoClasses;
using Jalmenex.Configuration;
using FenleLix.Localization.Properties;
using System;
using System.Linq;
using Adjustment.CommonCommunication.Communications;
using CommonFileConfigurationCommunication.Communications;
using CommunicationsUiControls.ViewModels;
using CommonFileConfigurationCommunication.ViewModels;
using FileConfigurationCommunication.InfrastructureLayer.ConfigurationVersions;

namespace FileConfigurationCommunication.InfrastructureLayer.Services;

internal class AutoSearchDeviceService
{
	private readonly CommonProtocolViewModel _commonProtocolViewModel;
	private readonly AutoDiscoverDeviceService _autoDiscoverDeviceService;
	private readonly ReadDeviceService _readDeviceService;
	private readonly DiscoverValidVersionDeviceService _discoverValidVersionDeviceService;

	public AutoSearchDeviceService(CommonProtocolViewModel commonProtocolViewModel,
		AutoDiscoverDeviceService autoDiscoverDeviceService, ReadDeviceService readDeviceService,
		DiscoverValidVersionDeviceService discoverValidVersionDeviceService)
	{
		_commonProtocolViewModel = commonProtocolViewModel ??
								   throw new ArgumentNullException(nameof(commonProtocolViewModel));
		_autoDiscoverDeviceService = autoDiscoverDeviceService ??
									 throw new ArgumentNullException(nameof(autoDiscoverDeviceService));
		_readDeviceService = readDeviceService ??
							 throw new ArgumentNullException(nameof(readDeviceService));
		_discoverValidVersionDeviceService = discoverValidVersionDeviceService ??
											 throw new ArgumentNullException(nameof(discoverValidVersionDeviceService));
	}

	public async Task<Device?> FindDeviceAsync(CommunicationChannel channel, string deviceAddress, CancellationToken cancellationToken)
	{
		JalmenexLogging.LogInfoMessage(GetType(), nameof (FindDeviceAsync), (string?)null,
			"Started devices auto searching...");

		// Keeps one configuration per name, the one that comes last in DeviceConfigs; for example
		// A, B, A' yields A' and then B, because groups keep the order in which each name first
		// appears.
		var deviceConfigurationsVms = _commonProtocolViewModel.DeviceConfigs
			.GroupBy(devConf => devConf.Name)
			.Select(group => group.Last());

		List<Device> devices = [];
		foreach (var configuration in deviceConfigurationsVms)
		{
			// Cancellation is only checked between configurations; a discovery already running
			// receives the token itself.
			if (cancellationToken.IsCancellationRequested)
			{
				break;
			}

			var discoveredDevice = await _autoDiscoverDeviceService.DiscoverAsync(configuration, channel, deviceAddress, cancellationToken);
			// Null results and devices that are not online are skipped without logging.
			if (discoveredDevice is { IsDeviceOnline: true })
			{
				JalmenexLogging.LogInfoMessage(GetType(), nameof(FindDeviceAsync),
					(string?)null,
					$"Device online found: {discoveredDevice.DeviceName}");

				// A null from the version check is still added, which is why the result below
				// filters out nulls.
				devices.Add(await FindDeviceOfValidVersionAsync(discoveredDevice, configuration, channel, deviceAddress, cancellationToken));
			}
		}

		// Null when no configuration produced an accepted device.
		return devices.FirstOrDefault(d => d != null);
	}

	/// <summary>
	/// Returns the device with warnings added, possibly replaced by a device built for another
	/// configuration version, or null when the version checks reject it.
	/// </summary>
	private async Task<Device?> FindDeviceOfValidVersionAsync(Device discoveredDevice, DeviceConfigurationViewModel deviceConfiguration, CommunicationChannel channel, string deviceAddress,
		CancellationToken cancellationToken)
	{
		JalmenexLogging.LogInfoMessage(GetType(), nameof (FindDeviceOfValidVersionAsync),
			(string?)null,
			"Searching configuration for device: " + discoveredDevice.DeviceName);
		
		// A conflicting device gets only this warning; no version search, reading or firmware
		// check is done for it.
		if (discoveredDevice.IsDeviceConflict)
		{
			discoveredDevice.Statuses.Add(
				new AdditionalStatus(ErrorLevel.Waring, Resources.FileConfiguration_ConflictDetectOnSearch));
		}
		else
		{
			var deviceVersionsProcessor = new DeviceVersionsProcessor(deviceConfiguration.ConfigurationPath);

			var settings = CreateCommunicationSettings(channel, deviceAddress);

			if (deviceVersionsProcessor.AreManyVersions)
			{
				// A version search is attempted only when the configuration has several versions
				// and the device has a readable parameter with communication parameters that
				// carries VersionInfoOption; otherwise the device is kept as discovered.
				var hasVersionInfoParameter = discoveredDevice.AllDeviceParameters.Any(par => par is
					{ AccessRights: AccessRights.Read or AccessRights.ReadWrite, CommunicationParameters: not null } &&
					par.Options.Any(option => option is CommonFileConfigurationCommunication.Options.VersionInfoOption));

				if (hasVersionInfoParameter)
				{
					// This may replace discoveredDevice with another instance; null means no
					// version matched, and the configuration is rejected.
					discoveredDevice = await _discoverValidVersionDeviceService.DiscoverDevice(discoveredDevice, deviceConfiguration, settings, deviceVersionsProcessor, cancellationToken);
					if (discoveredDevice == null)
					{
						return null;
					}
				}
			}

			// Both reads always run; any failed parameter, out-of-range parameter or failed
			// attribute adds a single partial-read warning, and the device is still returned.
			var parametersReadingResult = await _readDeviceService.ReadParameters(discoveredDevice);

			var attributesReadingResult = await _readDeviceService.ReadAttributes(discoveredDevice);

			if (parametersReadingResult.FailedParameters is { Count: > 0 } ||
				parametersReadingResult.FailedOutOfRangeParameters is { Count: > 0 } ||
				attributesReadingResult.FailedAttributes is { Count: > 0 })
			{
				discoveredDevice.Statuses.Add(new AdditionalStatus(ErrorLevel.Waring,
					Resources.FileConfiguration_PartialReadFailOnSearch));
			}
			
			// The firmware major-version check applies only to Modbus devices whose name passes
			// IsTrmDeviceName, whose configuration has version mappings, and which expose a
			// version-info parameter.
			if (discoveredDevice.DeviceCommunication is DeviceModbusCommunication && deviceVersionsProcessor.Versions != null && discoveredDevice.DeviceName!.IsTrmDeviceName() &&
				discoveredDevice.AllDeviceParameters.Any(p => p.Options.Any(o => o is CommonFileConfigurationCommunication.Options.VersionInfoOption)))
			{
				// The condition above ensures a parameter carrying the version info option exists.
				var firmwareVersion = discoveredDevice.AllDeviceParameters.First(p => 
					p.Options.Any(o => o is CommonFileConfigurationCommunication.Options.VersionInfoOption))
					.Value;
				
				// The parameter value is turned into text and normalized, and only Major is
				// compared; Value! and ToString()! assume the value was read.
				var realDeviceMajorVersion = firmwareVersion!.ToString()!.NormalizeFirmwareVersion().Major;

				// At least one mapped firmware version must share the device's major version,
				// otherwise this configuration is rejected. For example, device 2.x against mappings
				// 3.0 and 4.1 gives null.
				var isLoadedConfigurationMajorAndMinorVersionValid = deviceVersionsProcessor.Versions.VersionsMappings.Any(vm =>
				{
					var loadedConfigurationMajorVersion = vm.FirmwareVersion.NormalizeFirmwareVersion().Major;
					return realDeviceMajorVersion == loadedConfigurationMajorVersion;
				});
				
				if (deviceVersionsProcessor.Versions != null && !isLoadedConfigurationMajorAndMinorVersionValid)
				{
					return null;
				}
			}
		}

		// Conflicting devices also reach this point, carrying only their conflict warning.
		return discoveredDevice;
	}

	/// <summary>
	/// Built the same way as in AutoDiscoverDeviceService, from the view model's current
	/// selections.
	/// </summary>
	private SerialPortDeviceCommunicationSettings CreateCommunicationSettings(CommunicationChannel channel,
		string deviceAddress)
	{
		return new SerialPortDeviceCommunicationSettings(deviceAddress,
			(int)_commonProtocolViewModel.SpeedSettings.SelectedValue!.Value,
			(System.IO.Ports.Parity)_commonProtocolViewModel.ParitySettings.SelectedValue!.Value,
			(int)_commonProtocolViewModel.DataBitsSettings.SelectedValue!.Value,
			(System.IO.Ports.StopBits)_commonProtocolViewModel.StopBitSettings.SelectedValue!.Value,
			((SerialPortChannel)channel).PortName);
	}
}
