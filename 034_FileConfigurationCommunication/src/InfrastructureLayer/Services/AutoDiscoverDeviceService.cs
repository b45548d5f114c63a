/*
 * Loads one device configuration, builds a device from it using serial-port settings taken from
 * the shared protocol view model, and asks that device whether it answers auto-detection.
 * DiscoverAsync returns null when the configuration cannot be loaded or the device does not
 * answer. Otherwise the device is returned marked online, and also marked as conflicting when the
 * status is a tree mismatch. The port settings are read from the view model on every call, so they
 * reflect the user's current selections.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Configurer.CommonObjects.CommunicationClasses;
using CommonFileConfigurationCommunication.ViewModels;
using CommunicationsUiControls.ViewModels;
using Configurer.CommonObjects.ProjectClasses;
using CommonFileConfigurationCommunication.Communications;
using System.Collections.Generic;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.DeviceInfoClasses;
using CommonFileConfigurationCommunication.Factories;
using FileConfigurationCommunication.ApplicationLayer.Interfaces;

namespace FileConfigurationCommunication.InfrastructureLayer.Services;

internal class AutoDiscoverDeviceService
{
	private readonly CommonProtocolViewModel _commonProtocolViewModel;
	private readonly ILoadDeviceConfiguration _loadDeviceConfigurationService;

	public AutoDiscoverDeviceService(CommonProtocolViewModel commonProtocolViewModel,
		ILoadDeviceConfiguration loadDeviceConfigurationService)
	{
		_commonProtocolViewModel = commonProtocolViewModel ??
		                           throw new ArgumentNullException(nameof(commonProtocolViewModel));
		_loadDeviceConfigurationService = loadDeviceConfigurationService ??
		                                  throw new ArgumentNullException(nameof(loadDeviceConfigurationService));
	}

	public async Task<Device?> DiscoverAsync(DeviceConfigurationViewModel deviceConfiguration,
		CommunicationChannel channel, string deviceAddress, CancellationToken cancellationToken)
	{
		var loadedConfiguration =
			await _loadDeviceConfigurationService.LoadConfigurationAsync(deviceConfiguration, cancellationToken);

		if (loadedConfiguration == null)
		{
			return null;
		}

		var settings = CreateCommunicationSettings(channel, deviceAddress);

		List<AdditionalStatus> deviceStatuses = [];

		var selectedDevice = DeviceFactory.CreateDevice(loadedConfiguration, settings, deviceStatuses, deviceConfiguration.Category);

		var deviceStatus = await selectedDevice.DeviceCommunication.CheckIsAutoDetected();

		switch (deviceStatus)
		{
			case DeviceOnlineStatus.Offline:
				return null;
			case DeviceOnlineStatus.Online:
				selectedDevice.IsDeviceOnline = true;
				return selectedDevice;
			// The device answered but reports a mismatch, so it is kept and flagged as conflicting
			// rather than dropped; callers can then warn instead of ignoring it.
			case DeviceOnlineStatus.OnlineTreeMismatch:
				selectedDevice.IsDeviceOnline = true;
				selectedDevice.IsDeviceConflict = true;
				return selectedDevice;
			// Any other status value is handled like Offline.
			default:
				return null;
		}
	}

	private SerialPortDeviceCommunicationSettings CreateCommunicationSettings(CommunicationChannel channel,
		string deviceAddress)
	{
		// Each SelectedValue! assumes the setting has a selection, and a null selection throws
		// here; the channel cast throws InvalidCastException for any channel that is not a
		// SerialPortChannel.
		return new SerialPortDeviceCommunicationSettings(deviceAddress,
			(int)_commonProtocolViewModel.SpeedSettings.SelectedValue!.Value,
			(System.IO.Ports.Parity)_commonProtocolViewModel.ParitySettings.SelectedValue!.Value,
			(int)_commonProtocolViewModel.DataBitsSettings.SelectedValue!.Value,
			(System.IO.Ports.StopBits)_commonProtocolViewModel.StopBitSettings.SelectedValue!.Value,
			((SerialPortChannel)channel).PortName);
	}
}
