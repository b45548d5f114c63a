/*
 * Decides which firmware sources the user may pick for one or several devices and dispatches the
 * chosen one to FirmwareSelectionManager. CreateAsync builds the instance and awaits
 * InitializeAsync, so the availability flags and the preselected source are set before the caller
 * receives it. Initialization branches on device count and, for several devices, on whether they
 * all share a name. Along the way each content update service gets its firmware category from the
 * auto-update service's device info. SelectFirmware later reads the three choice flags, which the
 * view may have changed, to pick the manager method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Configurer.CommonObjects.Firmware;
using Configurer.CommonObjects.Services;
using Configurer.CommonObjects.Services.FirmwareServices;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.FirmwareAutoUpdateModels;
using FenleLix.InfrastructureLayer.Adapters.Presenters;

namespace FenleLix.ViewModels.UpdateFirmwareViewModels
{
    [POCOViewModel]
    public class FirmwareSelectionViewModel : BaseFirmwareUpdateViewModel
    {
        private readonly FirmwareSelectionManager _firmwareSelectionManager;
        private readonly IEnumerable<DeviceViewModel> _devices;

        /// <summary>
        /// Rebuilt on every read as each device's info followed by a line break: two devices give
        /// two lines, each ending in a newline, and an empty set gives an empty string.
        /// </summary>
        public virtual string DeviceInfo
        {
            get
            {
                return _devices.Aggregate("", (current, device) => current 
                    + DeviceInfoHelper.GetInfo(device) + Environment.NewLine);
            }
        }

        /// <summary>
        /// The three choice flags act as one selection; SelectFirmware checks IsFromFile first,
        /// then IsFromContent, and treats every other case as highest version.
        /// </summary>
        public bool IsFromFile { get; set; }
        public bool IsFromContent { get; set; }
        public bool IsHighestVersion { get; set; }
        /// <summary>
        /// Which choices are offered; these are set once during initialization.
        /// </summary>
        public bool IsFileSelectionPossible { get; set; }
        public bool IsContentSelectionPossible { get; set; }
        public bool IsHighestVersionSelectionPossible { get; set; }

        public static async Task<FirmwareSelectionViewModel> CreateAsync(FirmwareSelectionManager firmwareSelectionPresenter, FirmwareUpdaterViewModel parentViewModel, IEnumerable<DeviceViewModel> devices)
        {
            return await ViewModelSource.Create(() => new FirmwareSelectionViewModel(firmwareSelectionPresenter, parentViewModel, devices))
                .InitializeAsync();
        }
     
        protected FirmwareSelectionViewModel(FirmwareSelectionManager firmwareSelectionManager, FirmwareUpdaterViewModel parentViewModel, IEnumerable<DeviceViewModel> devices)
        {
            _firmwareSelectionManager = firmwareSelectionManager ?? throw new ArgumentNullException(nameof(firmwareSelectionManager));

            AllowClose = true;
            ParentViewModel = parentViewModel;
            _devices = devices;
        }

        private async Task<FirmwareSelectionViewModel> InitializeAsync()
        {
            // More than one device takes the several-devices path; one device, or none, goes to
            // the single-device branch.
            if (_devices.Count() > 1)
            {
                await InitializeForSeveralDevices();
            }
            else
            {
                await InitializeForSingleDevice(_devices.FirstOrDefault());
            }
            return this;
        }

        private async Task InitializeForSeveralDevices()
        {
            if (AreEqualDevices())
            {
                await InitializeForSeveralEqualDevices();
            }
            else
            {
                await InitializeForSeveralUnequalDevices();
            }
        }

        /// <summary>
        /// Treats the first device as representative: its services decide the offered choices, and
        /// its category, fetched once, is written to every device's content service. The category
        /// step runs only when that first device has a content service.
        /// </summary>
        private async Task InitializeForSeveralEqualDevices()
        {
            var firmwareUpdateService = _devices.FirstOrDefault()?.Device.DeviceCommunication.GetService<IFirmwareUpdateService>();
            var fileService = firmwareUpdateService?.FileFirmwareUpdate;
            var contentService = firmwareUpdateService?.ContentFirmwareUpdate;

            if (contentService != null)
            {
                var category = (await _devices.FirstOrDefault()
                    ?.Device.DeviceCommunication.GetService<IFirmwareAutoUpdateService>()
                    .GetDeviceInfo(_devices.FirstOrDefault()?.Device)).Category;
                foreach (var device in _devices)
                {
                    device.Device.DeviceCommunication.GetService<IFirmwareUpdateService>().ContentFirmwareUpdate.FirmwareCategory = category;
                }
            }

            IsFileSelectionPossible = fileService != null;
            // Content is offered only when the content service lists at least one firmware.
            IsContentSelectionPossible = contentService?.FirmwaresDict != null && contentService.FirmwaresDict.Any();
            IsHighestVersionSelectionPossible = _devices.FirstOrDefault().PackageToUpdate != null || _devices.FirstOrDefault().PackageToDownload != null;

            // Preselection order is highest version if possible, else file if possible, else
            // content. For example, no package but a file service gives IsFromFile true and
            // IsFromContent false; with neither, IsFromContent becomes true.
            IsHighestVersion = IsHighestVersionSelectionPossible;
            IsFromFile = IsFileSelectionPossible && !IsHighestVersion;
            IsFromContent = !IsHighestVersion && !IsFromFile;
        }

        /// <summary>
        /// Devices with different names each get their own category, but only the highest version
        /// choice is offered, because file and content selection are switched off for this case.
        /// </summary>
        private async Task InitializeForSeveralUnequalDevices()
        {
            foreach (var device in _devices)
            {
                var contentService = device.Device.DeviceCommunication.GetService<IFirmwareUpdateService>().ContentFirmwareUpdate;
                if (contentService != null)
                {
                    var category = (await device.Device.DeviceCommunication.GetService<IFirmwareAutoUpdateService>().GetDeviceInfo(device.Device)).Category;
                    contentService.FirmwareCategory = category;
                }
            }
            IsFileSelectionPossible = false;
            IsContentSelectionPossible = false;
            IsHighestVersionSelectionPossible = true;

            IsHighestVersion = IsHighestVersionSelectionPossible;
            IsFromFile = false;
            IsFromContent = false;
        }

        private async Task InitializeForSingleDevice(DeviceViewModel device)
        {
            var firmwareUpdateService = device.Device.DeviceCommunication.GetService<IFirmwareUpdateService>();
            var fileService = firmwareUpdateService.FileFirmwareUpdate;
            var contentService = firmwareUpdateService.ContentFirmwareUpdate;

            if (contentService != null)
            {
                var category = (await device.Device.DeviceCommunication.GetService<IFirmwareAutoUpdateService>().GetDeviceInfo(device.Device)).Category;
                contentService.FirmwareCategory = category;
            }

            IsFileSelectionPossible = fileService != null;
            IsHighestVersionSelectionPossible = device.PackageToUpdate != null || device.PackageToDownload != null;
            IsContentSelectionPossible = contentService?.FirmwaresDict != null && contentService.FirmwaresDict.Any();

            // Same preselection order as for several equal devices.
            IsHighestVersion = IsHighestVersionSelectionPossible;
            IsFromFile = IsFileSelectionPossible && !IsHighestVersion;
            IsFromContent = !IsHighestVersion && !IsFromFile;
        }

        /// <summary>
        /// Only the highest version path is awaited; the file and content calls are not awaited
        /// here.
        /// </summary>
        public async Task SelectFirmware()
        {
            if (IsFromFile)
            {
                _firmwareSelectionManager
                    .SelectFirmwareFromFile(_devices, ParentViewModel.ParentViewModel.OpenFileDialogService, ParentViewModel.ParentViewModel.NotificationService);
            }
            else if (IsFromContent)
            {
                _firmwareSelectionManager.SelectFirmwareFromContent(_devices);
            }
            else
            {
                await _firmwareSelectionManager.SelectFirmwareFromHighestVersion(ParentViewModel.ParentViewModel, _devices);
            }
        }

        public void Cancel()
        {
            // Closes the dialog through the current dialog service of the parent view model.
            ParentViewModel.GetService<ICurrentDialogService>().Close();
        }

        /// <summary>
        /// Devices count as equal when all share one Name; three devices named A, A and B form two
        /// groups and are unequal.
        /// </summary>
        private bool AreEqualDevices()
        {
            return _devices.GroupBy(device => device.Name).Count() == 1;
        }
    }
}
