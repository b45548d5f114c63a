/*
 * Runs a firmware-update wizard for one device, showing its pages one after another through
 * CurrentPage. The constructor builds the page view models and stacks them so that Initialize,
 * each page's completion event and the start command pop the next page. In conflict-resolution
 * mode the selection page is left out and the first checked firmware is preselected. An upload
 * runs through the service and ends on the final page or on an error page that offers retry and
 * cancel, with a notification either way. When the service returns a result, the code also waits,
 * re-checks the device's online status and refreshes its flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using DevExpress.Xpf.Core;
using DHCPLibrary;
using Configurer.CommonObjects.ProjectClasses;
using Configurer.CommonObjects.Services;
using Configurer.CommonObjects.Services.FirmwareServices;
using CommonMxCommunication;
using Configurer.CommonObjects.Exceptions;
using Configurer.CommonObjects.Helpers;
using DevExpress.Mvvm.UI.Interactivity;
using FenleLix.Messages;
using FenleLix.Tools;
using Jalmenex.Common.Tools.Logging;
using FenleLix.Brand.Properties;
using Configurer.CommonObjects.CommunicationClasses;

namespace FenleLix.ViewModels.UpdateFirmwareViewModels
{
    /// <summary>
    /// With DevExpress POCO generation, the virtual properties such as CurrentPage and
    /// DeviceNameTitle raise change notifications when they are set on an instance made through
    /// ViewModelSource.
    /// </summary>
    [POCOViewModel]
    public class UpdateFirmwareViewModel : ISupportParentViewModel, IAllowCloseViewModel
    {
        /// <summary>
        /// Read after an upload to decide whether the device's parameters must be read again.
        /// </summary>
        private UpdateFirmwareMode _modeUpdate;
        /// <summary>
        /// Invoked with true as an upload starts and with false in the finally block, so the caller
        /// sees both ends of every attempt, failed ones included.
        /// </summary>
        private Action<bool> _onAction;
        private readonly FirmwareSelectionViewModel _selection;
        private readonly FirmwareConfirmationViewModel _confirmation;
        private readonly FirmwareProgressViewModel _progress;
        private readonly FirmwaveFinalPageViewModel _final;
        /// <summary>
        /// The Stack constructor pushes the array in order, so the last element is on top; pages
        /// therefore pop as selection, confirmation, progress, final.
        /// </summary>
        private readonly Stack<BaseFirmwaveContentViewModel> _wizardSequence;

        private readonly IFirmwareUpdateService _service;

        /// <summary>
        /// Holds either a page popped from the stack or a FirmwareErrorViewModel, which is created
        /// fresh on each failure and never stacked.
        /// </summary>
        public virtual object CurrentPage { get; set; }
        public virtual string DeviceNameTitle { get; set; }

        public string DeviceName
        {
            get { return _device.DeviceName + " " + _device.DeviceCommunication.AdditionalInfo; }
        }

        /// <summary>
        /// Closing is refused only while the progress page is shown; error and final pages may be
        /// closed.
        /// </summary>
        public bool AllowClose => !(CurrentPage is FirmwareProgressViewModel);

        public object ParentViewModel { get; set; }
        private IServiceContainer _serviceContainer;
        /// <summary>
        /// Created lazily on first access and reused afterwards.
        /// </summary>
        public IServiceContainer ServiceContainer => _serviceContainer ?? (_serviceContainer = new ServiceContainer(this));
        public virtual INotificationService NotificationService { get { return ServiceContainer.GetService<INotificationService>(); } }
        public virtual ICurrentWindowService CurrentWindowService { get { return ServiceContainer.GetService<ICurrentWindowService>(); } }

        /// <summary>
        /// Must run once after construction: it pops the first page, which is selection in normal
        /// mode and confirmation in conflict mode, and a second call would skip a page.
        /// </summary>
        public void Initialize()
        {
            DeviceNameTitle = DeviceName;
            CurrentPage = _wizardSequence.Pop();
        }

        private readonly Device _device;

        public UpdateFirmwareViewModel(IFirmwareUpdateService service, object parentVm, Device device, UpdateFirmwareMode mode, Action<bool> onAction)
        {
            _modeUpdate = mode;
            _service = service;
            this.ParentViewModel = parentVm;
            _device = device;
            _onAction = onAction;

            // The selection page receives this wizard as its parent plus the service's file and
            // content objects, whose SelectedFirmware is read when the page completes.
            _selection = ViewModelSource.Create(() => new FirmwareSelectionViewModel(this, _service.FileFirmwareUpdate, _service.ContentFirmwareUpdate));
            _selection.OperationCompleted += OnSelectedOperationCompleted;

            // Start runs UploadFirmwareStart and cancel closes the window.
            _confirmation = ViewModelSource.Create(() => new FirmwareConfirmationViewModel(this._service, new AsyncCommand(UploadFirmwareStart), new DelegateCommand(CancelUpdate)));
            _confirmation.OperationCompleted += OnOperationCompleted;

            // A Progress<int> is made only when the service reports progress; otherwise the page
            // and UpdateFirmware get null.
            _progress = ViewModelSource.Create(() => new FirmwareProgressViewModel(_service.IsUpdateProgressReportable ? new Progress<int>() : null));
            _progress.OperationCompleted += OnOperationCompleted;

            // The success title must be stored on the service before _final is built, because the
            // final page receives the message string at construction.
            if (mode == UpdateFirmwareMode.ConflictResolution)
            {
                _service.UpdateFinalMessage = FenleLix.Localization.Properties.Resources.UpdateFirmwareSuccessTitle;
            }

            _final = ViewModelSource.Create(() => new FirmwaveFinalPageViewModel(this, _service.UpdateFinalMessage, _service.AdditionalCommands));
           
            if (mode == UpdateFirmwareMode.ConflictResolution)
            {
                // FirstOrDefault leaves SelectedFirmware null if no firmware is checked.
                _service.ContentFirmwareUpdate.SelectedFirmware = _service.ContentFirmwareUpdate.Firmwares.FirstOrDefault(e => e.IsChecked);           
                // Three pages, with confirmation on top, since Initialize pops the first one.
                _wizardSequence = new Stack<BaseFirmwaveContentViewModel>(new BaseFirmwaveContentViewModel[] { _final, _progress, _confirmation });

                return;
            }

            _wizardSequence = new Stack<BaseFirmwaveContentViewModel>(new BaseFirmwaveContentViewModel[] { _final, _progress, _confirmation, _selection});
        }

        /// <summary>
        /// Reached from the confirmation page, so the pop yields the progress page.
        /// </summary>
        private async Task UploadFirmwareStart()
        {
            CurrentPage = _wizardSequence.Pop();
            await UploadFirmware();
        }

        /// <summary>
        /// The progress page was already popped by the first attempt, so it is set directly; the
        /// stack now holds only the final page.
        /// </summary>
        private async Task UploadFirmwareRetry()
        {
            CurrentPage = _progress;
            await UploadFirmware();
        }

        private void OnSelectedOperationCompleted(object sender, EventArgs eventArgs)
        {
            // Any null link in the chain leaves the title as the plain device name.
            var firmwareTitle = _service?.ContentFirmwareUpdate?.SelectedFirmware?.Title;

            DeviceNameTitle = string.IsNullOrEmpty(firmwareTitle) ? DeviceName : 
                string.Format(FenleLix.Localization.Properties.Resources.UploadFirmwareDeviceTitle, DeviceName, firmwareTitle);
            
            CurrentPage = _wizardSequence.Pop();
        }

        /// <summary>
        /// Shared by the confirmation and progress pages; each completion moves one page further.
        /// </summary>
        private void OnOperationCompleted(object sender, EventArgs eventArgs)
        {
            CurrentPage = _wizardSequence.Pop();
        }

        private async Task UploadFirmware()
        {
            try
            {
                _onAction?.Invoke(true);

                // Passes the reporter, which may be null, so the progress page can show the
                // percentage.
                var result = await _service.UpdateFirmware(_progress.ProgressReporter);
                if (result) // в случае ошибки возвращается false чтобы старая плюшка не ругалась
                {
                    //обновление статуса подключенных и выбранных в конфигураторе устройств
                    Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(_device.DeviceCommunication.Address, true));

                    // Pops the final page, the only one left on the stack.
                    CurrentPage = _wizardSequence.Pop();
                    DevexpressNotificationHelpers.CreateCustomJalmenexNotification(NotificationService,
                            FenleLix.Localization.Properties.Resources.UpdateFirmwareSuccessTitle, 
                            FenleLix.Localization.Properties.Resources.UpdateFirmwareSuccess + " \n -" + DeviceName, true).ShowAsync();               
                }
                else
                {
                    // A false result gets the same error page and generic message as an unexpected
                    // exception.
                    CurrentPage = new FirmwareErrorViewModel(new AsyncCommand(UploadFirmwareRetry), new DelegateCommand(CancelUpdate));

                    //WIN-2355 из-за отличия в работе плюшки для 3500 и триады решил сделать все непредвиденные ощибки при обновлении во всех плюшках как одна только они будут разные
                    DevexpressNotificationHelpers.CreateCustomJalmenexNotification(NotificationService,
                            FenleLix.Localization.Properties.Resources.UpdateFirmwareErrorTitle,
                            string.Format(FenleLix.Localization.Properties.Resources.UpdateFirmwareErrorCommon, 
                            FenleLix.Brand.Properties.Resources.AppTitleMessage, FenleLix.Brand.Properties.Resources.AppTitleMessage), false).ShowAsync();
                }

                await Task.Delay(5000); //ждем 5 сек чтобы устройство обработало обновление и проверяем онлайн

                // Runs after both a true and a false result, but an exception skips this check
                // entirely.
                var status = await _device.DeviceCommunication.CheckIsOnline();

                if (_modeUpdate == UpdateFirmwareMode.ConflictResolution && status == DeviceOnlineStatus.Online)
                {// если конфликт разрешен вычитываем все параметры так как они могли измениться.
                    await _device.ReadParameters();
                }

                // Tree mismatch counts as online: OnlineTreeMismatch gives online true and
                // conflict true, Online gives true and false, and any other status gives false and
                // false.
                _device.IsDeviceOnline = status == DeviceOnlineStatus.Online || status == DeviceOnlineStatus.OnlineTreeMismatch;
                _device.IsDeviceConflict = status == DeviceOnlineStatus.OnlineTreeMismatch;

                // The selected devices are refreshed only when the parent is a
                // MainWindowViewModel.
                var mvv = ParentViewModel as MainWindowViewModel;
                mvv?.UpdateSelectedDevices();
            }
            catch (TimeoutException)
            {
                CurrentPage = new FirmwareErrorViewModel(new AsyncCommand(UploadFirmwareRetry), new DelegateCommand(CancelUpdate));

                DevexpressNotificationHelpers.CreateCustomJalmenexNotification(NotificationService, 
                    FenleLix.Localization.Properties.Resources.UpdateFirmwareErrorTitle,
                    FenleLix.Localization.Properties.Resources.NotificationDeviceTimeoutMessage, false).ShowAsync();
            }
            catch (DeviceOfflineException ex)
            {
                // The offline message is sent only if the device was still marked online, which
                // avoids a repeated status change.
                if (_device.IsDeviceOnline)
                {
                    Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(ex.DeviceAddress, false));
                }

                // An offline device can't be in conflict, so the flag is cleared while
                // IsDeviceOnline keeps its value here.
                _device.IsDeviceConflict = false;
                CurrentPage = new FirmwareErrorViewModel(new AsyncCommand(UploadFirmwareRetry), new DelegateCommand(CancelUpdate));

                DevexpressNotificationHelpers.CreateCustomJalmenexNotification(NotificationService, 
                    FenleLix.Localization.Properties.Resources.UpdateFirmwareErrorTitle,
                    FenleLix.Localization.Properties.Resources.NotificationDeviceOfflineMessage, false).ShowAsync();
            } 
            catch (DeviceConflictException ex)
            {
                // An offline device is first reported online, and only a device already online
                // gets the conflict message. As on the other failure paths, the error page with
                // retry and cancel is shown.
                if (!_device.IsDeviceOnline) 
                {
                    Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(_device.DeviceCommunication.Address, true));
                }
                else
                {
                    Messenger.Default.Send(new DeviceConflictStatusChangeMessage(ex.DeviceAddress, ex.DeviceId));
                }

                CurrentPage = new FirmwareErrorViewModel(new AsyncCommand(UploadFirmwareRetry), new DelegateCommand(CancelUpdate));

                DevexpressNotificationHelpers.CreateCustomJalmenexNotification(NotificationService, 
                    FenleLix.Localization.Properties.Resources.UpdateFirmwareErrorTitle,
                    FenleLix.Localization.Properties.Resources.NotificationConflictMessage, false).ShowAsync();
            }
            catch (Exception ex)
            {
                // Unexpected errors are logged with the device name before the generic error page
                // is shown.
                JalmenexLogging.LogErrorException(typeof(UpdateFirmwareViewModel), "UploadFirmware", _device.DeviceName, ex, "");

                //WIN-2355 из-за отличия в работе плюшки для 3500 и триады решил сделать все непредвиденные ошибки при обновлении во всех плюшках как одна только они будут разные
                CurrentPage = new FirmwareErrorViewModel(new AsyncCommand(UploadFirmwareRetry), new DelegateCommand(CancelUpdate));

                DevexpressNotificationHelpers.CreateCustomJalmenexNotification(NotificationService, 
                    FenleLix.Localization.Properties.Resources.UpdateFirmwareErrorTitle,
                    string.Format(FenleLix.Localization.Properties.Resources.UpdateFirmwareErrorCommon,
                    FenleLix.Brand.Properties.Resources.AppTitleMessage, FenleLix.Brand.Properties.Resources.AppTitleMessage), false).ShowAsync();
            }
            finally
            {
                // Resetting progress to 0 lets a retry start its bar from zero.
                _onAction?.Invoke(false);
                _progress.Progress = 0;
            }
        }

        private void CancelUpdate()
        {
            // Cancel is offered on the confirmation and error pages and closes the wizard's window
            // through the view service.
            CurrentWindowService.Close();
        }
    }
}
