/*
 * Zero-adjusts a fixed list of devices one at a time through each device's IZeroAdjustmentService.
 * Device names are sorted into success and failure lists, and a notification is shown for each
 * list that is not empty. Instances are built through ViewModelSource via Create. The lists are
 * never cleared, so a second ZeroAdjust call reports earlier names again.
 */
using Configurer.CommonObjects.Services;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Localization.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FenleLix.ViewModels
{
    [POCOViewModel]
    public class ZeroAdjustmentViewModel
    {
        #region Свойства

        private List<DeviceViewModel> Devices { get; }
        private INotificationService NotificationService { get; }

        private List<string> AdjustedDevices { get; }
        private List<string> NonAdjustedDevices { get; }

        #endregion
        #region Конструкторы

        /// <summary>
        /// The constructor is protected so that only ViewModelSource's generated subclass, reached
        /// through Create, builds instances. The device sequence is copied into a list here.
        /// </summary>
        protected ZeroAdjustmentViewModel(IEnumerable<DeviceViewModel> devices,
                                          INotificationService notificationService)
        {
            Devices = devices.ToList();
            NotificationService = notificationService;

            AdjustedDevices = new List<string>();
            NonAdjustedDevices = new List<string>();
        }

        public static ZeroAdjustmentViewModel Create(IEnumerable<DeviceViewModel> devices, INotificationService notificationService)
        {
            return ViewModelSource.Create(() => new ZeroAdjustmentViewModel(devices, notificationService));
        }

        #endregion
        #region Методы

        /// <summary>
        /// Every device is processed before any notification is shown.
        /// </summary>
        public async Task ZeroAdjust()
        {
            await AdjustDevices();
            ShowNotifications();
        }

        private async Task AdjustDevices()
        {
            // Each SetZero is awaited before the next device starts.
            foreach (var device in Devices)
            {
                try
                {
                    var zeroAdjustmentService = device.Device.DeviceCommunication.GetService<IZeroAdjustmentService>();

                    // A false result and any exception from getting the service or from SetZero
                    // both put the device in the failure list.
                    if (await zeroAdjustmentService.SetZero(device.Device.DeviceCommunication))
                    {
                        AdjustedDevices.Add(device.Name);
                    }
                    else NonAdjustedDevices.Add(device.Name);
                }
                catch
                {
                    NonAdjustedDevices.Add(device.Name);
                }
            }
        }

        private void ShowNotifications()
        {
            if (AdjustedDevices.Any())
            {
                ShowAdjustedDevicesNotification();
            }

            if (NonAdjustedDevices.Any())
            {
                ShowNonAdjustedDevicesNotification();
            }
        }

        private void ShowAdjustedDevicesNotification()
        {
            var title = Resources.ZeroAdjustment_SuccessTitle;
            // Names are joined one per line and inserted into the resource format string.
            var message = string.Format(Resources.ZeroAdjustment_SuccessMessage, string.Join(Environment.NewLine, AdjustedDevices));
            // ShowAsync is not awaited, so the success and failure notifications can both appear
            // together.
            NotificationService.CreateCustomNotification(new NotificationViewModel(title, message, true)).ShowAsync();
        }

        private void ShowNonAdjustedDevicesNotification()
        {
            var title = Resources.ZeroAdjustment_ErrorTitle;
            var message = string.Format(Resources.ZeroAdjustment_ErrorMessage, string.Join(Environment.NewLine, NonAdjustedDevices));
            NotificationService.CreateCustomNotification(new NotificationViewModel(title, message, false)).ShowAsync();
        }

        #endregion
    }
}
