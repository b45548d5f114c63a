/*
 * Runs one device through a firmware update and shows each stage by setting flags and texts on its
 * DeviceInUpdateViewModel. UploadFirmware calls the stages in a fixed order: apply the chosen
 * update data to the device's firmware service, pick a firmware source, back up the device, flash,
 * reboot, ping, and then swap in a new device view model. It then pastes the backed-up settings
 * onto that new model. A stage that fails writes its own error text and returns false, which ends
 * the chain, and exceptions are turned into a generic error text at the top. The shared
 * DeviceBackuper holds the pre-update copy, keyed by device id, that ReplaceDevice reads back at
 * the end.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Jalmenex.Common.Tools.Logging;
using CommonFileConfigurationCommunication.Services.Firmware;
using CommonMxCommunication.Communications;
using Configurer.CommonObjects.Exceptions;
using DevExpress.Mvvm;
using Microsoft.CSharp.RuntimeBinder;
using BrandResources = FenleLix.Brand.Properties.Resources;
using FenleLix.Localization.Properties;
using FenleLix.ApplicationLayer;
using FenleLix.ApplicationLayer.FirmwareUpdateData;
using FenleLix.FirmwareAutoUpdateModels;
using FenleLix.Messages;
using FenleLix.ViewModels;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.ProjectClasses;
using Configurer.CommonObjects.Services;
using Configurer.CommonObjects.Firmware;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.DeviceInfoClasses;
using Configurer.CommonObjects.Services.FirmwareServices;
using System.IO;

namespace FenleLix.InfrastructureLayer.Adapters.Presenters
{
    public class FirmwareDevicesProgressManager
    {
        /// <summary>
        /// Used when the device's AlgorithmGroup is empty. Matching uses EndsWith without a dot, so
        /// any file name ending in these letters qualifies.
        /// </summary>
        private const string BuildInFirmwareFileExtension = "fw";
        private const string FirmwareProgramFileExtension = "exe";

        /// <summary>
        /// Used to drop updated devices from the pending list, to refresh the selection, and to
        /// build the replace helper.
        /// </summary>
        private readonly MainWindowViewModel _mainWindowViewModel;
        /// <summary>
        /// Stores device copies taken before flashing, keyed by device id, so their settings can be
        /// pasted back after replacement.
        /// </summary>
        private readonly DeviceBackuper _deviceBackuper;
        private readonly IDevicePasteHelperFactory _devicePasteHelperFactory;
        private readonly IDeviceReplaceHelperFactory _deviceReplaceHelperFactory;

        /// <summary>
        /// The other three arguments are null-checked here, but mainWindowViewModel is not, so a
        /// null one only fails when it is first used.
        /// </summary>
        public FirmwareDevicesProgressManager(
            MainWindowViewModel mainWindowViewModel,
            DeviceBackuper deviceBackuper,
            IDevicePasteHelperFactory devicePasteHelperFactory,
            IDeviceReplaceHelperFactory deviceReplaceHelperFactory)
        {
            _mainWindowViewModel = mainWindowViewModel;
            _deviceBackuper = deviceBackuper ?? throw new ArgumentNullException(nameof(deviceBackuper));
            _devicePasteHelperFactory = devicePasteHelperFactory ?? throw new ArgumentNullException(nameof(devicePasteHelperFactory));
            _deviceReplaceHelperFactory = deviceReplaceHelperFactory ?? throw new ArgumentNullException(nameof(deviceReplaceHelperFactory));
        }

        public async Task UploadFirmware(DeviceInUpdateViewModel device, IFirmwareUpdateData firmwareUpdateData)
        {
            try
            {
                // Clears the flags left by any earlier run before the new one starts.
                device.IsProgressVisible = true;
                device.IsUpdatingCompletedVisible = false;
                device.IsUpdatingError = false;
                device.IsDeviceBusy = true;
                // Must come before the source selection below, because that selection checks the
                // SelectedFirmware and FilePath values this call may set.
                await UpdateContentData(device.DeviceViewModel.Device, firmwareUpdateData);

                var service = device.DeviceViewModel.Device.DeviceCommunication.GetService<IFirmwareUpdateService>();
                // The runtime type of the service chooses the branch: the local service goes
                // through the content/category path, and any other service goes through the
                // file-path path.
                if (service is FirmwareLocalUpdateService)
                {
                    await SelectFirmwareFilePathForFileConfigurationProtocol(device, service);
                }
                else
                {
                    SelectFirmwareFilePathForAutoDetectionProtocol(device, service);
                }

                // A backup is taken only if none exists for this id, so a repeated run keeps the
                // first stored copy.
                if (!IsDeviceBackuped(device.DeviceViewModel.Device))
                {
                    BackupDevice(device.DeviceViewModel.Device);
                }

                // Each early return still runs the finally block, and the stage's own error text
                // stays on the view model.
                if (!await UpdateDevice(device, service))
                {
                    return;
                }

                if (!await RebootDevice(device))
                {
                    return;
                }

                if (!await PingDevice(device))
                {
                    return;
                }

                // ReplaceDevice reports failure only through the view model, so the selection
                // refresh below runs either way.
                await ReplaceDevice(device);

                _mainWindowViewModel.UpdateSelectedDevices();
            }
            catch (TimeoutException)
            {
                // Timeouts get the generic error text but are not logged.
                device.IsUpdatingError = true;
                device.UpdatingResult = Resources.FirmwareAutoUpdate_UpdatingError;
                device.TextOnError = Resources.FirmwareAutoUpdate_UpdatingErrorHelp;
            }
            catch (DeviceOfflineException error)
            {
                device.IsUpdatingError = true;
                device.UpdatingResult = Resources.FirmwareAutoUpdate_UpdatingError;
                device.TextOnError = Resources.FirmwareAutoUpdate_UpdatingErrorHelp;
                // An offline message is sent only if the device is still marked online, so an
                // offline state is not announced twice.
                if (device.DeviceViewModel.Device.IsDeviceOnline)
                {
                    Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(error.DeviceAddress, false));
                }
                device.DeviceViewModel.Device.IsDeviceConflict = false;
            }
            catch (DeviceConflictException error)
            {
                device.IsUpdatingError = true;
                device.UpdatingResult = Resources.FirmwareAutoUpdate_UpdatingError;
                device.TextOnError = Resources.FirmwareAutoUpdate_UpdatingErrorHelp;
                // A conflict on a device marked offline first marks it online again. Otherwise the
                // conflicting address and id are broadcast.
                if (!device.DeviceViewModel.Device.IsDeviceOnline)
                {
                    Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(device.DeviceViewModel.Device.DeviceCommunication.Address, true));
                }
                else
                {
                    Messenger.Default.Send(new DeviceConflictStatusChangeMessage(error.DeviceAddress, error.DeviceId));
                }
            }
            catch (Exception e)
            {
                device.IsUpdatingError = true;
                device.UpdatingResult = Resources.FirmwareAutoUpdate_UpdatingError;
                device.TextOnError = Resources.FirmwareAutoUpdate_UpdatingErrorHelp;
                // Any other failure is logged under this method's name with the device name as
                // context.
                JalmenexLogging.LogErrorException(typeof(FirmwareDevicesProgressManager), nameof(UploadFirmware), device.DeviceViewModel.Device.DeviceName, e, "");
            }
            finally
            {
                // Runs for every outcome, including early returns, so the busy state and progress
                // always reset and the result panel is always shown.
                device.IsDeviceBusy = false;
                device.Progress = 0;
                device.IsProgressVisible = false;
                device.IsUpdatingCompletedVisible = true;
            }
        }

        /// <summary>
        /// Prepares the local update service. If no firmware category is set yet, it asks the
        /// device for its category and selects the checked entry under the highest version key. For
        /// example, with keys 1.2 and 2.0, it takes the first checked file of 2.0, or null if none
        /// there is checked.
        /// </summary>
        private static async Task SelectFirmwareFilePathForFileConfigurationProtocol(DeviceInUpdateViewModel device, IFirmwareUpdateService service)
        {
            if (service.ContentFirmwareUpdate == null)
            {
                FirmwareContentFile selectedFile = new FirmwareContentFile("", (device.DeviceViewModel.PackageToUpdate as LocalPackage).PackagePath, true);
                service.ContentFirmwareUpdate.SelectedFirmware = selectedFile;
            }

            if (string.IsNullOrEmpty(service.ContentFirmwareUpdate.FirmwareCategory))
            {
                DeviceInfoData deviceInfo = await device.DeviceViewModel.Device.DeviceCommunication.GetService<IFirmwareAutoUpdateService>().GetDeviceInfo(device.DeviceViewModel.Device);
                service.ContentFirmwareUpdate.FirmwareCategory = deviceInfo.Category;
                service.ContentFirmwareUpdate.SelectedFirmware = service.ContentFirmwareUpdate.FirmwaresDict[service.ContentFirmwareUpdate.FirmwaresDict.Keys.Max()].FirstOrDefault(e => e.IsChecked);
            }
        }
        
        /// <summary>
        /// Chooses a firmware source in priority order: an already selected content firmware, then
        /// an explicit file path, then a file found beside the package. If none of these applies,
        /// nothing is set.
        /// </summary>
        private static void SelectFirmwareFilePathForAutoDetectionProtocol(DeviceInUpdateViewModel device, IFirmwareUpdateService service)
        {
            bool IsUpdatingFromSelectedConfiguration() => service.ContentFirmwareUpdate?.SelectedFirmware != null;
            bool IsUpdatingFromSelectedFile(string filePath) => !string.IsNullOrEmpty(filePath);
            bool IsUpdatingFromNugetPackage() => device.DeviceViewModel.PackageToUpdate != null;

            void SelectFilePathFromNugetPackage(IFirmwareFileUpdate fileService)
            {
                // An empty AlgorithmGroup picks "fw", and anything else picks "exe".
                var firmwareFileExtension = string.IsNullOrEmpty(((MxDeviceCommunication)device.DeviceViewModel.Device.DeviceCommunication).AlgorithmGroup)
                    ? BuildInFirmwareFileExtension
                    : FirmwareProgramFileExtension;
                // Only the top level of the package's folder is scanned. The first matching file
                // in enumeration order wins, and FilePath becomes null if nothing matches.
                var firmwareFilePath = Directory
                    .EnumerateFiles(Path.GetDirectoryName(((LocalPackage)device.DeviceViewModel.PackageToUpdate).PackagePath))
                    .FirstOrDefault(file => file.EndsWith(firmwareFileExtension));
                fileService.FilePath = firmwareFilePath;
            }

            // An earlier choice, made either by UpdateContentData or by the user, wins over the
            // package fallback.
            if (IsUpdatingFromSelectedConfiguration() || IsUpdatingFromSelectedFile(service.FileFirmwareUpdate.FilePath)) return;

            if (IsUpdatingFromNugetPackage()) SelectFilePathFromNugetPackage(service.FileFirmwareUpdate);
        }

        /// <summary>
        /// The dynamic cast picks the When overload that matches the runtime type of
        /// firmwareUpdateData. A type with no matching overload raises RuntimeBinderException,
        /// which is swallowed, leaving the service state unchanged.
        /// </summary>
        private async Task UpdateContentData(Device device, IFirmwareUpdateData firmwareUpdateData)
        {
            try
            {
                await When(device, (dynamic)firmwareUpdateData);
            }
            catch (RuntimeBinderException)
            {
            }
        }

        private Task When(Device device, FirmwareContentData firmwareUpdateData)
        {
            // Applies the firmware content and version carried by the update data to the content
            // service.
            device.DeviceCommunication.GetService<IFirmwareUpdateService>().ContentFirmwareUpdate.ChangeSelectedFirmwareToUpdate(firmwareUpdateData.FirmwareContent, firmwareUpdateData.Version);
            return Task.FromResult(true);
        }

        private Task When(Device device, FirmwareFilePathData firmwareUpdateData)
        {
            // Sets the explicit file path, which SelectFirmwareFilePathForAutoDetectionProtocol
            // then treats as already chosen.
            device.DeviceCommunication.GetService<IFirmwareUpdateService>().FileFirmwareUpdate.FilePath = firmwareUpdateData.FilePath;
            return Task.FromResult(true);
        }

        private async Task When(Device device, FirmwareHighestVersionData firmwareUpdateData)
        {
            var contentService = device.DeviceCommunication.GetService<IFirmwareUpdateService>().ContentFirmwareUpdate;
            // The category has to be set from the device before FirmwaresDict is read, because the
            // dictionary is read only after it.
            DeviceInfoData deviceInfo = await device.DeviceCommunication.GetService<IFirmwareAutoUpdateService>().GetDeviceInfo(device);
            contentService.FirmwareCategory = deviceInfo.Category;
            // Unlike the local-service branch, this also records the highest version as
            // SelectedVersion before picking its checked file.
            contentService.SelectedVersion = contentService.FirmwaresDict.Keys.Max();
            contentService.SelectedFirmware = contentService.FirmwaresDict[contentService.FirmwaresDict.Keys.Max()].FirstOrDefault(e => e.IsChecked);
        }

        /// <summary>
        /// Blank data changes nothing, and it still gets an overload so dynamic dispatch finds a
        /// match.
        /// </summary>
        private Task When(Device _, FirmwareBlankData __)
        {
            return Task.FromResult(true);
        }

        private bool IsDeviceBackuped(Device device)
        {
            return _deviceBackuper.Contains(device.Id);
        }

        private void BackupDevice(Device device)
        {
            _deviceBackuper.AddDevice(device);
        }

        private async Task<bool> UpdateDevice(DeviceInUpdateViewModel device, IFirmwareUpdateService service)
        {
            // Progress is reported through the device's ProgressReporter. On success the view
            // switches to the pinging stage, and the device is marked as having no new firmware.
            // It is also removed from the main window's pending list and announced as online.
            if (await service.UpdateFirmware(device.ProgressReporter))
            {
                device.IsProgressVisible = false;
                device.IsPinging = true;
                device.DeviceViewModel.IsNewFirmwareAvailable = false;
                device.IsUpdatingCompletedVisible = true;
                device.UpdatingResult = Resources.FirmwareAutoUpdate_Pinging;
                device.IsUpdatingSuccess = true;
                _mainWindowViewModel.ExcludeUpdatedDevice(device.DeviceViewModel);
                Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(device.DeviceViewModel.Device.DeviceCommunication.Address, true));
            }
            else
            {
                device.IsProgressVisible = false;
                device.IsUpdatingCompletedVisible = true;
                device.UpdatingResult = Resources.FirmwareAutoUpdate_UpdatingError;
                device.TextOnError = Resources.FirmwareAutoUpdate_UpdatingErrorHelp;
                device.IsUpdatingError = true;
                return false;
            }

            return true;
        }

        private static async Task<bool> RebootDevice(DeviceInUpdateViewModel device)
        {
            // Waits a fixed 10 seconds before any reboot attempt, even when the device has no
            // reboot service.
            await Task.Delay(TimeSpan.FromSeconds(10));

            // A device without a reboot service counts as rebooted.
            if (device.DeviceViewModel.Device.DeviceCommunication.GetService<IRebootService>() == null) return true;

            try
            {
                await device.DeviceViewModel.Device.DeviceCommunication.GetService<IRebootService>().Reboot(device.DeviceViewModel.Device.DeviceCommunication);
            }
            catch (Exception)
            {
                device.UpdatingResult = Resources.FirmwareAutoUpdate_RebootingError;
                device.TextOnError = string.Format(Resources.FirmwareAutoUpdate_RebootingErrorHelp, BrandResources.AppName);
                device.IsUpdatingError = true;
                device.IsPinging = false;
                return false;
            }
            return true;
        }

        private async Task<bool> PingDevice(DeviceInUpdateViewModel device)
        {
            // If the ping fails, the pinging-error text is shown with the app name placed twice
            // into the help format.
            if (!await Ping(device.DeviceViewModel.Device.DeviceCommunication))
            {
                device.UpdatingResult = Resources.FirmwareAutoUpdate_PingingError;
                device.TextOnError = string.Format(Resources.FirmwareAutoUpdate_PingingErrorHelp, BrandResources.AppName, BrandResources.AppName);
                device.IsUpdatingError = true;
                device.IsPinging = false;
                return false;
            }

            device.IsPinging = false;
            return true;
        }

        /// <summary>
        /// Only MxDeviceCommunication devices are pinged, and every other kind passes at once. Mx
        /// devices wait 5 more seconds first, so with the reboot delay at least 15 seconds pass
        /// after flashing.
        /// </summary>
        private static async Task<bool> Ping(IDeviceCommunication deviceCommunication)
        {
            if (!(deviceCommunication is MxDeviceCommunication)) return true;

            await Task.Delay(TimeSpan.FromSeconds(5));
            return await deviceCommunication.Ping(System.Threading.CancellationToken.None);
        }

        private async Task ReplaceDevice(DeviceInUpdateViewModel device)
        {
            // The old id is saved first because the view model is swapped below, and the backup is
            // stored under this id.
            var oldDeviceId = device.DeviceViewModel.Device.Id;
            DeviceViewModel newDeviceViewModel = await Replace(device.DeviceViewModel);
            if (newDeviceViewModel != null)
            {
                device.DeviceViewModel = newDeviceViewModel;
                // The paste helper is chosen by the new device's protocol name and fed the
                // backed-up device. It then copies the backed-up settings onto the new device.
                var devicePasteHelper = _devicePasteHelperFactory.GetDevicePasteHelper(
                    device.DeviceViewModel.Device.DeviceCommunication.ProtocolName,
                    _deviceBackuper.GetBackupedDevice(oldDeviceId));
                devicePasteHelper.PasteFromClipboard(device.DeviceViewModel.Device, false);
                device.UpdatingResult = Resources.FirmwareAutoUpdate_UpdatingCompleted;
            }
            else
            {
                // A failed replacement is shown with the same text as a ping failure.
                device.UpdatingResult = Resources.FirmwareAutoUpdate_PingingError;
                device.TextOnError = string.Format(Resources.FirmwareAutoUpdate_PingingErrorHelp, BrandResources.AppName, BrandResources.AppName);
                device.IsUpdatingError = true;
            }
        }

        private async Task<DeviceViewModel> Replace(DeviceViewModel deviceViewModel)
        {
            try
            {
                // The replace helper is built for this device's communication and given the main
                // window view model.
                var deviceReplaceViewModel = _deviceReplaceHelperFactory.GetDeviceReplaceHelper(_mainWindowViewModel, deviceViewModel.Device.DeviceCommunication);

                var checkIsOnlineOnReplacingService = new CheckIsOnlineOnReplacingService();

                // Checks that the device is online before the replace is attempted.
                await checkIsOnlineOnReplacingService.CheckIsOnlineAsync(deviceViewModel.Device);

                var sessionPassword = "";
                // The current session password is passed on only when the device offers a password
                // service.
                var passwordService = deviceViewModel.Device.DeviceCommunication.GetService<IPasswordService>();
                if (passwordService != null)
                {
                    sessionPassword = passwordService.CurrentSessionPassword;
                }

                return
                    await
                        deviceReplaceViewModel.Replace(deviceViewModel, sessionPassword);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
