/*
 * Base for the view models shown in the available-firmware area: each keeps its parent downloader
 * view model and supplies package loading and re-forming.
 */
using System.Threading.Tasks;

namespace FenleLix.ViewModels.UpdateFirmwareViewModels.FirmwareDownloadViewModels.AvailableFirmwareContentViewModels
{
    public abstract class AvailableFirmwareContentViewModel
    {
        protected FirmwareDownloaderViewModel ParentViewModel { get; set; }

        public abstract Task LoadPackages();

        public abstract void ReformPackages(bool isNeedToShowNewPackages);
    }
}
