/*
 * Adds a ribbon button that removes the selected devices. Its async command is enabled only when
 * the selection is non-empty. When run, it awaits the analytics report of the click and then hands
 * the deletion to the parent window view model, so deletion starts only after reporting finishes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Localization.Properties;
using UIThemes;
using FenleLix.Classes;

namespace FenleLix.ViewModels.RibbonViewModels.ButtonsViewModels
{
    [POCOViewModel]
    public class DeleteDeviceButtonViewModel : BaseRibbonButtonViewModel
    {
        public DeleteDeviceButtonViewModel(MainWindowViewModel parentViewModel)
        {
            ParentViewModel = parentViewModel;
            // The button starts disabled and is bound to the Delete key. Its enabled tooltip joins
            // the title, the key name in parentheses and, after a line break, the longer
            // description.
            Button = ViewModelSource.Create(() => new MenuButtonViewModel
            {
                Command = new AsyncCommand(DeleteSelectedDevices, CanBeExecuted),
                Title = Resources.DeleteDevicesTxt,
                DisabledTooltip = Resources.SelectDeviceTxt,
                EnabledTooltip = string.Format("{0} ({1}) \n{2}", Resources.DeleteDevicesTxt, "Delete",
                    Resources.DeleteDevicesTooltip),
                SmallImageBitmap = Icons16Pixel.Delete,
                LargeImageBitmap = Icons32Pixel.Delete,
                IsVisible = true,
                IsEnabled = false,
                KeyGesture = "Delete"
            });
        }

        public static DeleteDeviceButtonViewModel Create(MainWindowViewModel parentViewModel)
        {
            return
                ViewModelSource.Create<DeleteDeviceButtonViewModel>(() =>
                    new DeleteDeviceButtonViewModel(parentViewModel));
        }

        private bool CanBeExecuted()
        {
            // A null selection and an empty one both disable the command.
            return SelectedDevices != null && SelectedDevices.Any();
        }

        private async Task DeleteSelectedDevices()
        {
            await ButtonsClickingProcessor.SendAnalytics(ButtonsGroups.Device, Resources.DeleteDevicesTxt);

            ParentViewModel.DeleteSelectedDevices();
        }
    }
}
