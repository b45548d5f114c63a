/*
 * Wraps one AdditionalUpdateServiceCommand as a bindable button. Command runs the wrapped delegate
 * asynchronously, and CommandName reads through to the wrapped command. Failures become custom
 * notifications titled with the command's ErrorTitle, shown through the notification service from
 * this view model's service container. Offline and conflict failures also broadcast a status
 * message through the default Messenger, so other subscribers can update that device's state.
 */
using Configurer.CommonObjects.Exceptions;
using Configurer.CommonObjects.Services;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using FenleLix.Messages;
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;

namespace FenleLix.ViewModels.UpdateFirmwareViewModels
{
    /// <summary>
    /// VM доп. команды сервиса обновления
    /// </summary>
    [POCOViewModel]
    public class AdditionalUpdateServiceCommandViewModel:ISupportParentViewModel
    {
        private readonly AdditionalUpdateServiceCommand _command;
        
        /// <summary>
        /// Команда, котрая выполняется при нажатии на кнопку с этой VM
        /// </summary>
        public ICommand Command { get; }

        /// <summary>
        /// Наименование команды
        /// </summary>
        public string CommandName
        {
            get { return _command.CommandName; }
        }

        #region Parent popup view model impl
        public object ParentViewModel { get; set; }

        private IServiceContainer _serviceContainer;

        /// <summary>
        /// The container is created on first access with this view model as its owner, then reused
        /// for every later access.
        /// </summary>
        public IServiceContainer ServiceContainer =>
            _serviceContainer ?? (_serviceContainer = new ServiceContainer(this));

        public virtual INotificationService NotificationService => ServiceContainer.GetService<INotificationService>();
        #endregion

        public AdditionalUpdateServiceCommandViewModel(object parentVm, AdditionalUpdateServiceCommand command)
        {
            ParentViewModel = parentVm;
            _command = command;
                // AsyncCommand awaits CommandInvoke, so exceptions from the awaited delegate are
                // handled by the catch blocks there.
                Command = new AsyncCommand(CommandInvoke);
        }

        /// <summary>
        /// Выполнение команды и обработка исключений
        /// </summary>
        private async Task CommandInvoke()
        {
            // The specific handlers run before the catch-all. Any other exception shows the
            // command's generic ErrorMessage.
            try
            {
                await _command.Command.Invoke();
            }
            catch (DeviceOfflineException deviceOfflineException)
            {
                await
                    NotificationService.CreateCustomNotification(new NotificationViewModel(_command.ErrorTitle, FenleLix.Localization.Properties.Resources.NotificationDeviceOfflineMessage, false)).ShowAsync();
                // This runs only after ShowAsync completes. It reports the failing address as
                // offline by passing false.
                Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(deviceOfflineException.DeviceAddress, false));
            }
            catch (DeviceConflictException deviceConflictException)
            {
                await
                    NotificationService.CreateCustomNotification(new NotificationViewModel(_command.ErrorTitle,FenleLix.Localization.Properties.Resources.NotificationConflictMessage, false)).ShowAsync();
                // Both the address and the device id from the exception are forwarded with the
                // conflict message.
                Messenger.Default.Send(new DeviceConflictStatusChangeMessage(deviceConflictException.DeviceAddress, deviceConflictException.DeviceId));
            }
            catch (TimeoutException e)
            {
                await NotificationService.CreateCustomNotification(new NotificationViewModel(_command.ErrorTitle, FenleLix.Localization.Properties.Resources.NotificationDeviceTimeoutMessage, false)).ShowAsync();
            }
            catch (Exception exception)
            {
                await NotificationService.CreateCustomNotification(new NotificationViewModel(_command.ErrorTitle, _command.ErrorMessage, false)).ShowAsync();
            }
        }
    }
}
