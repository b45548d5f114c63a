/*
 * Builds the Copy ribbon button, which is also bound to Ctrl+C. It starts disabled. Its check
 * needs exactly one selected device that is neither locked nor conflicted. Unlike the archive
 * buttons, an offline device may be copied. A click reports itself, then sends a device-copy
 * message carrying that device on the default messenger, and the message's receivers do the
 * copying.
 */
using System.Linq;
using System.Threading.Tasks;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Classes;
using FenleLix.Messages;
using FenleLix.Localization.Properties;
using UIThemes;

namespace FenleLix.ViewModels.RibbonViewModels.ButtonsViewModels
{
    /// <summary>
    /// Кнопка "Копировать": puts the values of the one selected device on the clipboard, as Ctrl+C
    /// does.
    /// </summary>
    [POCOViewModel]
    public class CopyDeviceButtonViewModel : BaseRibbonButtonViewModel
    {
        public CopyDeviceButtonViewModel(MainWindowViewModel parentViewModel)
        {
            ParentViewModel = parentViewModel;
            Button = ViewModelSource.Create(() => new MenuButtonViewModel
            {
                Command = new AsyncCommand(CopySelectedDevice, CanBeExecuted),
                Title = Resources.CopyTxt,
                EnabledTooltip = string.Format("{0} ({1}) \n{2}", Resources.CopyTxt, "Ctrl+C", Resources.CopyValuesToolTip),
                DisabledTooltip = Resources.SelectDeviceTxt,
                SmallImageBitmap = Icons16Pixel.Copy,
                LargeImageBitmap = Icons32Pixel.Copy,
                IsVisible = true,
                IsEnabled = false,
                KeyGesture = "Ctrl+C"
            });
        }

        public static CopyDeviceButtonViewModel Create(MainWindowViewModel parentViewModel)
        {
            return ViewModelSource.Create(() => new CopyDeviceButtonViewModel(parentViewModel));
        }

        private bool CanBeExecuted()
        {
            // The count check is evaluated before the First() calls, so First never meets an empty
            // selection.
            return SelectedDevices != null && SelectedDevices.Count() == 1
                   && !SelectedDevices.First().IsLocked && !SelectedDevices.First().IsConflicted;
        }

        private async Task CopySelectedDevice()
        {
            await ButtonsClickingProcessor.SendAnalytics(ButtonsGroups.Device, Resources.CopyTxt);
            // The message holds the device view model itself, not a copy of its values.
            Messenger.Default.Send(new DeviceCopyMessage(SelectedDevices.First()));
        }
    }
}
