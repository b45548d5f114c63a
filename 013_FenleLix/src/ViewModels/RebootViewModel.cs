/*
 * Reboots a set of devices one after another and reports the outcome as on-screen notifications.
 * Create builds the instance through the DevExpress POCO view model source. Reboot awaits the
 * whole reboot loop before showing notifications, so both result lists are complete when they are
 * read. Each device goes into either the rebooted list or the failed list as a formatted line of
 * name and additional info. Each non-empty list produces one notification: positive for successes
 * and negative for failures.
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
    public class RebootViewModel
    {
        private List<DeviceViewModel> Devices { get; }
        private INotificationService NotificationService { get; }

        private List<string> RebootedDevices { get; }
        private List<string> NonRebootedDevices { get; }

        protected RebootViewModel(IEnumerable<DeviceViewModel> devices, INotificationService notificationService)
        {
            // The device sequence is copied into a list here, so later changes to the caller's
            // sequence do not change which devices are rebooted.
            Devices = devices.ToList();
            NotificationService = notificationService;

            RebootedDevices = new List<string>();
            NonRebootedDevices = new List<string>();
        }

        public static RebootViewModel Create(IEnumerable<DeviceViewModel> devices, INotificationService notificationService)
        {
            return ViewModelSource.Create(() => new RebootViewModel(devices, notificationService));
        }


        public async Task Reboot()
        {
            await RebootDevices();
            ShowNotifications();
        }

        private async Task RebootDevices()
        {
            foreach (var device in Devices)
            {
                // Any exception, whether from getting the reboot service or from the reboot
                // itself, puts the device in the failed list, and the loop goes on to the next
                // device.
                try
                {
                    await device.Device.DeviceCommunication.GetService<IRebootService>().Reboot(device.Device
                        .DeviceCommunication);
                    RebootedDevices.Add(String.Format(Resources.Reboot_DeviceInfo, device.Name, device.AdditionalInfo));
                }
                catch (Exception)
                {
                    NonRebootedDevices.Add(String.Format(Resources.Reboot_DeviceInfo, device.Name,
                        device.AdditionalInfo));
                }
            }
        }

        private void ShowNotifications()
        {
            // With two devices where one fails, both notifications appear; with no devices, none
            // appear.
            if (RebootedDevices.Any())
            {
                ShowRebootedDevicesNotification();
            }
            if (NonRebootedDevices.Any())
            {
                ShowNonRebootedDevicesNotification();
            }
        }

        private void ShowRebootedDevicesNotification()
        {
            NotificationService.CreateCustomNotification(new NotificationViewModel(Resources.Reboot_SuccessTitle,
                String.Format(Resources.Reboot_SuccessMessage, String.Join(Environment.NewLine, RebootedDevices))))
                .ShowAsync();
        }

        private void ShowNonRebootedDevicesNotification()
        {
            NotificationService.CreateCustomNotification(new NotificationViewModel(Resources.Reboot_ErrorTitle,
                String.Format(Resources.Reboot_ErrorMessage, String.Join(Environment.NewLine, NonRebootedDevices)),
                false))
                .ShowAsync();
        }
    }
}
