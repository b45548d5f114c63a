/*
 * Refreshes the parameter tree of a single selected device through a replace helper built by the
 * injected factory. The refresh starts from the button command, bound to F4, or from a
 * DeviceUpdateParametersTreeMessage, which first checks UpdateTreeAvailableSpecification and then
 * queues the refresh on the dispatcher. Before replacing, the device's online flag is updated from
 * CheckIsOnline. A password-protected device is marked locked and the work waits for a
 * PasswordWasEnteredMessage, whose handler repeats the refresh with the entered password. Any
 * exception clears the device's busy flag and shows an error notification instead of propagating.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using Configurer.CommonObjects.CommunicationClasses;
using CommonMxCommunication.Communications;
using Configurer.CommonObjects.ConfigurationClasses;
using FenleLix.Classes;
using FenleLix.DomainLayer.Specifications;
using FenleLix.InfrastructureLayer.Adapters;
using FenleLix.Messages;
using FenleLix.Localization.Properties;
using UIThemes;

namespace FenleLix.ViewModels.RibbonViewModels.ButtonsViewModels
{
    [POCOViewModel]
    public class UpdateParametersTreeButtonViewModel : BaseRibbonButtonViewModel
    {
        /// <summary>
        /// Produces a replace helper for the selected device's communication; a new helper is
        /// requested on every run rather than cached.
        /// </summary>
        private readonly IDeviceReplaceHelperFactory _deviceReplaceHelperFactory;

        /// <summary>
        /// Resolved from the parent on every access; used only to move message-triggered refreshes
        /// onto the dispatcher.
        /// </summary>
        public IDispatcherService DispatcherService => ParentViewModel.GetService<IDispatcherService>();

        public UpdateParametersTreeButtonViewModel(MainWindowViewModel parentViewModel, IDeviceReplaceHelperFactory deviceReplaceHelperFactory)
        {
            _deviceReplaceHelperFactory = deviceReplaceHelperFactory ?? throw new ArgumentNullException(nameof(deviceReplaceHelperFactory));
            ParentViewModel = parentViewModel;
            // The button starts disabled; the AsyncCommand consults CanBeExecuted to decide when
            // it may run.
            Button = ViewModelSource.Create(() => new MenuButtonViewModel
            {
                IsVisible = true,
                IsEnabled = false,
                SmallImageBitmap = Icons16Pixel.RefreshTree,
                Title = Resources.UpdateParametersTreeTxt,
                KeyGesture = "F4",
                Command = new AsyncCommand(UpdateParametersTree, CanBeExecuted)
            });
            // Lets other code request a refresh without the button; handled by the message
            // overload of UpdateParametersTree.
            Messenger.Default.Register<DeviceUpdateParametersTreeMessage>(this, UpdateParametersTree);
        }

        public static UpdateParametersTreeButtonViewModel Create(
            MainWindowViewModel parentViewModel, 
            IDeviceReplaceHelperFactory deviceReplaceHelperFactory)
        {
            return ViewModelSource.Create(() => new UpdateParametersTreeButtonViewModel(parentViewModel, deviceReplaceHelperFactory));
        }

        private bool CanBeExecuted()
        {
            // Exactly one device is required, so zero or two selected devices both yield false and
            // the checks below apply to that single device.
            if (SelectedDevices == null || SelectedDevices.Count() != 1)
                return false;

            return SelectedDevices.All(dev => dev.IsLocked == false)
                && SelectedDevices.All(dev => dev.IsConflicted == false)
                && SelectedDevices.All(dev => dev.Device.DeviceCommunication is MxDeviceCommunication);
        }

        private async Task UpdateParametersTree()
        {
            // Analytics are sent before any device work, so a click is recorded even if the
            // refresh fails.
            await ButtonsClickingProcessor.SendAnalytics(ButtonsGroups.Device, Resources.UpdateParametersTreeTxt);

            try
            {
                var deviceReplaceViewModel = _deviceReplaceHelperFactory.GetDeviceReplaceHelper(
                           ParentViewModel,
                           SelectedDevices.FirstOrDefault()?.Device.DeviceCommunication);

                var onlineStatus = await SelectedDevices.FirstOrDefault()?.Device.DeviceCommunication.CheckIsOnline();
                // Both Online and OnlineProtected count as online; every other status sets the
                // flag to false.
                SelectedDevices.FirstOrDefault().Device.IsDeviceOnline = onlineStatus == DeviceOnlineStatus.Online || onlineStatus == DeviceOnlineStatus.OnlineProtected;

                // A protected device is not refreshed here: it is locked, given a locked status,
                // the selection view is updated, and the refresh resumes in
                // OnPasswordWasEnteredMessage.
                if (SelectedDevices.FirstOrDefault().Device.IsPasswordProtected)
                {
                    SelectedDevices.FirstOrDefault().Device.IsLocked = true;
                    SelectedDevices.FirstOrDefault().PushStatus(new LockedStatus());
                    ParentViewModel.UpdateSelectedDevices();

                    Messenger.Default.Register<PasswordWasEnteredMessage>(this, OnPasswordWasEnteredMessage);
                    return;
                }

                // The unprotected path passes an empty string as the password.
                await deviceReplaceViewModel.Replace(
                        SelectedDevices.FirstOrDefault(),
                        string.Empty);
            }
            catch (Exception)
            {
                // Errors are swallowed: the busy flag of the first selected device is reset and a
                // notification is shown.
                SelectedDevices.FirstOrDefault().IsBusy = false;
                ParentViewModel.NotificationService.CreateCustomNotification(
                    new NotificationViewModel(Resources.UpdateParametersTreeErrorTitle, Resources.UpdateParametersTreeErrorTxt, false)).ShowAsync();
            }
        }

        /// <summary>
        /// async void because it is a messenger callback; its exceptions are handled inside.
        /// </summary>
        private async void OnPasswordWasEnteredMessage(PasswordWasEnteredMessage message)
        {
            try
            {
                var deviceReplaceViewModel = _deviceReplaceHelperFactory.GetDeviceReplaceHelper(
                    ParentViewModel, 
                    SelectedDevices.FirstOrDefault()?.Device.DeviceCommunication);

                var onlineStatus = await SelectedDevices.FirstOrDefault()?.Device.DeviceCommunication.CheckIsOnline();
                SelectedDevices.FirstOrDefault().Device.IsDeviceOnline = onlineStatus == DeviceOnlineStatus.Online || onlineStatus == DeviceOnlineStatus.OnlineProtected;

                await deviceReplaceViewModel.Replace(
                    SelectedDevices.FirstOrDefault(),
                    message.Password);

                // Unsubscribing happens only after Replace completes, so when an exception occurs
                // the handler stays registered and a later password message triggers another
                // attempt.
                Messenger.Default.Unregister<PasswordWasEnteredMessage>(this, OnPasswordWasEnteredMessage);
            }
            catch (Exception)
            {
                SelectedDevices.FirstOrDefault().IsBusy = false;
                ParentViewModel.NotificationService.CreateCustomNotification(
                    new NotificationViewModel(Resources.UpdateParametersTreeErrorTitle, Resources.UpdateParametersTreeErrorTxt, false)).ShowAsync();
            }
        }

        private void UpdateParametersTree(DeviceUpdateParametersTreeMessage message)
        {
            var updateTreeSpecification = new UpdateTreeAvailableSpecification();
            // Availability is judged from the first selected device's communication; CanBeExecuted
            // is not consulted on this path.
            var isAvailable = updateTreeSpecification.IsSatisfied(SelectedDevices.FirstOrDefault()?.Device.DeviceCommunication);

            if (isAvailable)
            {
                // The refresh is queued on the dispatcher because the message may arrive off the
                // UI thread.
                DispatcherService.BeginInvoke(async () => await UpdateParametersTree());
            }
        }
    }
}
