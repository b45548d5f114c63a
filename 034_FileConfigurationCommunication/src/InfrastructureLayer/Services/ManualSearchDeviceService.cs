/*
 * Manually searches for a device on a serial channel at a given address, using the configuration
 * selected in the view model. It loads and builds the device, confirms it is online, and when a
 * versions JSON exists it may swap the device for one matching the firmware through
 * DiscoverValidVersionDeviceService. It then reads parameters and attributes through
 * ReadDeviceService and adds a warning when any read fails. For TRM Modbus devices, it finally
 * rejects firmware whose major version no mapping lists. Any failure along the way returns null.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Adjustment.CommonCommunication.Communications;
using CommonFileConfigurationCommunication.Communications;
using CommonFileConfigurationCommunication.Options;
using CommonFileConfigurationCommunication.ViewModels;
using Jalmenex.Configuration;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.DeviceInfoClasses;
using Configurer.CommonObjects.ProjectClasses;
using FileConfigurationCommunication.ApplicationLayer.Interfaces;
using FileConfigurationCommunication.ApplicationLayer.Services;
using FileConfigurationCommunication.InfrastructureLayer.ConfigurationVersions;
using Jalmenex.Common.Tools.Logging;
using FenleLix.Localization.Properties;

namespace FileConfigurationCommunication.InfrastructureLayer.Services
{
	/// <summary>
	/// 	Сервис для поиска устройств(ручного).
	/// </summary>
	internal class ManualSearchDeviceService
	{
		private readonly CommonProtocolViewModel _commonProtocolViewModel;
		private readonly ILoadDeviceConfiguration _loadDeviceConfigurationService;
		private readonly ConstructDeviceService _constructDeviceService;
		private readonly ReadDeviceService _readDeviceService;
		private readonly DiscoverValidVersionDeviceService _discoverValidVersionDeviceService;

		public ManualSearchDeviceService(CommonProtocolViewModel commonProtocolViewModel,
			ILoadDeviceConfiguration loadDeviceConfigurationService,
			ConstructDeviceService constructDeviceService,
			ReadDeviceService readDeviceService,
			DiscoverValidVersionDeviceService discoverValidVersionDeviceService)
		{
			_commonProtocolViewModel = commonProtocolViewModel ?? throw new ArgumentNullException(nameof(commonProtocolViewModel));
			_loadDeviceConfigurationService = loadDeviceConfigurationService ?? throw new ArgumentNullException(nameof(loadDeviceConfigurationService));
			_constructDeviceService = constructDeviceService ?? throw new ArgumentNullException(nameof(constructDeviceService));
			_readDeviceService = readDeviceService ?? throw new ArgumentNullException(nameof(readDeviceService));
			_discoverValidVersionDeviceService = discoverValidVersionDeviceService ?? throw new ArgumentNullException(nameof(discoverValidVersionDeviceService));
		}


		/// <summary>
		/// 	Поиск устройства.
		/// </summary>
		/// <param name="channel">канал коммуникации.</param>
		/// <param name="deviceAddress">Адрес устройства.</param>
		/// <param name="cancellationToken">Токен об отмене.</param>
		/// <returns>Найденное устройство. Вернет <see langword="null"/> в случае каких-либо проблем с данными при создании неполноценного устройства и отсутствия связи с ним.</returns>
		public async Task<Device> FindDeviceAsync(CommunicationChannel channel, string deviceAddress,
			CancellationToken cancellationToken)
		{
			// The processor reads the versions JSON beside the selected configuration path once,
			// here, and is reused for both the discovery and the major-version check.
			var deviceVersionsProcessor =
				new DeviceVersionsProcessor(_commonProtocolViewModel.SelectedConfigurationToAdd.ConfigurationPath);
			var additionalStatuses = new List<AdditionalStatus>();
			// Throws InvalidCastException if the channel is not a SerialPortChannel.
			var communicationSettings = CreateCommunicationSettings(channel, deviceAddress);
			
			var deviceConfiguration = await _loadDeviceConfigurationService.LoadConfigurationAsync(
				_commonProtocolViewModel.SelectedConfigurationToAdd, cancellationToken);
			// A load failure has already been logged by the loader, and it ends the search with
			// null.
			if (deviceConfiguration == null)
			{
				return null;
			}
			var selectedDevice = _constructDeviceService.ConstructDeviceFromConfiguration(deviceConfiguration,
				_commonProtocolViewModel.SelectedConfigurationToAdd.Category,
				_commonProtocolViewModel.SelectedConfigurationToAdd.Name, communicationSettings, additionalStatuses);

			var onlineStatus = await selectedDevice.DeviceCommunication.CheckIsOnline();
			// An offline device is dropped here, before any statuses are recorded.
			if (onlineStatus == DeviceOnlineStatus.Offline)
			{
				return null;
			}

				selectedDevice.IsDeviceOnline = true;

            if (selectedDevice.IsDeviceOnline)
            {
                // On a tree mismatch the device is returned with a warning and without version
                // discovery or reading.
                selectedDevice.IsDeviceConflict = onlineStatus == DeviceOnlineStatus.OnlineTreeMismatch;
                if (selectedDevice.IsDeviceConflict)
                {
                    additionalStatuses.Add(new AdditionalStatus(ErrorLevel.Waring,
                        Resources.FileConfiguration_ConflictDetectOnSearch));
                }
                else
                {
                    // Discovery runs only when the JSON file exists and the device has a readable
                    // version parameter; otherwise the selected device is kept as built. A
                    // replacement device from discovery may be offline and is read anyway.
                    if (deviceVersionsProcessor.AreManyVersions)
                    {
                        if (selectedDevice.AllDeviceParameters.Any(par => (par.AccessRights == AccessRights.Read ||
                                                                           par.AccessRights == AccessRights.ReadWrite) &&
                                                                          par.CommunicationParameters != null &&
                                                                          par.Options.Any(option =>
                                                                              option is VersionInfoOption)))
                        {
                            // May return null when the version read yields nothing or no
                            // matching configuration loads; the search then returns null.
                            selectedDevice = await _discoverValidVersionDeviceService.DiscoverDevice(selectedDevice,
                                _commonProtocolViewModel.SelectedConfigurationToAdd,
                                communicationSettings, deviceVersionsProcessor, cancellationToken);
                            if (selectedDevice == null)
                            {
                                return null;
                            }
                        }
                    }

                    // Parameters are read before attributes. Failures are not errors: they only
                    // add a warning to the device's own Statuses.
                    var parametersReadingResult = await _readDeviceService.ReadParameters(selectedDevice);
                    var attributesReadingResult = await _readDeviceService.ReadAttributes(selectedDevice);
                    if ((parametersReadingResult.FailedParameters != null &&
                         parametersReadingResult.FailedParameters.Any()) ||
                        (parametersReadingResult.FailedOutOfRangeParameters != null &&
                         parametersReadingResult.FailedOutOfRangeParameters.Any()) ||
                        (attributesReadingResult.FailedAttributes != null &&
                         attributesReadingResult.FailedAttributes.Any()))
                    {
                        selectedDevice.Statuses.Add(new AdditionalStatus(ErrorLevel.Waring,
                            Resources.FileConfiguration_PartialReadFailOnSearch));
                    }

                    // The major-version gate applies only to Modbus devices and only when the
                    // mapping file was parsed.
                    if (selectedDevice.DeviceCommunication is DeviceModbusCommunication &&
                        deviceVersionsProcessor.Versions != null)
                    {
                        if (selectedDevice.DeviceName.IsTrmDeviceName() &&
                            selectedDevice.AllDeviceParameters.Any(p => p.Options.Any(o => o is VersionInfoOption)))
                        {
                            // The condition above ensures a parameter with a
                            // VersionInfoOption exists.
                            var fwVersion = selectedDevice.AllDeviceParameters.First(p =>
                                    p.Options.Any(o => o is VersionInfoOption))
                                .Value;
                            // Only the major part is compared. For example, a device firmware
                            // normalized to 2.5 has major 2, and it passes if any mapping's
                            // firmware has major 2, such as 2.0.
                            int deviceMajorVersion = fwVersion.ToString().NormalizeFirmwareVersion().Major;
                            // Any: at least one mapping must share the device firmware's major
                            // version, otherwise the device is rejected with null.
                            bool isCurrentFirmwareVersionPresent =
                                deviceVersionsProcessor.Versions.VersionsMappings.Any(vm =>
                                {
                                    int versionMajor = vm.FirmwareVersion.NormalizeFirmwareVersion().Major;
                                    return deviceMajorVersion == versionMajor;
                                });
                            if (deviceVersionsProcessor.Versions != null && !isCurrentFirmwareVersionPresent)
                            {
                                return null;
                            }
                        }
                    }
                }
            }
			else
            {
                JalmenexLogging.LogDebugMessage(typeof(ManualSearchDeviceService), nameof(FindDeviceAsync), string.Empty, "Device is offline");
				additionalStatuses.Add(new AdditionalStatus(ErrorLevel.Waring,
					Resources.FileConfiguration_DeviceOfflineWarning));
			}
           
            return selectedDevice;
		}

		/// <summary>
		/// Builds serial settings from the speed, parity, data-bit and stop-bit selections in the
		/// view model, each cast from its selected value, plus the channel's port name.
		/// </summary>
		private SerialPortDeviceCommunicationSettings CreateCommunicationSettings(CommunicationChannel channel, string deviceAddress) => 
			new SerialPortDeviceCommunicationSettings(deviceAddress, (int) _commonProtocolViewModel.SpeedSettings.SelectedValue.Value,
				(Parity) _commonProtocolViewModel.ParitySettings.SelectedValue.Value, (int) _commonProtocolViewModel.DataBitsSettings.SelectedValue.Value,
				(StopBits) _commonProtocolViewModel.StopBitSettings.SelectedValue.Value, ((SerialPortChannel) channel).PortName);
	}
}
