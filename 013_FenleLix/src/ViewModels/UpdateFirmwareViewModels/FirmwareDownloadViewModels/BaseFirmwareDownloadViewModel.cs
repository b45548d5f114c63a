/*
 * Abstract base that gives download dialogs an update-available flag and a settable parent
 * downloader view model.
 */
using System.Runtime.CompilerServices;

namespace FenleLix.ViewModels.UpdateFirmwareViewModels.FirmwareDownloadViewModels
{
    public abstract class BaseFirmwareDownloadViewModel : DevExpress.Mvvm.ViewModelBase
    {
        public abstract bool IsUpdateAvailable { get; set; }

        protected FirmwareDownloaderViewModel ParentViewModel { get; set; }
    }
}
