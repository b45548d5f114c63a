/*
 * Builds the ribbon button that opens the firmware download dialog. No enable check is passed to
 * its AsyncCommand, so the command does not test the device selection, and the button starts with
 * IsEnabled false. A click awaits an analytics event. It then loads the parent's devices and
 * packages into the parent's firmware downloader and shows that downloader in the parent's dialog
 * service.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using FenleLix.Classes;
using FenleLix.Localization.Properties;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using UIThemes;

namespace FenleLix.ViewModels.RibbonViewModels.ButtonsViewModels
{
    [POCOViewModel]
    public class FirmwareAutoUpdateButtonViewModel : BaseRibbonButtonViewModel
    {
        #region ctor

        public FirmwareAutoUpdateButtonViewModel(MainWindowViewModel parentViewModel)
        {
            ParentViewModel = parentViewModel;
            Button = ViewModelSource.Create(() => new MenuButtonViewModel
            {
                IsVisible = true,
                IsEnabled = false,
                LargeImageBitmap = Icons32Pixel.FirmwareUpdate,
                SmallImageBitmap = Icons16Pixel.FirmwareUpdate,
                Title = Resources.FirmwareAutoUpdate_BtnTxt,
                EnabledTooltip = Resources.FirmwareAutoUpdate_BtnTxt,
                DisabledTooltip = Resources.SelectDeviceTxt,
                Command = new AsyncCommand(ShowFirmwareToUpdate),
            });
        }

        public static FirmwareAutoUpdateButtonViewModel Create(MainWindowViewModel parentViewModel)
        {
            return ViewModelSource.Create(() => new FirmwareAutoUpdateButtonViewModel(parentViewModel));
        }

        #endregion

        #region private methods

        private async Task ShowFirmwareToUpdate()
        {
            await ButtonsClickingProcessor.SendAnalytics(ButtonsGroups.Update, Resources.FirmwareAutoUpdate_BtnTxt);

            // Must run before ShowDialog so the dialog opens with the parent's current devices and
            // packages.
            ParentViewModel.FirmwareDownloader.SetData(ParentViewModel.DevicesToDownload, ParentViewModel.PackagesToDownload);

            IDialogService dialogService = ParentViewModel.FirmwareDownloadDialogService;
            // The empty UICommand list gives the dialog no standard buttons, and the downloader is
            // passed as the dialog's view model.
            dialogService.ShowDialog(new List<UICommand>(), Resources.FirmwareDownloadingTitle, ParentViewModel.FirmwareDownloader);
        }

        #endregion
    }
}
