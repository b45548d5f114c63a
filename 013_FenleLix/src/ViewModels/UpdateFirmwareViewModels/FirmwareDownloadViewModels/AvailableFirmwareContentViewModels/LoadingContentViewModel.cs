/*
 * Placeholder content shown while firmware packages load. It keeps a progress ring active and,
 * once its view has loaded, tells the parent view model that loading has started. Its package
 * methods do nothing.
 */
using System.Threading.Tasks;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;

namespace FenleLix.ViewModels.UpdateFirmwareViewModels.FirmwareDownloadViewModels.AvailableFirmwareContentViewModels
{
    [POCOViewModel]
    public class LoadingContentViewModel : AvailableFirmwareContentViewModel
    {
        public virtual bool IsProgressRingActive { get; set; }

        protected LoadingContentViewModel(FirmwareDownloaderViewModel parentViewModel, bool connectionError = false)
        {
            ParentViewModel = parentViewModel;
            IsProgressRingActive = true;
        }

        /// <summary>
        /// Instances come from DevExpress ViewModelSource, which builds a subclass whose virtual
        /// properties notify the view; the protected constructor keeps callers on this path.
        /// </summary>
        public static LoadingContentViewModel Create(FirmwareDownloaderViewModel parentViewModel, bool connectionError = false) =>
            ViewModelSource.Create(() => new LoadingContentViewModel(parentViewModel, connectionError));

        /// <summary>
        /// Returns an already completed task, so awaiting it finishes at once.
        /// </summary>
        public override Task LoadPackages() => Task.FromResult(default(object));

        public override void ReformPackages(bool isNeedToShowNewPackages)
        {
        }

        public void OnLoaded() => ParentViewModel.LoadingStartedHandler();
    }
}
