/*
 * Shows the single firmware version a device would move to and, on confirmation, fetches that
 * package before continuing the wizard. The version list is built once, from the device's package
 * to download, or from its package to update when there is nothing to download. UpdateFirmware
 * first runs the downloaders that match the package's tags. Only when none of them reported
 * failure does it move the wizard to the device selection step with this one device. A failed
 * download shows a connection-lost notification and closes the dialog, and the _downloadFailed
 * flag carries that outcome back to UpdateFirmware.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.ApplicationLayer.FirmwareUpdateData;
using FenleLix.FirmwareAutoUpdateModels;
using FenleLix.InfrastructureLayer.Adapters.Presenters;
using FenleLix.ViewModels.UpdateFirmwareViewModels.FirmwareDownloadViewModels.Downloaders;
using FenleLix.Localization.Properties;
using System.Collections.Generic;
using Configurer.CommonObjects.Firmware;
using Configurer.CommonObjects.Services.FirmwareServices;

namespace FenleLix.ViewModels.UpdateFirmwareViewModels
{
    [POCOViewModel]
    public class FirmwareHighestVersionViewModel : BaseFirmwareUpdateViewModel
    {
        private readonly FirmwareUpdaterWizard _firmwareUpdaterWizard;

        /// <summary>
        /// Set by CloseWithNotification and reset at the start of each UpdateFirmware run; it
        /// carries the failure out of DownloadPackage, which returns no result.
        /// </summary>
        private bool _downloadFailed;

        public virtual ObservableCollection<VersionInfo> Versions { get; set; }

        /// <summary>
        /// The device captured at creation; UpdateFirmware reads its packages again when run rather
        /// than using the Versions entries.
        /// </summary>
        private DeviceViewModel Device { get; set; }

        protected FirmwareHighestVersionViewModel(
            FirmwareUpdaterWizard firmwareUpdaterWizard, 
            FirmwareUpdaterViewModel parentViewModel, 
            DeviceViewModel device)
        {
            _firmwareUpdaterWizard = firmwareUpdaterWizard ?? throw new ArgumentNullException(nameof(firmwareUpdaterWizard));

            AllowClose = true;
            ParentViewModel = parentViewModel;
            Device = device;
            InitializeDataSource(device);
        }

        public static FirmwareHighestVersionViewModel Create(FirmwareUpdaterWizard firmwareUpdaterWizard, FirmwareUpdaterViewModel parentViewModel, DeviceViewModel device)
        {
            return ViewModelSource.Create(() => new FirmwareHighestVersionViewModel(firmwareUpdaterWizard, parentViewModel, device));
        }

        /// <summary>
        /// Holds at most one entry: the package to download wins over the package to update, and
        /// the list stays empty when the device has neither.
        /// </summary>
        private void InitializeDataSource(DeviceViewModel device)
        {
            Versions = new ObservableCollection<VersionInfo>();
            if (device.PackageToDownload != null)
            {
                Versions.Add(new VersionInfo
                {
                    FirmwareVersion = device.PackageToDownload.Version.ToString(),
                    Description = device.PackageToDownload.Description
                });
            }
            else if (device.PackageToUpdate != null)
            {
                Versions.Add(new VersionInfo
                {
                    FirmwareVersion = device.PackageToUpdate.Version.ToString(),
                    Description = device.PackageToUpdate.Description
                });
            }
        }

        public async Task UpdateFirmware()
        {
            // A device with only a package to update skips downloading and goes straight to the
            // next step.
            if (Device.PackageToDownload != null)
            {
                _downloadFailed = false;
                await DownloadPackage();
                if (_downloadFailed)
                {
                    return;
                }
            }
            // Runs after DownloadPackage only when no download failed.
            _firmwareUpdaterWizard.MoveToFirmwareDevicesSelectionStep(new List<DeviceViewModel> { Device },
                new FirmwareHighestVersionData());
        }

        /// <summary>
        /// Picks downloaders by the package's tags, each created for the main window view model
        /// reached through the parent. The two checks are independent, so a package tagged with
        /// both runs both downloaders in turn.
        /// </summary>
        private async Task DownloadPackage()
        {
            if (Device.PackageToDownload.Tags.Contains(Resources.Jalmenex))
            {
                var result = await JalmenexPackagesDownloader
                    .Create(ParentViewModel.ParentViewModel)
                    .DownloadPackage(Device.PackageToDownload);
                // Any result other than Success counts as failure.
                if (result != DownloadResult.Success)
                {
                    CloseWithNotification();
                }
            }

            if (Device.PackageToDownload.Tags.Contains(Resources.AutoDetection))
            {
                var result = await AutoDetectionPackagesDownloader
                    .Create(ParentViewModel.ParentViewModel)
                    .DownloadPackage(Device.PackageToDownload);
                if (result != DownloadResult.Success)
                {
                    CloseWithNotification();
                }
            }
        }

        /// <summary>
        /// The notification is started without awaiting it, so the flag is set and the dialog
        /// closed right away; UpdateFirmware then sees the flag after its await and returns.
        /// </summary>
        private void CloseWithNotification()
        {
            ParentViewModel.ParentViewModel.NotificationService
                .CreateCustomNotification(
                    new NotificationViewModel(
                        Resources.FirmwareAutoUpdate_InternetConnectionLostTitle,
                        Resources.FirmwareAutoUpdate_InternetConnectionLostDescription,
                        false))
                .ShowAsync();
            _downloadFailed = true;
            Cancel();
        }

        public void Cancel()
        {
            // Closes the dialog through the current dialog service of the parent view model.
            ParentViewModel.GetService<ICurrentDialogService>().Close();
        }
    }
}
