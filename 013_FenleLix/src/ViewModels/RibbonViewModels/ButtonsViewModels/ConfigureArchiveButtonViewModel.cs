/*
 * Builds the ribbon button that opens the archive settings dialog for a single device. It starts
 * disabled. Its check needs exactly one selected device that is online, unlocked and not
 * conflicted, and whose communication offers an archive service. A click reports itself, then
 * searches the device's parameters for the archiving-period option. Without that option the user
 * gets an error notification and no dialog opens. With it, a configure-archive view model is built
 * for the device and shown through the main window's configure-archive dialog service.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Configurer.CommonObjects.Services;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Classes;
using FenleLix.ViewModels.ArchiveViewModels;
using FenleLix.Localization.Properties;
using UIThemes;

namespace FenleLix.ViewModels.RibbonViewModels.ButtonsViewModels
{
    /// <summary>
    /// Кнопка "Настройка архива": opens the archive settings of the one selected device.
    /// </summary>
    [POCOViewModel]
    public class ConfigureArchiveButtonViewModel : BaseRibbonButtonViewModel
    {
        public ConfigureArchiveButtonViewModel(MainWindowViewModel parentViewModel)
        {
            ParentViewModel = parentViewModel;
            Button = ViewModelSource.Create(() => new MenuButtonViewModel
            {
                Command = new AsyncCommand(ConfigureArchive, CanBeExecuted),
                Title = Resources.ConfigureArchive_ButtonTxt,
                EnabledTooltip = string.Format("{0} \n{1}", Resources.ConfigureArchive_ButtonTxt, Resources.ConfigureArchive_ButtonTooltip),
                DisabledTooltip = Resources.SelectDeviceTxt,
                SmallImageBitmap = Icons16Pixel.ConfigureArchive,
                LargeImageBitmap = Icons32Pixel.ConfigureArchive,
                IsVisible = true,
                IsEnabled = false
            });
        }

        public static ConfigureArchiveButtonViewModel Create(MainWindowViewModel parentViewModel)
        {
            return ViewModelSource.Create(() => new ConfigureArchiveButtonViewModel(parentViewModel));
        }

        private bool CanBeExecuted()
        {
            // Once Count() has confirmed exactly one item, All checks only that device.
            return SelectedDevices != null && SelectedDevices.Count() == 1
                   && SelectedDevices.All(dev => !dev.IsOffline && !dev.IsLocked && !dev.IsConflicted
                                                 && dev.Device.DeviceCommunication.GetService<IArchiveService>() != null);
        }

        private async Task ConfigureArchive()
        {
            await ButtonsClickingProcessor.SendAnalytics(ButtonsGroups.Functions, Resources.ConfigureArchive_ButtonTxt);
            // The check demanded exactly one device, so First returns that device.
            var device = SelectedDevices.First();
            // The settings are the device's parameters marked with the archive options; a device
            // without them cannot be configured.
            if (!device.Device.AllDeviceParameters.Any(param => param.Options.Any(option => option.Name == "ArchivingPeriodOption")))
            {
                // ShowAsync is not awaited, so the method returns while the notification is still
                // being shown.
                ParentViewModel.NotificationService.CreateCustomNotification(new NotificationViewModel(
                    Resources.ConfigureArchive_AvailabilityErrorNotificationHeader,
                    Resources.ConfigureArchive_AvailabilityErrorNotificationMessage, false)).ShowAsync();
                return;
            }

            // The dialog is shown with an empty command list.
            var viewModel = ConfigureArchiveViewModel.Create(device, ParentViewModel);
            ParentViewModel.ConfigureArchiveService.ShowDialog(new List<UICommand>(), Resources.ConfigureArchive_Title, viewModel);
        }
    }
}
