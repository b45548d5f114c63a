/*
 * Picks the firmware to flash by one of three routes and hands the result to the wizard held in
 * the single field: a file chosen in a dialog, a package's built-in content, or the highest
 * version after downloading packages. Each route ends in one of the wizard's Move steps. A failed
 * download shows a notification, closes the current dialog and throws OperationCanceledException,
 * which the highest-version route catches so that it stops without moving on.
 */
using DevExpress.Mvvm;
using FenleLix.ViewModels;
using FenleLix.ViewModels.UpdateFirmwareViewModels.FirmwareDownloadViewModels.Downloaders;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FenleLix.ApplicationLayer.FirmwareUpdateData;
using Configurer.CommonObjects.Firmware;
using Configurer.CommonObjects.Services;
using Configurer.CommonObjects.Services.FirmwareServices;
using DevExpress.Mvvm.POCO;
using FenleLix.Localization.Properties;

namespace FenleLix.InfrastructureLayer.Adapters.Presenters
{
    /// <summary>
    /// Менеджер выбора прошивки
    /// </summary>
    public class FirmwareSelectionManager
    {
        /// <summary>
        /// Wizard that every selection route advances; it is required, so the constructor rejects
        /// null.
        /// </summary>
        private readonly FirmwareUpdaterWizard _firmwareUpdaterManager;

        /// <summary>
        /// Конструктор выбора прошивки
        /// </summary>
        /// <param name="firmwareUpdaterManager"><see cref="FirmwareUpdaterWizard"/></param>
        public FirmwareSelectionManager(FirmwareUpdaterWizard firmwareUpdaterManager)
        {
            if (firmwareUpdaterManager == null) throw new ArgumentNullException(nameof(firmwareUpdaterManager));
            _firmwareUpdaterManager = firmwareUpdaterManager;
        }

        /// <summary>
        /// Выбор прошивки из файла
        /// </summary>
        /// <param name="devices">Список устройств</param>
        /// <param name="openFileDialogService">Сервис диалога</param>
        /// <param name="notificationService">Сервис уведомлений</param>
        public void SelectFirmwareFromFile(IEnumerable<DeviceViewModel> devices, IOpenFileDialogService openFileDialogService, INotificationService notificationService)
        {
            var deviceViewModels = devices.ToList();

            // Only the first device's file update service supplies the filter and the allowed
            // formats; with no devices, the null-conditional chain gives null.
            var contentService = deviceViewModels.FirstOrDefault()?.Device.DeviceCommunication.GetService<IFirmwareUpdateService>()
                .FileFirmwareUpdate;
            openFileDialogService.Filter = contentService?.FileFormatFilter;

            // A cancelled dialog ends the method with no notification and no step change.
            if (!openFileDialogService.ShowDialog())
                return;

            var allowedFileFormats = false;
            foreach (var format in contentService.AllowedFileFormats)
            {
                // Path.GetExtension keeps the leading dot and == compares ordinally, case
                // included, so a file named a.BIN matches only an entry ".BIN".
                allowedFileFormats = format == Path.GetExtension(openFileDialogService.File.Name);

                // Stopping at the first match matters because later non-matching formats would
                // overwrite the flag with false.
                if (allowedFileFormats)
                    break;
            }

            if (!allowedFileFormats)
            {
                // ShowAsync is not awaited, so the notification appears while the method returns
                // without changing the wizard step.
                notificationService.CreateCustomNotification(new NotificationViewModel(Resources.UpdateFirmwareOpenErrorTitle,
                    string.Format(Resources.OpenFileWrongExtensionTxt, global::FenleLix.Brand.Properties.Resources.AppTitleMessage))).ShowAsync();
            }
            else
            {
                // The full path is rebuilt from the chosen file's directory and name.
                var firmwarePath =
                    new FirmwareFilePathData(Path.Combine(openFileDialogService.File.DirectoryName, openFileDialogService.File.Name));
                _firmwareUpdaterManager.MoveToFirmwareDevicesSelectionStep(
                    deviceViewModels,
                    firmwarePath);
            }
        }

        /// <summary>
        /// Выбор прошивки из пакета в разделе "Обновление ПО"
        /// </summary>
        /// <param name="devices">Список устройств</param>
        public void SelectFirmwareFromContent(IEnumerable<DeviceViewModel> devices)
        {
            var deviceViewModels = devices.ToList();

            // Counts the firmwares in each device's content; Max throws on an empty device list.
            var maxFirmwareCount = deviceViewModels
                .Select(device => device.Device.DeviceCommunication.GetService<IFirmwareUpdateService>()
                    .ContentFirmwareUpdate.FirmwaresDict.Count)
                .Max();

            // The first device whose content has the largest count supplies the content; for
            // counts 2, 5, 5 the second device is chosen.
            var contentService = deviceViewModels
                .Where(device => device.Device.DeviceCommunication.GetService<IFirmwareUpdateService>()
                    .ContentFirmwareUpdate.FirmwaresDict.Count == maxFirmwareCount)
                .Select(device => device.Device.DeviceCommunication.GetService<IFirmwareUpdateService>().ContentFirmwareUpdate)
                .FirstOrDefault();

            _firmwareUpdaterManager.MoveToFirmwareContentSelectionStep(
                    contentService, deviceViewModels);
        }

        /// <summary>
        /// Downloads any pending packages first, then sends several devices to device selection and
        /// a single device straight to the highest-version step.
        /// </summary>
        public async Task SelectFirmwareFromHighestVersion(MainWindowViewModel mainWindowViewModel, IEnumerable<DeviceViewModel> devices)
        {
            var deviceViewModels = devices.ToList();
            try
            {
                await DownloadLastVersionFirmware(mainWindowViewModel, deviceViewModels);
            }
            catch (OperationCanceledException)
            {
                // The failed download has already notified the user and closed the dialog, so the
                // method stops here.
                return;
            }

            if (deviceViewModels.Count > 1)
            {
                _firmwareUpdaterManager.MoveToFirmwareDevicesSelectionStep(
                    deviceViewModels, new FirmwareHighestVersionData());
                return;
            }

            // With an empty list, FirstOrDefault passes null to the wizard.
            _firmwareUpdaterManager.MoveToFirmwareHighestVersionStep(deviceViewModels.FirstOrDefault());
        }

        private static async Task DownloadLastVersionFirmware(MainWindowViewModel mainWindowViewModel, IEnumerable<DeviceViewModel> devices)
        {
            // Downloads run one after another; the first failure throws, and the remaining devices
            // are not processed.
            foreach (var device in devices)
            {
                if (device.PackageToDownload != null)
                {
                    await DownloadPackage(mainWindowViewModel, device);
                }
            }
        }

        private static async Task DownloadPackage(MainWindowViewModel mainWindowViewModel,
            DeviceViewModel device)
        {
            // Tags are checked in this order, so a package with both tags goes to the Jalmenex
            // downloader, and one with neither tag is not downloaded.
            if (device.PackageToDownload.Tags.Contains(Resources.Jalmenex))
            {
                var downloader = JalmenexPackagesDownloader.Create(mainWindowViewModel);
                var result = await downloader.DownloadPackage(device.PackageToDownload);
                if (result != DownloadResult.Success)
                {
                    CloseWithNotification(mainWindowViewModel.NotificationService, mainWindowViewModel.GetService<ICurrentDialogService>());
                    // The exception unwinds through the device loop to the catch in
                    // SelectFirmwareFromHighestVersion, which then skips the wizard step.
                    throw new OperationCanceledException();
                }
            } 
            else if (device.PackageToDownload.Tags.Contains(Resources.AutoDetection))
            {
                var downloader = AutoDetectionPackagesDownloader.Create(mainWindowViewModel);
                var result = await downloader.DownloadPackage(device.PackageToDownload);
                if (result != DownloadResult.Success)
                {
                    CloseWithNotification(mainWindowViewModel.NotificationService, mainWindowViewModel.GetService<ICurrentDialogService>());
                    throw new OperationCanceledException();
                }
            }
        }

        /// <summary>
        /// Shows the connection-lost notification without awaiting it and closes the current
        /// dialog; both download branches call it before cancelling.
        /// </summary>
        private static void CloseWithNotification(INotificationService notificationService, ICurrentDialogService currentDialogService)
        {
            notificationService.CreateCustomNotification(new NotificationViewModel(Resources.FirmwareAutoUpdate_InternetConnectionLostTitle, 
                Resources.FirmwareAutoUpdate_InternetConnectionLostDescription)).ShowAsync();
            currentDialogService.Close();
        }
    }
}
