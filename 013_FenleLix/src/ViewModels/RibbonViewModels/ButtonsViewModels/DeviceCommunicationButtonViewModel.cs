/*
 * Adds a ribbon button that opens a modal dialog about a device's communication protocol. The
 * command is enabled only for exactly one selected device that is unlocked, not conflicted, and
 * whose communication offers a protocol info service. When run, it reports the click and builds a
 * DeviceCommunicationViewModel from the device and the parent's notification service. It then
 * shows that view model through the parent's dialog service. A failure while building or showing
 * is logged and turned into an unknown-error notification rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Localization.Properties;
using Jalmenex.Common.Tools.Logging;
using UIThemes;
using FenleLix.Classes;
using Configurer.CommonObjects.Services;

namespace FenleLix.ViewModels.RibbonViewModels.ButtonsViewModels
{
    [POCOViewModel]
    public class DeviceCommunicationButtonViewModel : BaseRibbonButtonViewModel
    {
        public DeviceCommunicationButtonViewModel(MainWindowViewModel parentViewModel)
        {
            ParentViewModel = parentViewModel;
            Button = ViewModelSource.Create(() => new MenuButtonViewModel
            {
                Command = new AsyncCommand(ShowDeviceCommunicationWindow, CanBeExecuted),
                Title = Resources.DeviceCommunicationTitle,
                EnabledTooltip = string.Format("{0} \n{1}", Resources.DeviceCommunicationTitle,
                    Resources.DeviceCommunicationTooltip),
                DisabledTooltip = Resources.SelectDeviceTxt,
                SmallImageBitmap = Icons16Pixel.ProtocolChange,
                LargeImageBitmap = Icons32Pixel.ProtocolChange,
                IsVisible = true,
                IsEnabled = false
            });
        }

        public static DeviceCommunicationButtonViewModel Create(MainWindowViewModel parentViewModel)
        {
            return
                ViewModelSource.Create<DeviceCommunicationButtonViewModel>(() =>
                    new DeviceCommunicationButtonViewModel(parentViewModel));
        }

        private bool CanBeExecuted()
        {
            // The && operators short-circuit, so First() is reached only after the count has
            // proved there is one element. With zero devices selected, Count() gives 0 and
            // First(), which would throw on an empty sequence, never runs.
            if (SelectedDevices != null && SelectedDevices.Count() == 1 && !SelectedDevices.First().IsLocked &&
                !SelectedDevices.First().IsConflicted &&
                SelectedDevices.All(dev =>
                    dev.Device.DeviceCommunication.GetService<IProtocolInfoService>() != null))
            {
                return true;
            }

            return false;
        }

        private async Task ShowDeviceCommunicationWindow()
        {
            await ButtonsClickingProcessor.SendAnalytics(ButtonsGroups.Info, Resources.DeviceCommunicationTitle);

            var device = SelectedDevices.FirstOrDefault();

            if (device == null)
            {
                return;
            }

            try
            {
                var dataContext =
                    ViewModelSource.Create<DeviceCommunicationViewModel>(() =>
                        new DeviceCommunicationViewModel(device.Device, ParentViewModel.NotificationService));

                // The empty command list means the dialog is shown with no UICommand buttons.
                ParentViewModel.DialogService.ShowDialog(new List<UICommand>(), Resources.DeviceCommunicationWindowTitle,
                    dataContext);
            }
            catch (Exception ex)
            {
                // The null-conditional operators keep the logging call itself from throwing when
                // the device or its communication is null.
                JalmenexLogging.LogErrorException(typeof(DeviceCommunicationButtonViewModel), "ShowDeviceCommunicationWindow",
                    device.Device?.DeviceCommunication?.AdditionalInfo, ex);
                // ShowAsync is not awaited, so the method returns while the notification is still
                // showing.
                ParentViewModel.NotificationService.CreateCustomNotification(new NotificationViewModel(
                    Resources.ApplicationUnknownError, string.Empty, false)).ShowAsync();
            }
        }
    }
}
