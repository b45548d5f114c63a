/*
 * Shows a device's information lists and lets the user refresh them through an async command. The
 * view model holds the current DeviceInfo and reads every info property from it.
 * UpdateCommandAsync calls the injected delegate, swaps in the result, raises change notifications
 * and reports the device online through the messenger. Failures are handled by exception type:
 * each shows a notification, and most also send online or conflict status messages. Notifications
 * come from a service container that is created lazily on first use.
 */
using Configurer.CommonObjects.Exceptions;
using Configurer.CommonObjects.Services;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Messages;
using Jalmenex.Common.Tools.Logging;
using FenleLix.Localization.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Brand = FenleLix.Brand;

namespace FenleLix.ViewModels
{
    [POCOViewModel]
    public class DeviceInfoViewModel
    {
        /// <summary>
        /// Replaced on each successful update; MainInfo, AdditionalInfo, the title and both
        /// visibility properties all read from this current instance.
        /// </summary>
        private DeviceInfo _deviceInfo;
        /// <summary>
        /// Fetches fresh device info; any failure reaches UpdateCommandAsync as an exception and is
        /// handled by type there.
        /// </summary>
        private readonly Func<Task<DeviceInfo>> _updateCommand;
        /// <summary>
        /// Used only in the success message; the failure paths take the address from the exception
        /// instead.
        /// </summary>
        private readonly string _address;

        public virtual IEnumerable<Tuple<string, string, string>> MainInfo => _deviceInfo.MainInfo;
        public virtual IEnumerable<Tuple<string, string, string>> AdditionalInfo => _deviceInfo.AdditionalInfo;
        public string AdditionalInfoTitle => _deviceInfo.AdditionalInfoTitle;

        public Visibility AdditionalInfoVisibility
        {
            get
            {
                // Collapsed both when the list is null and when it is empty, so the view hides the
                // section in either case.
                return _deviceInfo.AdditionalInfo != null && _deviceInfo.AdditionalInfo.Any()
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }
        public Visibility MainInfoVisibility
        {
            get
            {
                return _deviceInfo.MainInfo != null && _deviceInfo.MainInfo.Any()
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }

        public virtual ICommand UpdateCommand { get;  }

        private IServiceContainer _serviceContainer;
        /// <summary>
        /// Created on first access and bound to this instance; NotificationService resolves the
        /// service from it on every read.
        /// </summary>
        public IServiceContainer ServiceContainer => _serviceContainer ?? (_serviceContainer = new ServiceContainer(this));
        public virtual INotificationService NotificationService => ServiceContainer.GetService<INotificationService>();

        public DeviceInfoViewModel(DeviceInfo deviceInfo, Func<Task<DeviceInfo>> updateCommand, string address)
        {
            _deviceInfo = deviceInfo;
            _updateCommand = updateCommand;
            _address = address;
            // The command runs UpdateCommandAsync.
            UpdateCommand = new AsyncCommand(UpdateCommandAsync);
        }

        private async Task UpdateCommandAsync()
        {
            try
            {
                // If the delegate throws, _deviceInfo keeps its previous value and no change
                // notifications are raised.
                _deviceInfo = await _updateCommand();
                this.RaisePropertyChanged(vm => vm.MainInfo);
                this.RaisePropertyChanged(vm => vm.MainInfoVisibility);
                this.RaisePropertyChanged(vm => vm.AdditionalInfo);
                this.RaisePropertyChanged(vm => vm.AdditionalInfoVisibility);
                // A successful fetch marks the device at _address as online.
                Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(_address, true));
            }
            catch (DeviceConflictException cex)
            {
                // When IsMxDevice is true, a mismatch is reported and the device is marked
                // offline. Otherwise a conflict is reported, the device id is published, and the
                // device stays online.
                if (cex.IsMxDevice)
                {
                    // ShowAsync is not awaited, so the handler finishes without waiting for the
                    // notification.
                    NotificationService.CreateCustomNotification(new NotificationViewModel(
                       Resources.NotificationDeviceInfoErrorTitle,
                       string.Format(Resources.NotificationMismatchMessage, Brand.Properties.Resources.AppTitleMessageLowecase), false)).ShowAsync();
                    Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(cex.DeviceAddress, false));
                }
                else
                {
                    NotificationService.CreateCustomNotification(new NotificationViewModel(
                        Resources.NotificationDeviceInfoErrorTitle,
                        Resources.NotificationConflictMessage, false)).ShowAsync();
                    Messenger.Default.Send(new DeviceConflictStatusChangeMessage(cex.DeviceAddress, cex.DeviceId));
                    Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(cex.DeviceAddress, true));
                }
            }
            catch (DeviceOfflineException oex)
            {
                NotificationService.CreateCustomNotification(new NotificationViewModel(
                    Resources.NotificationDeviceInfoErrorTitle,
                    Resources.NotificationDeviceOfflineMessage, false)).ShowAsync();
                // An offline failure marks the reported address offline.
                Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(oex.DeviceAddress, false));
            }
            catch (TimeoutException)
            {
                // A timeout only shows a notification and sends no status message, so the device's
                // status is left unchanged.
                NotificationService.CreateCustomNotification(new NotificationViewModel(
                    Resources.NotificationDeviceInfoErrorTitle,
                    Resources.NotificationDeviceTimeoutMessage, false)).ShowAsync();
            }
            catch (Exception ex)
            {
                // Unexpected exceptions are logged before the generic message is shown.
                JalmenexLogging.LogErrorException(typeof(DeviceViewModel), nameof(UpdateCommandAsync), "", ex);
                NotificationService.CreateCustomNotification(new NotificationViewModel(
                    Resources.NotificationDeviceInfoErrorTitle,
                    string.Format(Resources.NotificationDeviceExceptionMessage, Brand.Properties.Resources.AppTitleMessage, Brand.Properties.Resources.AppTitleMessageLowecase), false)).ShowAsync();
            }
        }
    }
}
