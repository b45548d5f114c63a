/*
 * A wizard step that uploads firmware to several devices at once and reports which ones succeeded.
 * Initialize wraps each device in a DeviceInUpdateViewModel. A Progress<int> is attached only when
 * the device's update service reports progress. Load runs the upload for every device in parallel,
 * and Retry repeats it only for the failed ones. Both block closing while running and then derive
 * Retry and Next availability from each device's IsUpdatingSuccess.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Configurer.CommonObjects.Services;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.ApplicationLayer.FirmwareUpdateData;
using FenleLix.FirmwareAutoUpdateModels;
using FenleLix.InfrastructureLayer.Adapters.Presenters;
using UIThemes;

namespace FenleLix.ViewModels.UpdateFirmwareViewModels
{
    [POCOViewModel]
    public class FirmwareDevicesProgressViewModel : BaseFirmwareUpdateViewModel
    {
        private readonly FirmwareDevicesProgressManager _firmwareDevicesProgressManager;
        private readonly IFirmwareUpdateData _firmwareUpdateData;

        public Bitmap Exclamation => Icons32Pixel.Exclamation;
        /// <summary>
        /// These are virtual auto-properties so that the POCO proxy built by Create raises change
        /// notification for them.
        /// </summary>
        public virtual Boolean IsRetryAvailable { get; set; }
        public virtual Boolean IsNextAvailable { get; set; }
        public virtual Boolean IsReadyForUpdating { get; set; }
        public virtual ObservableCollection<DeviceInUpdateViewModel> DevicesInUpdate { get; set; }

        protected FirmwareDevicesProgressViewModel(
            FirmwareUpdaterViewModel parentViewModel,
            FirmwareDevicesProgressManager firmwareDevicesProgressManager,
            IReadOnlyList<DeviceViewModel> devicesToUpdate, 
            IFirmwareUpdateData firmwareUpdateData)
        {
            _firmwareDevicesProgressManager = firmwareDevicesProgressManager ?? throw new ArgumentNullException(nameof(firmwareDevicesProgressManager));
            _firmwareUpdateData = firmwareUpdateData ?? throw new ArgumentNullException(nameof(firmwareUpdateData));

            ParentViewModel = parentViewModel;
            IsNextAvailable = true;
            IsReadyForUpdating = true;

            Initialize(devicesToUpdate);
        }

        public static FirmwareDevicesProgressViewModel Create(
            FirmwareUpdaterViewModel parentViewModel,
            FirmwareDevicesProgressManager firmwareDevicesProgressManager,
            IReadOnlyList<DeviceViewModel> devicesToUpdate,
            IFirmwareUpdateData firmwareUpdateData) 
            => ViewModelSource.Create(() => new FirmwareDevicesProgressViewModel(parentViewModel, firmwareDevicesProgressManager, devicesToUpdate, firmwareUpdateData));


        private void Initialize(IReadOnlyList<DeviceViewModel> devicesInUpdate)
        {
            DevicesInUpdate = new ObservableCollection<DeviceInUpdateViewModel>();

            foreach (var device in devicesInUpdate)
            {
                var fwUpdateService = device.Device.DeviceCommunication.GetService<IFirmwareUpdateService>();
                // A null progress tells the device view model that this device gives no progress
                // reports.
                var deviceInUpdate = DeviceInUpdateViewModel.Create(DeviceInfoHelper.GetInfo(device), fwUpdateService.IsUpdateProgressReportable ? new Progress<int>() : null);
                deviceInUpdate.DeviceViewModel = device;
                DevicesInUpdate.Add(deviceInUpdate);
            }
        }

        /// <summary>
        /// This is async void, so callers cannot await it or catch its exceptions; it only forwards
        /// to Load.
        /// </summary>
        public async void OnLoaded()
            => await Load();

          public async Task Load()
          {
              // The dialog cannot be closed and updating is marked busy until every upload has
              // finished.
              AllowClose = false;
              IsReadyForUpdating = false;
              IsRetryAvailable = false;
              IsNextAvailable = true;

              // ToList starts all uploads before WhenAll waits for them together.
              await Task.WhenAll(DevicesInUpdate.Select(device => _firmwareDevicesProgressManager.UploadFirmware(device, _firmwareUpdateData)).ToList());

              IsReadyForUpdating = true;
              AllowClose = true;
              // Example with three devices and one failure: Retry is true and Next is false. If
              // all succeed, Retry is false and Next is true. An empty list gives Any false and
              // All true.
              IsRetryAvailable = DevicesInUpdate.Any(device => !device.IsUpdatingSuccess);
              IsNextAvailable = DevicesInUpdate.All(device => device.IsUpdatingSuccess);
          }

          public async Task Retry()
          {
              AllowClose = false;
              IsReadyForUpdating = false;
              // Devices that already succeeded are skipped, and only the failed ones are uploaded
              // again.
              await Task.WhenAll(DevicesInUpdate.Where(device => !device.IsUpdatingSuccess).Select(device => _firmwareDevicesProgressManager.UploadFirmware(device, _firmwareUpdateData)).ToList());

              IsReadyForUpdating = true;
              AllowClose = true;
              IsRetryAvailable = DevicesInUpdate.Any(device => !device.IsUpdatingSuccess);
              IsNextAvailable = DevicesInUpdate.All(device => device.IsUpdatingSuccess);
          }

          /// <summary>
          /// This closes the dialog exactly as Cancel does, and there is no further step after the
          /// progress view.
          /// </summary>
          public void Next() 
              => ParentViewModel.GetService<ICurrentDialogService>().Close();

          public void Cancel() 
              => ParentViewModel.GetService<ICurrentDialogService>().Close();
      }
  }
