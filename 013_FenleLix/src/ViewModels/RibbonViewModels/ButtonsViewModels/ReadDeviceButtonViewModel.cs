/*
 * Drives the ribbon's read button, also bound to F5, which reads parameter values from the
 * selected devices. CanBeExecuted enables it only when the selection is non-empty and every
 * selected device is online, unlocked, not conflicted and provides an IReadWriteService.
 * ReadFromDevices logs analytics first and then reads the devices one after another.
 */
using System.Linq;
using System.Threading.Tasks;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Classes;
using FenleLix.Localization.Properties;
using UIThemes;

namespace FenleLix.ViewModels.RibbonViewModels.ButtonsViewModels
{
    [POCOViewModel]
    public class ReadDeviceButtonViewModel : BaseRibbonButtonViewModel
    {
        public ReadDeviceButtonViewModel(MainWindowViewModel parentViewModel)
        {
            ParentViewModel = parentViewModel;

            Button = ViewModelSource.Create(() => new MenuButtonViewModel
            {
                Command = new AsyncCommand(ReadFromDevices, CanBeExecuted),
                Title = Resources.ReadDataTxt,
                EnabledTooltip = string.Format("{0} ({1}) \n{2}", Resources.ReadDataTxt, "F5", Resources.ReadDataTooltip),
                DisabledTooltip = Resources.SelectDeviceTxt,
                SmallImageBitmap = Icons16Pixel.Download,
                LargeImageBitmap = Icons32Pixel.Download,
                IsVisible = true,
                IsEnabled = false,
                KeyGesture = "F5"
            });
        }

        public static ReadDeviceButtonViewModel Create(MainWindowViewModel parentViewModel)
        {
            return ViewModelSource.Create(() => new ReadDeviceButtonViewModel(parentViewModel));
        }

        private bool CanBeExecuted()
        {
            // A null or empty selection falls through to false, as does any single device that
            // fails one of the nested checks.
            if (SelectedDevices != null && SelectedDevices.Any())
            {
                if (SelectedDevices.All(dev => !dev.IsOffline))
                {
                    if (SelectedDevices.All(dev => !dev.IsLocked))
                    {
                        if (SelectedDevices.All(dev => !dev.IsConflicted))
                        {
                            // The service lookup runs for each device, so one device without an
                            // IReadWriteService disables the whole button.
                            return SelectedDevices.All(dev => dev.Device.DeviceCommunication.GetService<Configurer.CommonObjects.Services.IReadWriteService>() != null);
                        }
                    }
                }
            }

            return false;
        }

        private async Task ReadFromDevices()
        {
            await ButtonsClickingProcessor.SendAnalytics(ButtonsGroups.Parameters, Resources.ReadDataTxt);

            // Each read is awaited before the next one starts. Locked or conflicted devices are
            // filtered out again here, so a device whose state changed after the enable check is
            // skipped.
            foreach (var device in SelectedDevices.Where(dev => !dev.IsLocked && !dev.IsConflicted))
            {
                await device.ReadParameters(null);
            }
        }
    }
}
