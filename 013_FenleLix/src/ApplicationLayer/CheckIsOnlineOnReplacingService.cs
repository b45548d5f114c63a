/*
 * Refreshes a device's IsDeviceOnline flag by asking its communication object for an online
 * status. Mx communications return at once and leave the flag as it was. Jalmenex communications
 * pause before the status request.
 */
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ProjectClasses;
using CommonFileConfigurationCommunication.Communications;
using CommonMxCommunication.Communications;
using System;
using System.Threading.Tasks;

namespace FenleLix.ApplicationLayer
{
    public class CheckIsOnlineOnReplacingService
    {
        /// <summary>
        /// Проверить онлайн устройства.
        /// </summary>
        public async Task CheckIsOnlineAsync(Device device)
        {
            if (device.DeviceCommunication is MxDeviceCommunication mx)
            {
                return;
            }

            if (device.DeviceCommunication is DeviceJalmenexCommunication deviceJalmenex)
            {
                // Jalmenex communication waits three seconds before the check.
                await Task.Delay(TimeSpan.FromSeconds(3));
            }

            var isOnline = await device.DeviceCommunication.CheckIsOnline();
            // Online and OnlineTreeMismatch both count as online; any other status sets the flag
            // to false.
            device.IsDeviceOnline = isOnline == DeviceOnlineStatus.Online || isOnline == DeviceOnlineStatus.OnlineTreeMismatch;
        }
    }
}
