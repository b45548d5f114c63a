/*
 * Defines the ribbon button that opens the sniffer dialog for one selected device. As with the
 * other ribbon buttons, the constructor builds a disabled inner menu button. Its async command is
 * guarded by CanBeExecuted and runs ShowSnifferView. The guard allows exactly one device that is
 * unlocked, not conflicted and has a sniffer service. The handler sends an analytics event under
 * the Gateway group, builds a SnifferViewModel for that device, and shows it through the parent's
 * SnifferDialogService.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using DevExpress.Mvvm.Native;

using FenleLix.ViewModels.SnifferViewModels;
using FenleLix.Localization.Properties;
using UIThemes;
using FenleLix.Classes;

using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;
using Configurer.CommonObjects.Services;

namespace FenleLix.ViewModels.RibbonViewModels.ButtonsViewModels
{
    /// <summary>
    /// ViewModel кнопки сниффера.
    /// </summary>
    [POCOViewModel]
    public class SnifferButtonViewModel : BaseRibbonButtonViewModel
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="parentViewModel">Родительская ViewModel,
        /// необходимая для доступа к коллекции устройств.</param>
        public SnifferButtonViewModel(MainWindowViewModel parentViewModel)
        {
            // Kept so the handler can pass the parent to the SnifferViewModel and use its dialog
            // service.
            ParentViewModel = parentViewModel;
            Button = ViewModelSource.Create(() => new MenuButtonViewModel
            {
                IsVisible = true,
                IsEnabled = false,
                LargeImageBitmap = Icons32Pixel.Sniffer,
                SmallImageBitmap = Icons16Pixel.Sniffer,
                Title = Resources.Sniffer_ButtonTxt,
                EnabledTooltip = string.Format("{0} \n{1}", Resources.Sniffer_ButtonTxt, Resources.Sniffer_ButtonTooltip),
                DisabledTooltip = Resources.SelectDeviceTxt,
                Command = new AsyncCommand(ShowSnifferView, CanBeExecuted),
            });
        }

        /// <summary>
        /// Создает новый экземпляр <see cref="SnifferButtonViewModel"/>.
        /// </summary>
        /// <param name="parentViewModel">Родительская ViewModel,
        /// необходимая для доступа к коллекции устройств.</param>
        /// <returns>Созданный экземпляр <see cref="SnifferButtonViewModel"/>.</returns>
        public static SnifferButtonViewModel Create(MainWindowViewModel parentViewModel)
        {
            return ViewModelSource.Create(() => new SnifferButtonViewModel(parentViewModel));
        }

        private bool CanBeExecuted()
        {
            // Count() == 1 rules out both an empty and a multiple selection. With two devices
            // selected, the button stays disabled even when both support sniffing.
            return SelectedDevices != null && SelectedDevices.Count() == 1 &&
                SelectedDevices.All(dev => !dev.IsLocked) &&
                SelectedDevices.All(dev => !dev.IsConflicted) &&
                SelectedDevices.All(dev => dev.Device.DeviceCommunication.GetService<ISnifferService>() != null);
        }

        private async Task ShowSnifferView()
        {
            await ButtonsClickingProcessor.SendAnalytics(ButtonsGroups.Gateway, Resources.Sniffer_ButtonTxt);
            // Once the guard has passed, this finds the single selected device. If it runs without
            // the guard having held, the result can be null.
            var device = SelectedDevices.FirstOrDefault(dev => dev.Device.DeviceCommunication.GetService<ISnifferService>() != null);
            var snifferViewModel = SnifferViewModel.Create(ParentViewModel, device);
            // An empty command list is passed, so the dialog service is given no dialog buttons;
            // the sniffer view model receives the parent as well as the device.
            ParentViewModel.SnifferDialogService.ShowDialog(new List<DevExpress.Mvvm.UICommand>(), Resources.Sniffer_Title, snifferViewModel);
        }
    }
}
