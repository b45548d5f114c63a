/*
 * Backs the ribbon Write button, also bound to F6, which writes parameters to the selected
 * devices. The constructor builds a POCO MenuButtonViewModel whose AsyncCommand pairs
 * WriteToDevices with the CanBeExecuted guard, and the button starts visible but disabled. Create
 * wraps construction in ViewModelSource so the DevExpress proxy is produced.
 */
using System.Linq;
using System.Threading.Tasks;
using Configurer.CommonObjects.Services;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Localization.Properties;
using FenleLix.Classes;
using UIThemes;

namespace FenleLix.ViewModels.RibbonViewModels.ButtonsViewModels
{
    [POCOViewModel]
    public class WriteDeviceButtonViewModel : BaseRibbonButtonViewModel
    {
        public WriteDeviceButtonViewModel(MainWindowViewModel parentViewModel)
        {
            ParentViewModel = parentViewModel;
            Button = ViewModelSource.Create(() => new MenuButtonViewModel
            {
                Command = new AsyncCommand(WriteToDevices, CanBeExecuted),
                Title = Resources.WriteDataTxt,
                EnabledTooltip = string.Format("{0} ({1}) \n{2}", Resources.WriteDataTxt, "F6", Resources.WriteDataTooltip),
                DisabledTooltip = Resources.SelectDeviceTxt,
                SmallImageBitmap = Icons16Pixel.Upload,
                LargeImageBitmap = Icons32Pixel.Upload,
                IsVisible = true,
                IsEnabled = false,
                KeyGesture = "F6"
            });
        }

        public static WriteDeviceButtonViewModel Create(MainWindowViewModel parentViewModel)
        {
            return ViewModelSource.Create(() => new WriteDeviceButtonViewModel(parentViewModel));
        }

        /// <summary>
        /// Unlike the watch window guard, a running chart does not block this command. The
        /// selection must be non-empty, since All is true on an empty list, and every device must
        /// be online, unlocked, unconflicted and able to supply an IReadWriteService.
        /// </summary>
        private bool CanBeExecuted()
        {
            if(SelectedDevices == null || !SelectedDevices.Any())
            {
                return false;
            }

            if (!SelectedDevices.All(dev => !dev.IsOffline))
            {
                return false;
            }

            if (!SelectedDevices.All(dev => !dev.IsLocked))
            {
                return false;
            }

            if (!SelectedDevices.All(dev => !dev.IsConflicted))
            {
                return false;
            }
            
            return SelectedDevices.All(dev => dev.Device.DeviceCommunication.GetService<IReadWriteService>() is not null);
        }

        private async Task WriteToDevices()
        {
            await ButtonsClickingProcessor.SendAnalytics(ButtonsGroups.Parameters,Resources.WriteDataTxt);
            // Devices are written one after another, with each write awaited before the next
            // starts. Locked and conflicted devices are filtered out again here, so a device that
            // became locked or conflicted after the guard ran is skipped rather than written.
            foreach (var dev in SelectedDevices.Where(dev => !dev.IsLocked).Where(dev => !dev.IsConflicted))
            {
                 await dev.WriteParameters(null);
            }
        }
    }
}
