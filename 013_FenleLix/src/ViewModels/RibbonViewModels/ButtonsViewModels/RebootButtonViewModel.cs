/*
 * Supplies the ribbon's reboot button, whose async command is guarded by CanBeExecuted and runs
 * RebootDevice. CanBeExecuted enables the command only when at least one device is selected, none
 * is locked or conflicted, and every one exposes an IRebootService. RebootDevice records
 * analytics, keeps the selected devices that have that service, and passes them to RebootViewModel
 * with the parent's notification service. ParentViewModel is set in the constructor before the
 * button is built, because RebootDevice later reads NotificationService from it.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Classes;
using FenleLix.ViewModels.RibbonViewModels.ButtonsViewModels;
using FenleLix.Localization.Properties;
using System.Linq;
using System.Threading.Tasks;
using UIThemes;

namespace FenleLix.ViewModels.RibbonViewModels.ButtonsViewModels
{
    [POCOViewModel()]
    public class RebootButtonViewModel : BaseRibbonButtonViewModel
    {

        public RebootButtonViewModel(MainWindowViewModel parentViewModel)
        {
            this.ParentViewModel = parentViewModel;
            // The button starts with IsEnabled false and a disabled tooltip asking for a device
            // selection. The enabled tooltip puts the title and the description on separate lines.
            this.Button = ViewModelSource.Create(() => new MenuButtonViewModel()
            {
                Command = new AsyncCommand(() => this.RebootDevice(), this.CanBeExecuted),
                Title = Resources.Reboot_ButtonTxt,
                EnabledTooltip = string.Format("{0} \n{1}", Resources.Reboot_ButtonTxt, Resources.Reboot_Tooltip),
                DisabledTooltip = Resources.SelectDeviceTxt,
                SmallImageBitmap = Icons16Pixel.Reboot,
                LargeImageBitmap = Icons32Pixel.Reboot,
                IsVisible = true,
                IsEnabled = false,
            });
        }

        /// <summary>
        /// Going through ViewModelSource lets DevExpress generate the POCO proxy that the
        /// POCOViewModel attribute targets.
        /// </summary>
        public static RebootButtonViewModel Create(MainWindowViewModel parentViewModel)
        {
            return ViewModelSource.Create(() => new RebootButtonViewModel(parentViewModel));
        }

        /// <summary>
        /// Проверяет, можно ли выполнить перезагрузку устройств.
        /// </summary>
        private bool CanBeExecuted()
        {
            // The null check comes first so that Any and All never run on null, and an empty
            // selection yields false. For example, with two devices selected and one lacking
            // IRebootService, All returns false and the command stays disabled.
            return SelectedDevices != null
                && SelectedDevices.Any()
                && !SelectedDevices.Any(dev => dev.IsLocked)
                && !SelectedDevices.Any(dev => dev.IsConflicted)
                && SelectedDevices.All(dev => dev.Device.DeviceCommunication.GetService<Configurer.CommonObjects.Services.IRebootService>() != null);
        }

        /// <summary>
        /// Метод, вызываемый при выполнении команды перезагрузки.
        /// </summary>
        private async Task RebootDevice()
        {
            // Analytics are awaited first, so the reboot does not start until they have been sent.
            await ButtonsClickingProcessor.SendAnalytics(ButtonsGroups.Update, Resources.Reboot_ButtonTxt);
            // The service filter is applied again at run time. If no selected device has the
            // service, the method returns without rebooting anything.
            var devices = SelectedDevices.Where(dev => dev.Device.DeviceCommunication.GetService<Configurer.CommonObjects.Services.IRebootService>() != null).ToList();

            if (!devices.Any())
                return;

            var rebootViewModel = RebootViewModel.Create(devices, ParentViewModel.NotificationService);
            await rebootViewModel.Reboot();
        }
    }
}
